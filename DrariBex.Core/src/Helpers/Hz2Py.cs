/*
 * Replaces each double-byte character in code page 936 with an uppercase letter. The letter is
 * chosen by which interval of the ascending areaCodes table the character's code falls in.
 * Characters that encode to one byte, and double-byte ones outside every interval, are kept as
 * they are. A null text throws when enumerated.
 */
using System.Text;

namespace DrariBex.Core.Helpers
{
    /// <summary>
    /// 汉字转拼音（按GB2312一级汉字区位取拼音首字母，非汉字原样保留）
    /// </summary>
    public static class Hz2Py
    {
        private static readonly int[] areaCodes = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52698, 52698, 52980, 53689, 54481, 55290 };
        private const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        public static string Convert(string text)
        {
            Encoding gb2312 = Encoding.GetEncoding(936);
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                byte[] bytes = gb2312.GetBytes(c.ToString());
                if (bytes.Length < 2)
                {
                    sb.Append(c);
                    continue;
                }
                // The two bytes are combined big-endian. For example, bytes 0xB0 and 0xC5 give
                // 176*256+197 = 45253, which lies in [areaCodes[1], areaCodes[2]) and so maps to
                // letters[1], 'B'.
                int code = bytes[0] * 256 + bytes[1];
                char letter = c;
                for (int i = 0; i < 26; i++)
                {
                    // Entries i and i+1 bound letter i, so the 27 entries cover 26 letters. An
                    // interval whose two bounds are equal matches nothing.
                    if (code >= areaCodes[i] && code < areaCodes[i + 1])
                    {
                        letter = letters[i];
                        break;
                    }
                }
                sb.Append(letter);
            }
            return sb.ToString();
        }
    }
}
