namespace Text
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal class EncodedStrings
    {
        internal static byte[] encodedBytes;
        internal static string[] stringCache;

        /// <summary>
        /// Decodes a UTF-8 slice and caches it, so each string is built at most once.
        /// </summary>
        private static string Decode(int index, int offset, int count)
        {
            string result = System.Text.Encoding.UTF8.GetString(encodedBytes, offset, count);
            stringCache[index] = result;
            return result;
        }

        public static string GetString0()
        {
            // Slices are contiguous: each offset is the previous offset plus its count, ending at
            // 124 bytes.
            return stringCache[0] ?? Decode(0, 0, 10);
        }

        public static string GetString1()
        {
            return stringCache[1] ?? Decode(1, 10, 17);
        }

        public static string GetString2()
        {
            return stringCache[2] ?? Decode(2, 27, 38);
        }

        public static string GetString3()
        {
            return stringCache[3] ?? Decode(3, 65, 27);
        }

        public static string GetString4()
        {
            return stringCache[4] ?? Decode(4, 92, 28);
        }

        public static string GetString5()
        {
            return stringCache[5] ?? Decode(5, 120, 4);
        }

        /// <summary>
        /// Decodes the whole byte table in place once, before any getter reads it.
        /// </summary>
        static EncodedStrings()
        {
            stringCache = new string[6];
            encodedBytes = new byte[] { 250, 202, 218, 194, 199, 193, 203, 242, 240, 145, 240, 192, 212, 204, 205, 203, 221, 228, 234, 139, 158, 236, 217, 207, 196, 214, 194, 254, 208, 209, 209, 199, 249, 171, 235, 230, 251, 225, 248, 232, 230, 163, 240, 224, 244, 236, 237, 235, 253, 187, 249, 250, 253, 250, 239, 238, 178, 245, 255, 227, 182, 217, 241, 225, 216, 191, 128, 140, 206, 142, 156, 157, 142, 138, 131, 128, 146, 142, 139, 139, 218, 146, 139, 217, 173, 171, 189, 175, 166, 182, 180, 223, 162, 159, 145, 213, 171, 187, 184, 165, 167, 172, 173, 185, 171, 172, 174, 225, 174, 166, 183, 229, 137, 143, 151, 137, 142, 154, 152, 243, 177, 253, 179, 139 };

            int num = 0;
            byte[] array;
            // Both names refer to the same array, so encodedBytes itself is overwritten.
            byte[] array2 = (array = encodedBytes);

            for (int i = 0; i < array.Length; i++)
            {
                // Each byte is XORed with its index and 0xAA; the index wraps at 256 through the
                // byte cast.
                array2[i] = (byte)(array[i] ^ num ^ 0xAA);
                num++;
            }
        }
    }
}
