/*
 * Holds the shared pieces for passing a login payload between processes through WM_COPYDATA:
 * message-id constants, the payload class, JSON conversion helpers, 3DES hex helpers and the
 * marshaled COPYDATASTRUCT. JSON conversion and encryption are separate static helpers that share
 * no state, so a caller chains them in whatever order it needs. The same key and IV are repeated
 * in both crypto methods, so text only decrypts if both sides keep them identical.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

//该文件主要用于列出消息处理的公共符号和类及接口
namespace AutoLoginDemo.Core
{
    /// <summary>
    /// 进程消息名(与系统消息区分开)
    /// </summary>
    public class ProcessMessage
    {
        /// <summary>
        /// Equals the Win32 WM_COPYDATA message number, so incoming message ids can be compared
        /// against it directly.
        /// </summary>
        public const int WM_COPYDATA = 0x004A; 
    }

    /// <summary>
    /// 子进程消息名
    /// </summary>
    public class SubProcessMessage
    {
        /// <summary>
        /// Login and logout codes are distinct small integers; sender and receiver must agree on
        /// them.
        /// </summary>
        public const int SPM_Login = 1;   //子进程登录消息
        public const int SPM_Logout = 2;  //子进程退出消息
    }
   
    /// <summary>
    /// 传输数据结构
    /// </summary>
    public class SendMessageClass
    {
        /// <summary>
        /// A public field, which JavaScriptSerializer includes, so the JSON looks like
        /// {"OpenID":"..."}.
        /// </summary>
        public string OpenID;  //OpenID（无需加密）
    }

    /// <summary>
    /// 消息数据字符串和对象相互转换类
    /// </summary>
    public class MessageParse
    {
        /// <summary>
        /// 消息数据对象转为JSON字符串
        /// </summary>
        /// <param name="msg">消息数据对象</param>
        /// <returns>JSON字符串</returns>
        public static string MessageToJson(SendMessageClass msg)
        {
            string Result = null;

            // Any exception is swallowed and Result stays null, so a null return is the only
            // failure signal.
            try
            {
                //JSON格式序列化
                System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
                // The default limit is about two million characters; raising it lets long payloads
                // serialize instead of throwing and returning null.
                jss.MaxJsonLength = int.MaxValue; //扩大序列化限制
                Result = jss.Serialize(msg);
            }
            catch //出现异常
            {
            }

            return Result;
        }

        /// <summary>
        /// JSON字符串转为消息数据对象
        /// </summary>
        /// <param name="strJson">JSON字符串</param>
        /// <returns>消息数据对象</returns>
        public static SendMessageClass JsonToMessage(string strJson)
        {
            SendMessageClass Result=null;

            try
            {
                System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
                jss.MaxJsonLength = int.MaxValue; //扩大序列化限制
                // Malformed or null input throws inside the try and yields null; JSON lacking
                // OpenID gives an object whose field is null.
                Result = jss.Deserialize<SendMessageClass>(strJson);
            }
            catch //出现异常
            {
            }

            return Result;
        }
    }

    
    /// <summary>
    /// 加密功能类(加解密安全性仅依赖于此文件中的密钥)
    /// </summary>
    public class CryptUtil
    {
        /// <summary>
        /// 用3DES方式加密字符串，获得HEX字符串
        /// </summary>
        /// <param name="input">源数据字符串</param>
        /// <returns>HEX字符串</returns>
        public static string ThreeDesEncryptHEX(string input)
        {
            // Empty input still yields one padded block: 0 bytes pad to 8, giving 16 hex
            // characters.
            string result = "";

            System.Security.Cryptography.TripleDES ds = System.Security.Cryptography.TripleDES.Create();
            ds.Mode = System.Security.Cryptography.CipherMode.CBC;
            // With CBC and PKCS7 the ciphertext is the input byte count rounded up to the next
            // multiple of 8, so 5 bytes become 8 and 8 bytes become 16.
            ds.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            System.Security.Cryptography.ICryptoTransform ic;
            System.Security.Cryptography.CryptoStream cs;
            System.IO.MemoryStream ms;
            byte[] bDeskey;
            byte[] bDesIV;
            byte[] byEncrypt;

            //加密密钥,IV量(对应某种软件平台不同语言)
            bDeskey = System.Text.Encoding.UTF8.GetBytes("0123456789abcd0123456789"); //24位
            bDesIV = System.Text.Encoding.UTF8.GetBytes("12345678"); //8位
 
            // The key is 24 bytes (three-key 3DES) and the IV 8 bytes, one block.
            ic = ds.CreateEncryptor(bDeskey, bDesIV);

            //加密操作
            byEncrypt = System.Text.Encoding.UTF8.GetBytes(input);
            ms = new System.IO.MemoryStream();
            cs = new System.Security.Cryptography.CryptoStream(ms, ic, System.Security.Cryptography.CryptoStreamMode.Write);
            cs.Write(byEncrypt, 0, byEncrypt.Length);
            // Writes the final padded block; without it the last block would be lost.
            // MemoryStream.ToArray still works after the stream is closed.
            cs.FlushFinalBlock();
            cs.Close();


            //加密结果 Byte To Hex
            byte[] bytRshult=ms.ToArray();
            for (int i = 0; i < bytRshult.Length; i++)
            {
                // "x" drops leading zeros, so PadLeft keeps two lowercase characters per byte:
                // byte 10 gives "a", padded to "0a".
                result += bytRshult[i].ToString("x").PadLeft(2, '0');
            }

            //返回结果
            return result;
        }

        /// <summary>
        /// 用3DES方式解密HEX字符串，获得原始字符串
        /// </summary>
        /// <param name="input">HEX字符串</param>
        /// <returns>源数据字符串</returns>
        public static string ThreeDesDecryptHEX(string input)
        {
            string sRtn;

            System.Security.Cryptography.TripleDES ds = System.Security.Cryptography.TripleDES.Create();
            ds.Mode = System.Security.Cryptography.CipherMode.CBC;
            ds.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            System.Security.Cryptography.ICryptoTransform ic;
            System.Security.Cryptography.CryptoStream cs;
            System.IO.MemoryStream ms;
            byte[] bDeskey;
            byte[] bDesIV;
            byte[] byDecrypt;

            //加密密钥,IV量(对应某种软件平台不同语言)
            bDeskey = System.Text.Encoding.UTF8.GetBytes("0123456789abcd0123456789"); //24位
            bDesIV = System.Text.Encoding.UTF8.GetBytes("12345678"); //8位
   
            ic = ds.CreateDecryptor(bDeskey, bDesIV);

            //解密操作
            //输入判断
            if (input.Length <= 1)
            {
                throw new Exception("encrypted HEX string is too short!");
            }
           
            //Hex到Byte: 将2个字符解释成一个16进制数，依次存放(每个元素256进制)
            byte[] baData = new byte[input.Length / 2];
            for (int j = 0; j < baData.Length; j++)
            {
                // Base-16 parsing accepts either letter case and throws FormatException on non-hex
                // characters.
                baData[j] = Convert.ToByte((input.Substring(j * 2, 2)), 16);
            }

            //执行解密
            byDecrypt = baData;
            ms = new System.IO.MemoryStream();
            cs = new System.Security.Cryptography.CryptoStream(ms, ic, System.Security.Cryptography.CryptoStreamMode.Write);
            cs.Write(byDecrypt, 0, byDecrypt.Length);
            // Checks and strips the PKCS7 padding; a wrong key or truncated data throws
            // CryptographicException, which is not caught.
            cs.FlushFinalBlock();
            cs.Close();
            sRtn = System.Text.Encoding.UTF8.GetString(ms.ToArray());

            //返回解密结果
            return sRtn;
        }
    }

    /// <summary>
    /// 用COPYDATA发数据用到的类
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData; // any value  
        public int cbData; // size of lpData  
        /// <summary>
        /// LPStr marshals lpData as a null-terminated ANSI string, while cbData holds whatever size
        /// the sender stores.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpData;// data    
    }

    /// <summary>
    /// 数据数据类型
    /// </summary>
    public enum ParamTypes
    {
        /// <summary>
        /// Explicit values keep each code fixed even if members are reordered.
        /// </summary>
        None=0,       //无数据
        OpenID=1,     //API签名识别ID
        UserName=2,   //用户名
        PassWord=3,   //密码
    }
}
