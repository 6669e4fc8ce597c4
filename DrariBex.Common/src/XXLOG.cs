/*
 * Wraps one log4net logger, named after the given name plus logerror, with methods that write at
 * Error, Info and Debug level. Each method first checks that its level is enabled. On construction
 * it also prunes the folder DrariBex\Log\<name>\logerror under the roaming application data
 * folder. The pruning keeps the seven files with the newest creation times. ChangeLogLevel sets
 * this logger's level to Info.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using log4net.Repository.Hierarchy;

namespace DrariBex.Common
{
    /// <summary>
    /// 日志组件
    /// </summary>
    public class XXLog
    {

        /// <summary>
        /// 保存日志的文件夹
        /// </summary>
        string _logPath { get; set; }

        readonly string _appDataCacheDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\DrariBex"+"\\Log";

        /// <summary>
        /// 一般的错误日志
        /// </summary>
        readonly ILog logerror;

        public XXLog(string name)
        {
            logerror = LogManager.GetLogger(name + "logerror");
            // The backslash inside name+"\\logerror" makes two levels of folders. For example,
            // Common_Log gives ...\DrariBex\Log\Common_Log\logerror.
            _logPath = Path.Combine(_appDataCacheDir, name+"\\logerror");
            ClearLogFile();
        }

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ex"></param>
        public void WriteLog(string info, Exception ex)
        {
            if (logerror.IsErrorEnabled)
                logerror.Error(info, ex);
        }

        public void WriteInfoLog(string info, Exception ex)
        {
            if (logerror.IsInfoEnabled)
                logerror.Info(info, ex);
        }

        /// <summary>
        /// 调试
        /// </summary>
        /// <param name="info"></param>
        public void Debug(string info)
        {
            if (logerror.IsDebugEnabled)
                logerror.Debug(info);
        }

        /// <summary>
        /// 更改日志等级
        /// </summary>
        public void ChangeLogLevel()
        {
            ((Logger)logerror.Logger).Level = log4net.Core.Level.Info;
        }

        public void ClearLogFile()
        {
            // Any error is swallowed. Files deleted before a failure stay deleted, and the rest
            // are left as they are.
            try
            {
                if (Directory.Exists(_logPath))
                {
                    DirectoryInfo di = new DirectoryInfo(_logPath);
                    FileInfo[] list = di.GetFiles();
                    // Files are sorted oldest first by creation time. With 10 files, indexes 0 to
                    // 2 are deleted and 7 remain. With 7 or fewer files nothing is deleted.
                    if(list.Length>7)
                    {
                        List<FileInfo> fileList = new List<FileInfo>(list);
                        fileList.Sort((FileInfo a,FileInfo b)=>
                        {
                            return a.CreationTime.CompareTo(b.CreationTime);
                        });
                        for(int i=0;i<fileList.Count-7;i++)
                        {
                            fileList[i].Delete();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
