/*
 * A single process-wide instance owns one NewUpLoadView, parented to the application's main
 * window, and forwards upload and download requests to it. Closing the view only hides it, so the
 * same window and its task lists are reused by later requests. InitData asks the proxy for the
 * unfinished files.
 */
using System.Collections.Generic;
using System.Windows;
using DrariBex.SkyDrive.View;
using DrariBex.Core.Proxy;
using DrariBex.Core.Data;
using DrariBex.Core.Helpers;

namespace DrariBex.SkyDrive.ViewModel
{
    public class NewUploadViewMnger
    {
        public static readonly NewUploadViewMnger Mnger = new NewUploadViewMnger();

        /// <summary>
        /// The private constructor means the only instance is Mnger. It is created no later than
        /// its first use, so Application.Current.MainWindow should already exist by then.
        /// </summary>
        private NewUploadViewMnger()
        {
            View = new NewUpLoadView();
            View.Owner = Application.Current.MainWindow;

            View.Closing += View_Closing;
        }

        void View_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            View.Hide();
            // Cancelling the close keeps the window object alive, and the Hide call above makes it
            // look closed.
            e.Cancel = true;
        }

        public NewUpLoadView View
        {
            get; private set;
        }

        public void AddUploadLoadTask(string strFolderId, string strFolderName, string strRemark, List<string> filelst, List<string> userids)
        {
            View.AddUploadLoadTask(strFolderId, strFolderName, strRemark, filelst, userids);

            View.Show();
        }
        public void AddDownLoadTask(string strSaveFilePath, string strFileName, string strFileId, double fileSize, bool isFile)
        {
            // Arguments are reordered to fit the view's signature: isFile moves to second place,
            // and the id comes before the name.
            View.AddDownLoadTask(strSaveFilePath, isFile, strFileId, strFileName, fileSize);
            View.Show();
        }

        public void InitData()
        {
            RecvFileListInfo recvfilelist = null;
            HttpResult result = null;
            // The results come back only through the out parameters, so the check below guards
            // against the proxy returning a null list or a null files array.
            HttpSkyDriveProxy.Proxy.GetUnfinishedFiles(0, 100, "scrq", "desc", out recvfilelist,out result);

            if (recvfilelist != null && recvfilelist.files != null)
            {
                var count = recvfilelist.files.Length;
            }

            
        }


    }
}
