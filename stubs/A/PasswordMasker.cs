// Stand-in for the maker's framework helper that masks a secret before it is logged: nothing of the text can be read back.
namespace A
{
    public static class PasswordMasker
    {
        /// <summary>The text masked: with <paramref name="keepLength"/> one '*' per character, else a fixed mask.</summary>
        public static string Obfuscate(string text, bool keepLength)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            return keepLength ? new string('*', text.Length) : "********";
        }
    }
}
