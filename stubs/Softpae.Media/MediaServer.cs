// Stands in for the Softpae.Media audio converter. Plain stand-in: no transcoding; ConvertFile copies the
// source file to the destination unchanged so the caller finds a file where it expects one.
using System.IO;

namespace Softpae.Media
{
    /// <summary>
    /// 转换任务
    /// </summary>
    public class Job2Convert
    {
        public string pszSrcFile;
        public string pszDstFile;
        public string pszDstFormat;
        public string pszAudioCodec;
    }

    /// <summary>
    /// 媒体转换
    /// </summary>
    public class MediaServer
    {
        public bool ConvertFile(Job2Convert job)
        {
            if (job == null || !File.Exists(job.pszSrcFile))
            {
                return false;
            }
            File.Copy(job.pszSrcFile, job.pszDstFile, true);
            return true;
        }
    }
}
