// Stands in for the Aliyun OSS SDK (Aliyun.OSS). Does the real work locally: objects are kept as files in a
// local folder (%TEMP%\AliyunOSS\<bucket>\<key>, or the folder in the ALIYUN_OSS_LOCAL_ROOT environment variable)
// instead of an OSS bucket, so an upload can be read back; presigned URIs point at those files.
using System;
using System.IO;

namespace Aliyun.OSS
{
    /// <summary>
    /// OSS 客户端（对象保存在本地文件夹）
    /// </summary>
    public class OssClient
    {
        private readonly string _endpoint;

        /// <summary>
        /// Unlike the Aliyun SDK client, this constructor ignores the access key, secret and
        /// security token and opens no connection.
        /// </summary>
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret, string securityToken)
        {
            _endpoint = endpoint;
        }

        /// <summary>
        /// 本地保存对象的根目录
        /// </summary>
        public static string LocalRoot
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("ALIYUN_OSS_LOCAL_ROOT");
                return string.IsNullOrWhiteSpace(root) ? Path.Combine(Path.GetTempPath(), "AliyunOSS") : root;
            }
        }

        private static string ObjectPath(string bucketName, string key)
        {
            string path = Path.Combine(LocalRoot, bucketName, key.Replace('/', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        /// <summary>
        /// Writes a local file instead of sending the object to OSS. Metadata, including
        /// ContentMd5, is ignored, and the result is empty, whereas the SDK returns an ETag.
        /// </summary>
        public PutObjectResult PutObject(PutObjectRequest request)
        {
            using (FileStream fs = new FileStream(ObjectPath(request.BucketName, request.Key), FileMode.Create, FileAccess.Write))
            {
                Copy(request.Content, fs, request.StreamTransferProgress);
            }
            return new PutObjectResult();
        }

        /// <summary>
        /// PartSize, ParallelThreadCount and CheckpointDir are ignored. The file is copied in one
        /// pass with no parts and no resume, unlike the SDK's resumable upload.
        /// </summary>
        public PutObjectResult ResumableUploadObject(UploadObjectRequest request)
        {
            using (FileStream src = File.OpenRead(request.UploadFile))
            using (FileStream fs = new FileStream(ObjectPath(request.BucketName, request.Key), FileMode.Create, FileAccess.Write))
            {
                Copy(src, fs, request.StreamTransferProgress);
            }
            return new PutObjectResult();
        }

        /// <summary>
        /// Returns a local file URI, unlike the SDK, which returns a signed HTTP(S) URL.
        /// </summary>
        public Uri GeneratePresignedUri(string bucketName, string key)
        {
            return new Uri(ObjectPath(bucketName, key));
        }

        private void Copy(Stream src, Stream dst, EventHandler<StreamTransferProgressArgs> progress)
        {
            long total = src.CanSeek ? src.Length - src.Position : 0;
            long done = 0;
            byte[] buffer = new byte[81920];
            int n;
            while ((n = src.Read(buffer, 0, buffer.Length)) > 0)
            {
                dst.Write(buffer, 0, n);
                done += n;
                if (progress != null)
                {
                    progress(this, new StreamTransferProgressArgs(n, done, total));
                }
            }
        }
    }

    public class PutObjectResult
    {
    }

    public class ObjectMetadata
    {
        public string ContentMd5 { get; set; }
    }

    public class PutObjectRequest
    {
        public PutObjectRequest(string bucketName, string key, Stream content)
        {
            BucketName = bucketName;
            Key = key;
            Content = content;
        }

        public string BucketName { get; set; }
        public string Key { get; set; }
        public Stream Content { get; set; }
        public ObjectMetadata Metadata { get; set; }
        public EventHandler<StreamTransferProgressArgs> StreamTransferProgress { get; set; }
    }

    public class UploadObjectRequest
    {
        public UploadObjectRequest(string bucketName, string key, string uploadFile)
        {
            BucketName = bucketName;
            Key = key;
            UploadFile = uploadFile;
        }

        public string BucketName { get; set; }
        public string Key { get; set; }
        public string UploadFile { get; set; }
        public long? PartSize { get; set; }
        public int ParallelThreadCount { get; set; }
        public string CheckpointDir { get; set; }
        public EventHandler<StreamTransferProgressArgs> StreamTransferProgress { get; set; }
    }

    public class StreamTransferProgressArgs : EventArgs
    {
        public StreamTransferProgressArgs(long incrementTransferred, long transferred, long total)
        {
            IncrementTransferred = incrementTransferred;
            TransferredBytes = transferred;
            TotalBytes = total;
        }

        public long IncrementTransferred { get; private set; }
        public long TransferredBytes { get; private set; }
        public long TotalBytes { get; private set; }
    }
}
