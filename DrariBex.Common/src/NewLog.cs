/*
 * Sends application log calls, through one shared instance, to three named XXLog loggers and a
 * plain log4net logger named loginfo. The private constructor loads the log4net settings from the
 * application configuration. The field initializers that fetch the loggers run just before it.
 * Error writes go to the logger that matches the LogType. Unless they are suppressed or written as
 * info, they are also passed to the uploadMsgLog callback when one is set. ChangeLogLevel lowers
 * all three XXLog loggers to Info.
 */
using System;
using log4net;
using log4net.Repository.Hierarchy;
namespace DrariBex.Common
{

    public class NewLog
    {
        /// <summary>
        /// 上传日志方法
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="msg"></param>
        public delegate void UploadMsgLog(Exception ex, string msg);

        /// <summary>
        /// 上传日志方法
        /// </summary>
        public UploadMsgLog uploadMsgLog;


        /// <summary>
        /// Created when NewLog is first used, which also runs the log4net configuration once.
        /// </summary>
        public static NewLog Instance = new NewLog();


        /// <summary>
        /// 数据库管理日志
        /// </summary>
        readonly XXLog DataBaseManager_Log = new XXLog("DataBaseManager_Log");

        /// <summary>
        /// DrariBex核心模块日志
        /// </summary>

        readonly XXLog DrariBex_Core_Log = new XXLog("DrariBex_Core_Log");

        /// <summary>
        /// 通用模块日志
        /// </summary>
        readonly XXLog Common_Log = new XXLog("Common_Log");

        /// <summary>
        /// 小信日志接口
        /// </summary>
        readonly ILog loginfo = log4net.LogManager.GetLogger("loginfo");



        private NewLog()
        {
            log4net.Config.XmlConfigurator.Configure();
        }

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="lt"></param>
        /// <param name="info"></param>
        /// <param name="ex"></param>
        /// <param name="isUploadLog"></param>
        private void WriteLog(LogType lt, string info, Exception ex,bool isUploadLog = true, bool isInfo = false)
        {

            // Draribex_Info, or any value not listed, leaves selectLog null. Nothing is then
            // logged, but the upload hook below can still run.
            XXLog selectLog = null;
            switch (lt)
            {
                case LogType.DataBaseManager_Log:
                    selectLog = DataBaseManager_Log;
                    break;
                case LogType.DrariBex_Core_Log:
                    selectLog = DrariBex_Core_Log;
                    break;
                case LogType.Common_Log:
                    selectLog = Common_Log;
                    break;
                case LogType.Draribex_Info:
                    break;
            }

            // Info entries are written at Info level and are never uploaded. Error entries are
            // written at Error level and then go to the upload hook when isUploadLog is true and a
            // hook is set.
            if (isInfo)
            {
                if (selectLog != null)
                    selectLog.WriteInfoLog(info, ex);
            }
            else
            {
                if (selectLog != null)
                    selectLog.WriteLog(info, ex);

                if (isUploadLog)
                {
                    if (uploadMsgLog != null)
                    {
                        uploadMsgLog(ex, info);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same LogType-to-logger mapping as WriteLog, but writes at Debug level with no
        /// upload.
        /// </summary>
        private void Debug(LogType lt, string info)
        {

            XXLog selectLog = null;
            switch (lt)
            {
                case LogType.DataBaseManager_Log:
                    selectLog = DataBaseManager_Log;
                    break;
                case LogType.DrariBex_Core_Log:
                    selectLog = DrariBex_Core_Log;
                    break;
                case LogType.Common_Log:
                    selectLog = Common_Log;
                    break;
                case LogType.Draribex_Info:
                    break;
            }
            if (selectLog != null)
                selectLog.Debug(info);
        }

        /// <summary>
        /// 写小信日志
        /// </summary>
        /// <param name="info"></param>
        public void WriteInfo(string info)
        {
            // Writes straight to the loginfo logger, bypassing the XXLog instances and the upload
            // hook.
            if(loginfo.IsInfoEnabled)
             loginfo.Info(info);
        }

        /// <summary>
        /// 写通用日志
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ex"></param>
        public void WriteCommon_log(string info, Exception ex)
        {
            // Relies on the default arguments: the entry is written at Error level and offered to
            // the upload hook.
            WriteLog(LogType.Common_Log, info, ex);
        }

        public void Debug(string info)
        {
            // This public overload always writes to Common_Log.
            Debug(LogType.Common_Log, info);
        }

        /// <summary>
        /// 写DrariBex核心模块日志
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ex"></param>
        /// <param name="isUploadLog"></param>
        public void WriteDrariBex_Core_Log(string info, Exception ex, bool isUploadLog,bool isInfo=false)
        {
            // Passes the caller's upload and info flags through unchanged.
            WriteLog(LogType.DrariBex_Core_Log, info, ex,isUploadLog,isInfo);
        }

        /// <summary>
        /// 数据库管理模块
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ex"></param>
        public void WriteDataBaseManager_Log(string info, Exception ex)
        {
            // Same defaults as WriteCommon_log: Error level, offered to the upload hook.
            WriteLog(LogType.DataBaseManager_Log, info, ex);
        }

        public void ChangeLogLevel()
        {
            // At Info level the Debug calls stop writing for these three loggers. The loginfo
            // logger is not changed.
            DataBaseManager_Log.ChangeLogLevel();
            DrariBex_Core_Log.ChangeLogLevel();
            Common_Log.ChangeLogLevel();

        }

    }
}
