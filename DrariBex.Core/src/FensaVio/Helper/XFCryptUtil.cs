/*
 * Provides symmetric encryption helpers: DES around an eight-byte key taken from a constructor
 * string, plus a Triple DES pair whose key and IV are built into the methods. Encrypt turns GB2312
 * text into lowercase hex using ECB mode. Decrypt reads Base64, uses the provider's default mode
 * and returns UTF-8 text, so the two differ in text encoding, output format and cipher mode.
 * ThreeDesEncryptHEX and ThreeDesDecryptHEX mirror each other: both use CBC with PKCS7 padding,
 * GB2312 text and two hex digits per byte, so one's output can be passed to the other.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DrariBex.Core.FensaVio.Helper
{
    /// <summary>
    /// DES加解密方法
    /// </summary>
    public class XFCryptUtil
    {
        /// <summary>
        /// Either constant can serve as the constructor's strKey; only its first eight ASCII bytes
        /// take effect.
        /// </summary>
        public const string strKey4ye = "YOUR_4YE_DES_KEY";
        public const string strKeyNorrolix = "YOUR_NORROLIX_DES_KEY";
        /// <summary>
        /// The eight-byte DES key, passed as both key and IV to the DES transforms in Encrypt and
        /// Decrypt.
        /// </summary>
        public byte[] key;
        public XFCryptUtil(string strKey)
        {
            // Copies at most eight bytes: a longer string is truncated and a shorter one leaves
            // the rest zero, e.g. "abc" gives 61 62 63 00 00 00 00 00; ASCII encoding turns any
            // non-ASCII character into '?'.
            byte[] tempKey = ASCIIEncoding.ASCII.GetBytes(strKey);
            key = new byte[8];
            for (int i = 0; i < tempKey.Length && i < key.Length; i++)
            {
                key[i] = tempKey[i];
            }
        }
        public string Decrypt(string input)
        {
            // Empty input is returned as is; null input throws NullReferenceException because
            // Equals is called on it.
            if (input.Equals(String.Empty))
            {
                return input;
            }
            byte[] inputbyteArray = new byte[input.Length];
            // Mode and padding are left at the provider defaults (CBC and PKCS7), with key
            // doubling as the IV.
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();

            // Throws FormatException when the input is not valid Base64.
            inputbyteArray = Convert.FromBase64String(input);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();

            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(key, key),
                CryptoStreamMode.Write);
            cs.Write(inputbyteArray, 0, inputbyteArray.Length);
            // FlushFinalBlock removes the padding; a wrong key or corrupted data typically
            // surfaces here as a CryptographicException.
            cs.FlushFinalBlock();
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

            return encoding.GetString(ms.ToArray());
        }


        /// <summary>
        /// Produces lowercase hex with two digits per byte: values below 16 get a leading zero,
        /// e.g. {0x0A, 0xFF} becomes "0aff".
        /// </summary>
        public string byteArr2HexStr(byte[] arrB)
        {
            int iLen = arrB.Length;
            StringBuilder sb = new StringBuilder(iLen * 2);
            for (int i = 0; i < iLen; i++)
            {
                int intTmp = arrB[i];
                while (intTmp < 0)
                {
                    intTmp = intTmp + 256;
                }
                if (intTmp < 16)
                {
                    sb.Append("0");
                }
                sb.Append(intTmp.ToString("x"));
            }
            return sb.ToString();
        }

        public string Encrypt(string input)
        {
            if (input.Equals(String.Empty))
            {
                return input;
            }
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();

            // ECB ignores the IV argument, so the result depends only on key and input.
            des.Mode = CipherMode.ECB;

            // Text is encoded as GB2312; characters outside that code page are replaced by the
            // encoding's fallback before encryption.
            byte[] inputbyteArray = Encoding.GetEncoding("gb2312").GetBytes(input);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();


            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(key, key),
                CryptoStreamMode.Write);

            cs.Write(inputbyteArray, 0, inputbyteArray.Length);
            cs.FlushFinalBlock();

            // PKCS7 padding makes the ciphertext a multiple of 8 bytes, so a 5-byte input pads to
            // 8 bytes and yields 16 hex digits.
            return byteArr2HexStr(ms.ToArray());
        }

        /// <summary>
        /// Null returns null, but an empty string is encrypted into one full padding block, giving
        /// 16 hex digits.
        /// </summary>
        public string ThreeDesEncryptHEX(string input)
        {
            if (input == null)
            {
                return input;
            }
            string result = "";
            System.Security.Cryptography.TripleDES DES3 = System.Security.Cryptography.TripleDES.Create();
            DES3.Mode = System.Security.Cryptography.CipherMode.CBC;
            DES3.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

            ICryptoTransform DESEncrypt;
            byte[] Buffer;
            ///加密密钥
            byte[] lm_key = new byte[] { 17, 18, 19, 20, 21, 22, 23, 24, 33, 34, 35, 36, 37, 38, 39, 40, 49, 50, 51, 52, 53, 54, 55, 56 };
            ///初始化向量
            byte[] lm_iv = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x01, 0x02 };
            // The key and IV are fixed in the method, and ThreeDesDecryptHEX builds identical
            // bytes, which is what lets the two round-trip.
            DESEncrypt = DES3.CreateEncryptor(lm_key, lm_iv);

            Buffer = Encoding.GetEncoding("GB2312").GetBytes(input);
            var ms = new System.IO.MemoryStream();
            CryptoStream CryStream = new CryptoStream(ms, DESEncrypt, CryptoStreamMode.Write);
            CryStream.Write(Buffer, 0, Buffer.Length);
            CryStream.FlushFinalBlock();
            // MemoryStream.ToArray still returns the buffer after the stream is closed, so reading
            // it after Close is valid.
            CryStream.Close();
            var encrypted = ms.ToArray();
            for (int i = 0; i < encrypted.Length; i++)
            {
                // Each byte becomes two lowercase hex digits, e.g. 7 gives "07" and 171 gives
                // "ab", the same format byteArr2HexStr produces.
                result += encrypted[i].ToString("x").PadLeft(2, '0');
            }

            return result;
        }

        public string ThreeDesDecryptHEX(string input)
        {
            // Null, empty or whitespace-only input is returned unchanged, while the encrypt side
            // short-circuits only on null.
            if (string.IsNullOrWhiteSpace(input))
            {
                return input;
            }
            System.Security.Cryptography.TripleDES DES3 = System.Security.Cryptography.TripleDES.Create();
            DES3.Mode = System.Security.Cryptography.CipherMode.CBC;
            DES3.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

            ICryptoTransform DESDecrypt;
            System.IO.MemoryStream ms;
            ///加密密钥
            byte[] lm_key = new byte[] { 17, 18, 19, 20, 21, 22, 23, 24, 33, 34, 35, 36, 37, 38, 39, 40, 49, 50, 51, 52, 53, 54, 55, 56 };
            ///初始化向量
            byte[] lm_iv = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x01, 0x02 };
            DESDecrypt = DES3.CreateDecryptor(lm_key, lm_iv);

            // A single character cannot form a byte. Longer odd-length input drops its last digit
            // because Length / 2 rounds down, e.g. 33 digits yield 16 bytes.
            if (input.Length <= 1)
            {
                throw new Exception("encrypted HEX string is too short!");
            }
            byte[] encryptedBytes = new byte[input.Length / 2];
            for (int i = 0; i < encryptedBytes.Length; i++)
            {
                // Any pair that is not valid hex makes Convert.ToByte throw FormatException.
                encryptedBytes[i] = Convert.ToByte(input.Substring(i * 2, 2), 16);
            }
            ms = new System.IO.MemoryStream();
            CryptoStream CryStream = new CryptoStream(ms, DESDecrypt, CryptoStreamMode.Write);
            CryStream.Write(encryptedBytes, 0, encryptedBytes.Length);
            // A byte count that is not a multiple of 8, or bad padding after decryption, throws
            // CryptographicException here.
            CryStream.FlushFinalBlock();
            CryStream.Close();

            // Plaintext is decoded as GB2312, matching the encoding used by ThreeDesEncryptHEX.
            return Encoding.GetEncoding("GB2312").GetString(ms.ToArray());
        }
    }
}
