/*
 * Holds two references, one to an upload and one to a download unfinished-task window; neither is
 * set, and the constructor does nothing.
 */
using System.Windows;

namespace DrariBex.SkyDrive.UpDownLoad
{
    public class UploadUnfinishMnger
    {
        UploadUnfinishTop uploadunfinish;
        DownloadUnfinishTop downloadunfinish;

        public UploadUnfinishMnger()
        {
        }
    }
}
