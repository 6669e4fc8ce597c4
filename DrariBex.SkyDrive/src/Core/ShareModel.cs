/*
 * An entry received through sharing, built on ItemModel as either a file or a folder, adding the
 * sharer's name, a read flag and a receiver list, each raising PropertyChanged.
 */
using DrariBex.Core.Data;

namespace DrariBex.SkyDrive.Core
{
    public class ShareModel : ItemModel
    {
        private string shareUserName;

        /// <summary>
        /// Defaults to true, but the constructor always assigns it.
        /// </summary>
        private bool isHaveReaded = true;
        public bool IsHaveReaded {
            get { return isHaveReaded; }
            set {
                isHaveReaded = value;
                this.RaisePropertyChanged("IsHaveReaded");
            }
        }

        public string ShareUserName
        {
            get { return shareUserName; }
            set {
                shareUserName = value;
                this.RaisePropertyChanged("ShareUserName");
            }
        }

        private ReceivePersion recvPersonlst;
        public ReceivePersion RecvPersonlst
        {
            get {
                return recvPersonlst ;
            }
            set { 
                recvPersonlst = value;
                this.RaisePropertyChanged("RecvPersonlst");
            }
        }
        public ShareModel(string id, string name, double size, string filetype, string scrq, bool isFile,string shareusername,string downloadstate)
            : base(id, name, size, filetype, scrq, isFile)
        {
            // The read flag is true only for the exact string 1; null, blank or any other value
            // gives false.
            ShareUserName = shareusername;
            ///1:代表已下载，0代表未下载
            if (!string.IsNullOrWhiteSpace(downloadstate) && downloadstate == "1")
            {
                IsHaveReaded = true;
            }else
            {
                IsHaveReaded = false;
            }
        }
    }
}
