// Stands in for the Aliyun OSS SDK (Aliyun.OSS.Util). Does the real work: the base64 MD5 of the content.
using System;
using System.IO;
using System.Security.Cryptography;

namespace Aliyun.OSS.Util
{
    public static class OssUtils
    {
        public static string ComputeContentMd5(Stream input, long partSize)
        {
            long start = input.Position;
            byte[] data = new byte[partSize];
            int read = 0;
            int n;
            while (read < partSize && (n = input.Read(data, read, (int)(partSize - read))) > 0)
            {
                read += n;
            }
            input.Position = start;
            using (MD5 md5 = MD5.Create())
            {
                return Convert.ToBase64String(md5.ComputeHash(data, 0, read));
            }
        }
    }
}
