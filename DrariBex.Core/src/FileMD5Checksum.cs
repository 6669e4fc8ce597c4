/*
 * Computes MD5 digests of files, returned as raw bytes or as hex strings. createChecksum hashes
 * whole files under 32 MiB, but for larger ones it hashes only a sample of head, tail and length,
 * so its digest differs from a plain MD5 of the same file. createChecksumEx and MD5File always
 * hash the full content. The two get... wrappers format bytes as lowercase hex without padding,
 * while MD5File produces a fixed-width uppercase string, so results from different entry points
 * can't be compared directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DrariBex.Core
{
    public class FileMD5Checksum
    {
        public static byte[] createChecksum(FileInfo file)
        {
            var chunksize = 1 << 20; //1048576 1M
            long size = -1;
            // 设置读取位置
            long pos = 0;

            List<byte> list = new List<byte>();
            byte[] buf = new byte[chunksize];
            FileStream stream = null;

            long contentLength = file.Length;
            size = contentLength;
            // 33554432 is 32 MiB; smaller files go to the full-stream hash in the else branch.
            if (size >= 33554432L)
            {
                MD5 md5 = MD5.Create();
                stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                stream.Seek(pos, SeekOrigin.Begin);
                // Reads up to the first 6 MiB in one call; the whole 6 MiB buffer is added to the
                // sample whenever any byte was read.
                var buffer = new Byte[chunksize * 6];
                size = stream.Read(buffer, 0, chunksize * 6);
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
                if (size > 0)
                {
                    list.AddRange(buffer);
                }
                // Tail pass: starts at the last 1 MiB and steps back by the bytes read until pos
                // falls below length minus 5 MiB. With full reads pos goes length-1M, -2M, -3M,
                // -4M, -5M, so five chunks are taken, last chunk first, each through a freshly
                // opened stream.
                pos = contentLength - chunksize;
                do
                {
                    stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    stream.Seek(pos, SeekOrigin.Begin);
                    size = stream.Read(buf, 0, chunksize);
                    if (stream != null)
                    {
                        stream.Close();
                        stream = null;
                    }
                    if (size > 0)
                        list.AddRange(buf);
                    pos -= size;
                }
                while (pos >= contentLength - 5242880);

                // Appends the file length as 8 bytes, most significant first, so files with equal
                // sampled bytes but different sizes still give different hash input; the hashed
                // data is 6 MiB + 5 MiB + 8 bytes.
                byte[] sizeByte = new byte[8];

                sizeByte[0] = (byte)((contentLength >> 56) & 0xFF);
                sizeByte[1] = (byte)((contentLength >> 48) & 0xFF);
                sizeByte[2] = (byte)((contentLength >> 40) & 0xFF);
                sizeByte[3] = (byte)((contentLength >> 32) & 0xFF);
                sizeByte[4] = (byte)((contentLength >> 24) & 0xFF);
                sizeByte[5] = (byte)((contentLength >> 16) & 0xFF);
                sizeByte[6] = (byte)((contentLength >> 8) & 0xFF);
                sizeByte[7] = (byte)(contentLength & 0xFF);

                list.AddRange(sizeByte);

                return md5.ComputeHash(list.ToArray());
            }
            else
            {
                FileStream stream2 = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                byte[]ret= MD5.Create().ComputeHash(stream2);
                stream2.Close();
                return ret;
            }
        }

        public static byte[] createChecksumEx(FileInfo file)
        {
            FileStream stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            byte[] ret = MD5.Create().ComputeHash(stream);
            stream.Close();
            return ret;
        }

        public static string getFileMD5Checksum(FileInfo file)
        {

            byte[] b = createChecksum(file);
            String result = "";
            for (int i = 0; i < b.Length; i++)
            {
                // "x" omits leading zeros: byte 0x0A becomes "a", not "0a", so the string can be
                // shorter than 32 characters; the & 0xff mask leaves a byte value unchanged.
                String item = (b[i] & 0xff).ToString("x");
                result = result + item;
            }
            return result;
        }

        public static string getFileMD5ChecksumEx(FileInfo file)
        {

            byte[] b = createChecksumEx(file);
            String result = "";
            for (int i = 0; i < b.Length; i++)
            {
                String item = (b[i] & 0xff).ToString("x");
                result = result + item;
            }
            return result;
        }
        public static string MD5File(string filePath)
        {
            FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            int blockSize = 1 << 20; //1048576 1M
            Byte[] buffer = new Byte[blockSize];
            MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
            md5Provider.Initialize();
            long offset = 0;
            // Feeds the file in 1 MiB blocks; the block that reaches the end goes through
            // TransformFinalBlock, which must run before Hash can be read. Example: a 2.5 MiB file
            // gives two TransformBlock calls and a 0.5 MiB final block.
            while (offset < fileStream.Length)
            {
                Int64 readLength = blockSize;
                if (offset + readLength > fileStream.Length)
                {
                    readLength = fileStream.Length - offset;
                }
                fileStream.Read(buffer, 0, Convert.ToInt32(readLength));
                if (offset + readLength < fileStream.Length)
                {
                    md5Provider.TransformBlock(buffer, 0, Convert.ToInt32(readLength), buffer, 0);
                }
                else
                {
                    md5Provider.TransformFinalBlock(buffer, 0, Convert.ToInt32(readLength));
                }
                offset += blockSize;
            }
            // An empty file skips the loop, so a zero-length final block is still needed to finish
            // the hash.
            if (fileStream.Length == 0)
            {
                md5Provider.TransformFinalBlock(buffer, 0, 0);
            }
            fileStream.Close();
            byte[] hash = md5Provider.Hash;
            md5Provider.Clear();
            StringBuilder sb = new StringBuilder(32);
            for (int i = 0; i < hash.Length; i++)
            {
                // "X2" pads each byte to two uppercase digits, giving exactly 32 characters.
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
