/*
 * Converts byte arrays to and from text over the 32-character ValidChars alphabet, taking 5 bits
 * per character with the least significant bits first. ToBase32String walks each byte in 5-bit
 * steps, and FromBase32String rebuilds the bytes with a bit buffer. Both use ValidChars, so
 * changing it changes every encoding.
 */
namespace System.Text
{
    public static class Base32
    {
        public static string ValidChars = "QAZ2WSX3EDC4RFV5TGB6YHN7UJM8K9LP";
        public static string ToBase32String(params byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return string.Empty;
            var str = new StringBuilder();
            // i minus 5 counts the low bits of bytes[j] already written; one byte 0xFF gives its
            // low 5 bits, then its top 3 bits, so two characters.
            int i = 5;
            for (int j = 0; j < bytes.Length; )
            {
                byte val;
                // Fewer than 5 bits are left in this byte, so the low bits of the next byte, if
                // any, fill the character's high bits.
                if (i > 8)
                {
                    val = (byte)(bytes[j++] >> i - 5);
                    if (j != bytes.Length)
                    {
                        val = (byte)((byte)(bytes[j] << 16 - i) >> 3 | val);
                    }
                    i -= 3;
                }
                else if (i == 8)
                {
                    val = (byte)(bytes[j++] >> 3);
                    i -= 3;
                }
                else
                {
                    val = (byte)((byte)(bytes[j] << 8 - i) >> 3);
                    i += 5;
                }
                str.Append(ValidChars[val]);
            }
            return str.ToString();
        }
        public static byte[] FromBase32String(string str)
        {
            // Leftover bits are dropped, so 2 characters give 1 byte and 1 character gives none.
            var len = str.Length * 5 / 8;
            byte[] ret = new byte[len];
            // Upper-casing lets lower-case letters match the alphabet.
            str = str.ToUpper();
            if (str.Length < 2)
                return ret;
            if (str.Length < 3)
            {
                ret[0] = (byte)(ValidChars.IndexOf(str[0]) | (ValidChars.IndexOf(str[1]) << 5));
                return ret;
            }
            // next buffers nextBit unread bits, lowest first; each output byte takes the low 8,
            // and the loop adds 5 bits per character until at least 8 are held.
            int next = ValidChars.IndexOf(str[0]) | (ValidChars.IndexOf(str[1]) << 5);
            int nextBit = 10;
            int i = 2;
            for (int j = 0; j < ret.Length; j++)
            {
                ret[j] = (byte)next;
                next >>= 8;
                nextBit -= 8;
                while (nextBit < 8 && i < str.Length)
                {
                    next |= ValidChars.IndexOf(str[i++]) << nextBit;
                    nextBit += 5;
                }
            }
            return ret;
        }
    }
}
