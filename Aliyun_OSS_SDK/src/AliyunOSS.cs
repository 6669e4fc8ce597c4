/*
 * Wraps an Aliyun OSS client in one shared instance that must be set up through Init before any
 * upload. Init stores both the client and a scheme-less endpoint host. The three upload methods
 * call CheckInit first and push a local file into a bucket, either in resumable parts or as one
 * request, with an optional Content-MD5. The URL helpers build plain or thumbnail links from the
 * stored host without checking setup, while GetSignedUrl asks the client for a presigned link.
 */
using Aliyun.OSS;
using Aliyun.OSS.Util;
using System;
using System.IO;

namespace Aliyun_OSS_SDK
{
	public class AliyunOSS
	{
		/// <summary>
		/// Only instance, since the constructor is private; Init can be called again and then
		/// replaces Client and the host.
		/// </summary>
		public static AliyunOSS Instance = new AliyunOSS();
		private bool isInit = false;
		private string _endPoint;

		public OssClient Client;

		private AliyunOSS()
		{
		}

		public void Init(string endPoint, string keyID, string keySecret, string securityToken)
		{
			_endPoint = endPoint.Replace("http://", "").Replace("https://", "");
			// The client still receives the endpoint with its scheme.
			Client = new OssClient(endPoint, keyID, keySecret, securityToken);
			isInit = true;
		}

		private void CheckInit()
		{
			if (!isInit)
			{
				throw new Exception("没有初始化oss库");
			}
		}

		/// <summary>
		/// 断点续传上传
		/// </summary>
		/// <param name="bucketName">储存空间名称</param>
		/// <param name="fileName">文件名称</param>
		/// <param name="localFilePath">本地文件路径，该文件必须存在</param>
		/// <param name="checkpointDir">断点续传需要用到的断点文件所存储的文件夹</param>
		/// <param name="process">上传进度</param>
		public void ResumableUploadObject(string bucketName, string fileName, string localFilePath, string checkpointDir, EventHandler<StreamTransferProgressArgs> process)
		{
			CheckInit();
			// With 8MB parts a 20MB file goes up as three parts (8, 8 and 4MB), up to three at a
			// time.
			UploadObjectRequest request= new UploadObjectRequest(bucketName, fileName, localFilePath)
			{
				// 指定上传的分片大小，取值范围为100KB~5GB，单位是byte，此处为8MB。
				PartSize = 8 * 1024 * 1024,
				// 指定分片上传的并发线程数，此处为3个。
				ParallelThreadCount = 3,
				// 若指定此选项，则在上传成功后默认会在checkpointDir目录下生成记录上传进度的中间状态文件，名称为"<localFile>.ucp"。
				CheckpointDir = checkpointDir,
				// 设定进度回调的上传局部进度回调函数对象
				StreamTransferProgress = process,
			};
			Client.ResumableUploadObject(request);
		}

		/// <summary>
		/// 直接上传object
		/// </summary>
		/// <param name="bucketName">储存空间名称</param>
		/// <param name="fileName">文件名称</param>
		/// <param name="localFilePath">本地文件路径，该文件必须存在</param>
		public void PutObjectFromFile(string bucketName, string fileName, string localFilePath, EventHandler<StreamTransferProgressArgs> process)
		{
			CheckInit();
			// FileShare.ReadWrite lets the file be opened even while other handles hold it for
			// writing.
			using (var fileStream = new FileStream(localFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				// 创建PutObject请求。
				PutObjectRequest request = new PutObjectRequest(bucketName, fileName, fileStream)
				{
					StreamTransferProgress = process
				};
				Client.PutObject(request);
				Client.GeneratePresignedUri(bucketName, fileName);
			}
		}

		/// <summary>
		/// 上传带Md5的Content
		/// </summary>
		/// <param name="bucketName"></param>
		/// <param name="fileName"></param>
		/// <param name="localFilePath"></param>
		/// <param name="process"></param>
		public void PutObjectWithMd5(string bucketName, string fileName, string localFilePath, EventHandler<StreamTransferProgressArgs> process)
		{
			CheckInit();
			using (var fileStream = File.OpenRead(localFilePath))
			{
				var hashContent = OssUtils.ComputeContentMd5(fileStream, fileStream.Length);
				PutObjectRequest request = new PutObjectRequest(bucketName, fileName, fileStream)
				{
					StreamTransferProgress = process,
					Metadata = new ObjectMetadata()
					{
						ContentMd5 = hashContent
					}
				};
				Client.PutObject(request);
			}
		}

		/// <summary>
		/// 获取文件原始地址
		/// </summary>
		/// <param name="bucketName"></param>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public string GetUrl(string bucketName, string fileName)
		{
			return string.Format("http://{0}.{1}/{2}", bucketName, _endPoint, fileName);
		}

		/// <summary>
		/// 获取缩略图链接
		/// </summary>
		/// <param name="bucketName"></param>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public string GetThumbUrl(string bucketName, string fileName)
		{
			// Same link as GetUrl plus an image-processing query asking OSS for a 200 by 200
			// resize.
			return string.Format("http://{0}.{1}/{2}?x-oss-process=image/resize,m_mfit,h_200,w_200", bucketName, _endPoint, fileName);
		}

		/// <summary>
		/// 获取签过名的url
		/// </summary>
		/// <param name="bucketName"></param>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public string GetSignedUrl(string bucketName, string fileName)
		{
			return this.Client.GeneratePresignedUri(bucketName, fileName).ToString();
		}
	}
}
