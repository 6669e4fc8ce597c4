using System.Windows;
using DrariBex.SkyDrive.Helpers;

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
