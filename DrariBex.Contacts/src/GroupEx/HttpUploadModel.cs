/*
 * Tracks the upload of one file so the UI can bind to it. A background thread sends the local file
 * to Aliyun OSS through OssServiceUtil, and progress callbacks update TotalSize, Size and Percent.
 * The JSON that OSS returns is then posted to the group-file URL through FensaVioProxy. Success
 * sets IsComplate and raises UploadComplate; an empty OSS reply or a rejected proxy call clears it
 * and raises UploadError. Every property setter raises a change notification, so bound views
 * follow progress as it arrives.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using DrariBex.Common.Helper;
using DrariBex.Core.GardaVia;

using DrariBex.Core.FensaVio.Proxy;
using LoggerHelper;
using GalaSoft.MvvmLight;
using Aliyun.OSS;

namespace DrariBex.Contacts.GroupEx
{
    public class HttpUploadModel : ViewModelBase
    {
        /// <summary>
        /// Target address passed to FensaVioProxy.UploadGroupFile after the OSS upload succeeds; it
        /// is set once in the constructor.
        /// </summary>
        string url;
        string localFilePath;

        double totalsize;
        public double TotalSize
        {
            get
            {
                return totalsize;
            }
            set
            {
                totalsize = value;
                this.RaisePropertyChanged("TotalSize");
            }
        }
        double size;
        public double Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
                this.RaisePropertyChanged("Size");
            }
        }


        string img;
        public string Img
        {
            get
            {
                return img;
            }
            set
            {
                img = value;
                this.RaisePropertyChanged("Img");
            }
        }
        string filename;
        public string FileName
        {
            get
            {
                return filename;
            }
            set
            {
                filename = value;
                this.RaisePropertyChanged("FileName");
            }
        }

        bool isComplate = false;
        public bool IsComplate
        {
            get
            {
                return isComplate;
            }
            set
            {
                isComplate = value;
                this.RaisePropertyChanged("IsComplate");
            }
        }

        /// <summary>
        /// Starts at "0%" so a bound view has a value to show before the first progress callback.
        /// </summary>
        string percent = "0%";
        public string Percent
        {
            get
            {
                return percent;
            }
            set
            {
                percent = value;
                this.RaisePropertyChanged("Percent");
            }
        }

        List<byte> bts = new List<byte>();

        /// <summary>
        /// Read-only: the path is fixed at construction and is the file the worker thread uploads.
        /// </summary>
        public string LocalFilePath
        {
            get
            {
                return localFilePath;
            }
        }

        public HttpUploadModel(string strUploadUrl, string strLocalFilePath)
        {
            url = strUploadUrl;
            localFilePath = strLocalFilePath;

            // FileInfo.Name keeps only the last path segment, e.g. "C:\docs\plan.pdf" gives
            // "plan.pdf".
            FileName = new System.IO.FileInfo(strLocalFilePath).Name;

            Img = FileTypeUrlHelper.GetBigFileType1URL(strLocalFilePath, true);
        }

        /// <summary>
        /// 上传异常的时候调用
        /// </summary>
        public event Action<HttpUploadModel> UploadError;

        /// <summary>
        /// 上传完成的时候调用
        /// </summary>
        public event Action<HttpUploadModel> UploadComplate;

        /// <summary>
        /// 开始上传
        /// </summary>
        /// <returns></returns>
        public bool StartUpload()
        {
            bool result = false;

            // Runs the upload on a new thread so the caller returns at once; the events and
            // property notifications are therefore raised on that worker thread, not on the
            // caller's thread.
            Thread th = new Thread(new ThreadStart(UploadFileMethod));
            th.Start();

            return result;
        }
        public void UploadFileMethod()
        {
            //上传文件到阿里云
            string strJson = OssServiceUtil.ossServiceUtil.PostFileReturnJson(localFilePath, ProcessChange);
            // PostFileReturnJson reports progress through ProcessChange. An empty or whitespace
            // reply counts as failure, and the proxy is then never called.
            if (string.IsNullOrWhiteSpace(strJson))
            {
                //阿里云上传失败
                IsComplate = false;
                if (UploadError != null)
                {
                    UploadError(this);
                }
                return;
            }

            FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
            // Wraps the single OSS JSON reply in brackets so UploadGroupFile receives a
            // one-element array, e.g. {...} becomes [{...}].
            strJson = "[" + strJson + "]";
            // Only a true result from the proxy counts as complete; false takes the error path and
            // raises the same UploadError event as an OSS failure.
            if (proxy.UploadGroupFile(url, strJson))
            {
                IsComplate = true;

                if (UploadComplate != null)
                {
                    UploadComplate(this);
                }
            }else
            {
                IsComplate = false;
                if (UploadError != null)
                {
                    UploadError(this);
                }
            }
        }

        /// <summary>
        /// Progress callback from the Aliyun SDK during PostFileReturnJson; it runs on the upload
        /// thread.
        /// </summary>
        private void  ProcessChange(object sender,StreamTransferProgressArgs e)
        {
            TotalSize = e.TotalBytes;
            Size = e.TransferredBytes;
            // Truncates rather than rounds: 1536 of 2048 bytes gives 0.75 × 100 = 75, so "75%",
            // while 2047 of 2048 gives 99.95 and shows "99%" until the last byte arrives.
            Percent = ((int)(((double)Size / (double)TotalSize) * 100)).ToString() + "%";
        }

        /// <summary>
        /// Completion handler for a WebClient data upload. It reports success only when the
        /// transfer was neither cancelled nor failed, then detaches both handlers and disposes the
        /// client.
        /// </summary>
        void client_UploadDataCompleted(object sender, UploadDataCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
                IsComplate = true;
                
                if (UploadComplate != null)
                {
                    UploadComplate(this);
                }
            }
            else
            {
                IsComplate = false;
                if (UploadError != null)
                {
                    UploadError(this);
                }
            }

            if (sender is WebClient)
            {
                (sender as WebClient).UploadProgressChanged -= new UploadProgressChangedEventHandler(client_UploadProgressChanged);
                (sender as WebClient).UploadDataCompleted -= new UploadDataCompletedEventHandler(client_UploadDataCompleted);

                WebClient client = sender as WebClient;
                client.CancelAsync();
                client.Dispose();
            }
        }

        /// <summary>
        /// Computes the same truncated percentage as ProcessChange, fed from WebClient's byte
        /// counts.
        /// </summary>
        void client_UploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            TotalSize = e.TotalBytesToSend;
            Size = e.BytesSent;
            Percent = ((int)(((double)Size / (double)TotalSize) * 100)).ToString() + "%";
        }

        /// <summary>
        /// Unlike client_UploadDataCompleted, a failed or cancelled file upload here only clears
        /// IsComplate and raises no UploadError.
        /// </summary>
        void client_UploadFileCompleted(object sender, UploadFileCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
                IsComplate = true;

                if (UploadComplate != null)
                {
                    UploadComplate(this);
                }
            }
            else
            {
                IsComplate = false;
            }

            if (sender is WebClient)
            {
                (sender as WebClient).UploadProgressChanged -= new UploadProgressChangedEventHandler(client_UploadProgressChanged);
                (sender as WebClient).UploadFileCompleted -= new UploadFileCompletedEventHandler(client_UploadFileCompleted);

                WebClient client = sender as WebClient;
                client.CancelAsync();
                client.Dispose();
            }
        }
    }
}
