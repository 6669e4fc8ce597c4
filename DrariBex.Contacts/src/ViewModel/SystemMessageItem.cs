/*
 * Wraps one stored chat record for display. The constructor turns the record's millisecond
 * timestamp into Datetime and keeps the raw body in MsgBody and the row in Row. If the body
 * carries one of two file markers, it parses the rest as a SendFileMessageRecord and fills the
 * file fields. Setting Extension picks the icon path in ImageSource. Only Datetime, MsgBody,
 * LinkURL and ImageSource raise change notifications; the other file properties are plain storage.
 */
using GalaSoft.MvvmLight;
using System;
using System.IO;
using DrariBex.Common;
using DrariBex.Common.Helper;
using DrariBex.Core;
using DrariBex.Core.ViewModel;
using DrariBex.History.Data;

namespace DrariBex.Contacts.ViewModel
{
    /// <summary>
    /// 系统消息项
    /// </summary>
    public class SystemMessageItem : ViewModelBase
    {
        /// <summary>
        /// 日期时间
        /// </summary>
        private DateTime datetime;
        /// <summary>
        /// 消息体
        /// </summary>
        private string strMsgBody;

        private string strlinkURL;

        /// <summary>
        /// Set to true only by the branch for the "*s*e*n*d*f*i*l*e*" marker. The history export
        /// uses Row.IsSend for direction instead.
        /// </summary>
        public bool isSend = false;

        #region 附件消息处理
        /// <summary>
        /// True once either file marker's remainder parses into a record; filemsg then holds that
        /// record.
        /// </summary>
        public bool isFileMsg = false;
        public SendFileMessageRecord filemsg;
        private string _FileName = null;
        private string _filePath = null;
        private string _extension = "";
        /// <summary>
        /// Comma-separated list searched with a substring test on the lower-cased extension. For
        /// example, ".MP4" becomes ".mp4", which is found, so the video icon is chosen.
        /// </summary>
        const string mediaFilter = ".avi,.rmvb,.rm,.asf,.divx,.mpg,.mpeg,.mpe,.wmv,.mp4,.mkv,.vob,.mp3,wma,midi";
        private string imageSource = null;
        private double _fileSize = 0;
        private RecvFileType _fileRecvType;
        /// <summary>
        /// Defaults to send-complete; the constructor also sets both states to complete for every
        /// row.
        /// </summary>
        private SendFileType _fileSendState = SendFileType.SendComplate;
        #endregion

        public DateTime Datetime
        {
            get { return this.datetime; }
            set
            {
                this.datetime = value;
                this.RaisePropertyChanged("Datetime");
            }
        }

        /// <summary>
        /// 消息体 
        /// </summary>
        public string MsgBody
        {
            get { return this.strMsgBody; }
            set
            {
                this.strMsgBody = value;
                this.RaisePropertyChanged("MsgBody");
            }
        }

        /// <summary>
        /// Stored with change notification; nothing in the constructor sets it.
        /// </summary>
        public string LinkURL
        {
            get
            {
                return this.strlinkURL;
            }
            set
            {
                this.strlinkURL = value;
                this.RaisePropertyChanged("LinkURL");
            }
        }

        /// <summary>
        /// 聊天历史消息记录
        /// </summary>
        public RecordRow Row { get; private set; }

        /// <summary>
        /// 附件消息处理
        /// </summary>
        public string FileName
        {
            get
            {
                return _FileName;
            }
            set
            {
                _FileName = value;
            }
        }

        public string SaveFilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                _filePath = value;
            }
        }

        public string Extension
        {
            set
            {
                _extension = value;
                // Checks run in order and the first hit sets ImageSource. A blank extension, which
                // FileInfo returns for a name without a dot, selects the folder icon, and any
                // unlisted extension gets the generic icon.
                if (!string.IsNullOrWhiteSpace(value.ToLower()))
                {
                    if (mediaFilter.Contains(value.ToLower()))//视频
                    {
                        ImageSource = @"/DrariBex.Common;component/CustomResources/FileType/视频.png";
                    }
                    else if (value.ToLower() == ".xls" || value.ToLower() == ".xlsx")//xsl
                    {
                        ImageSource = @"/DrariBex.Common;component/CustomResources/FileType/Excel.png";
                    }
                    else if (value.ToLower() == ".jpg" || value.ToLower() == ".jpeg")//jpg
                    {
                        ImageSource = @"/DrariBex.Common;component/CustomResources/FileType/图片.png";
                    }
                    else if (value.ToLower() == ".pdf")
                    {
                        ImageSource = @"/DrariBex.Common;component/CustomResources/FileType/PDF.png";
                    }
                    else if (value.ToLower() == ".png")
                    {
                        ImageSource = @"/DrariBex.Common;component/CustomResources/FileType/图片.png";
                    }
                    else if (value.ToLower() == ".ppt"
                        || value.ToLower() == ".pptx"
                        || value.ToLower() == ".pps")
                    {
                        ImageSource = @"/DrariBex.Common;component/CustomResources/FileType/ppt.png";
                    }
                    else if (value.ToLower() == ".txt")
                    {
                        ImageSource = @"/DrariBex.Common;component/CustomResources/FileType/txt.png";
                    }
                    else if (value.ToLower() == ".doc" || value.ToLower() == ".docx")
                    {
                        ImageSource = @"/DrariBex.Common;component/CustomResources/FileType/word.png";
                    }
                    else
                    {
                        ImageSource = @"/DrariBex.Common;component/CustomResources/FileType/其他.png";
                    }
                }
                else
                {
                    ImageSource = @"/DrariBex.Common;component/CustomResources/FileType/文件夹.png";
                }
            }
            get
            {
                return _extension;
            }
        }

        public string ImageSource
        {
            set
            {
                imageSource = value;
                this.RaisePropertyChanged("ImageSource");
            }
            get
            {
                return imageSource;
            }
        }

        public double FileSize
        {
            set
            {
                _fileSize = value;
            }
            get
            {
                return _fileSize;
            }
        }
        public RecvFileType FileRecvState
        {
            set
            {
                _fileRecvType = value;
            }
            get
            {
                return _fileRecvType;
            }
        }

        public SendFileType FileSendState
        {
            set
            {
                _fileSendState = value;
            }
            get
            {
                return _fileSendState;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row">聊天记录</param>
        public SystemMessageItem(RecordRow row)
        {
            DateTime dTime = new DateTime(1970, 1, 1);
            // Milliseconds times 10000 give ticks after the base date, and the time of day is
            // kept. This runs before the try, so a non-numeric timestamp throws out of the
            // constructor instead of being logged.
            this.Datetime = dTime.AddTicks(long.Parse(row.receivedTimestamp) * 10000);
            this.MsgBody = row.Msg;
            this.Row = row;
           
            // Failures below are logged, and the remaining file fields keep their defaults. These
            // include a null Msg, invalid JSON, or a path that FileInfo rejects. Datetime, MsgBody
            // and Row are already set by then.
            try
            {
                this.FileRecvState = RecvFileType.DownloadComplate;
                this.FileSendState = SendFileType.SendComplate;
                // The marker is removed because the rest of the body is the JSON record; this
                // branch marks the file as received, with isSend false.
                if (row.Msg.Contains("*r*e*c*v*f*i*l*e*"))
                {
                    SendFileMessageRecord refilemsg = null;
                    refilemsg = JsonHelper.FromJson<SendFileMessageRecord>(row.Msg.Replace("*r*e*c*v*f*i*l*e*", ""));
                    if (refilemsg != null)
                    {
                        this.isSend = false;
                        this.isFileMsg = true;
                        this.filemsg = refilemsg;
                        this.SaveFilePath = this.filemsg.FilePath;
                        double fileSize = 0;
                        // An unparsable FileSize leaves the size at 0.
                        double.TryParse(filemsg.FileSize, out fileSize);
                        FileSize = fileSize;
                        FileName = new System.IO.FileInfo(filemsg.FilePath).Name;
                        // Setting Extension also sets ImageSource, so the icon follows the
                        // extension of the file path.
                        Extension = new System.IO.FileInfo(filemsg.FilePath).Extension;
                    }

                }
                else if (row.Msg.Contains("*s*e*n*d*f*i*l*e*"))
                {

                    SendFileMessageRecord refilemsg = null;
                    // Same parsing as the other branch, but for the "*s*e*n*d*f*i*l*e*" marker,
                    // and it sets isSend to true.
                    refilemsg = JsonHelper.FromJson<SendFileMessageRecord>(row.Msg.Replace("*s*e*n*d*f*i*l*e*", ""));
                    if (refilemsg != null)
                    {
                        this.isSend = true;
                        this.isFileMsg = true;
                        this.filemsg = refilemsg;
                        this.SaveFilePath = this.filemsg.FilePath;
                        double fileSize = 0;
                        double.TryParse(filemsg.FileSize, out fileSize);
                        FileSize = fileSize;
                        FileName = new System.IO.FileInfo(filemsg.FilePath).Name;
                        Extension = new System.IO.FileInfo(filemsg.FilePath).Extension;
                    }

                }


            }
            catch (Exception e)
            {
                // Logs an empty message text together with the exception.
                NewLog.Instance.WriteCommon_log("", e);
            }
        }
    }
}
