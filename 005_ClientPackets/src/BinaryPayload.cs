namespace at
{
    /// <summary>
    /// The form in which a web file's bytes travel in a reply's JSON payload: base64 text.
    /// </summary>
    public static class BinaryPayload
    {
        public static object Encode(byte[] data)
        {
            return System.Convert.ToBase64String(data);
        }
    }
}
