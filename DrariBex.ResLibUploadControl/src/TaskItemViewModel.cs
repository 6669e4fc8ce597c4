/*
 * Models one upload task: a set of local paths sent to a resource library server, with the state
 * and progress that a list view binds to. The constructor starts a background thread that builds
 * UploadFileModel items, flattens folders into one ordered list, drops empty and forbidden files,
 * totals the size and asks the server proxy to validate. If validation passes, or the user accepts
 * an overwrite prompt, another thread uploads each item in list order over its own TCP connection.
 * A folder goes first and hands the id the server returns to its children. StopUpload and the
 * upload threads share UploadState, which the send loop polls to stop early, while prompts run on
 * the WPF dispatcher and CancelUpload tells listeners to drop the task.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using GalaSoft.MvvmLight;
using DrariBex.Common;
using DrariBex.Common.TipWindow;
using DrariBex.Core.Data;
using static DrariBex.Core.GardaVia.GardaViaUserManager;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.CustomizationReourses;

namespace DrariBex.ResLibUploadControl.ResLib
{
    /// <summary>
    /// Property setters raise change notifications from worker threads as well as the UI thread, so
    /// bound views see progress as chunks are sent.
    /// </summary>
    public class TaskItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Flattened, ordered upload list: each folder comes before its contents, and this order is
        /// what lets folder ids reach children before they upload. InitData replaces it once
        /// filtering is done.
        /// </summary>
        ObservableCollection<UploadFileModel> uploadfiles = new ObservableCollection<UploadFileModel>();
        ///<summary>任务文件/文件夹集合</summary>
        public ObservableCollection<UploadFileModel> UploadFiles
        {
            get
            {
                return uploadfiles;
            }

            set
            {
                uploadfiles = value;
                RaisePropertyChanged("UploadFiles");
            }
        }

        private string strName;
        ///<summary>名称</summary>
        public string Name
        {
            get
            {
                return strName;
            }

            set
            {
                strName = value;
                RaisePropertyChanged("Name");
            }
        }

        private string strTaskName;
        ///<summary>任务名称</summary>
        public string TaskName
        {
            get
            {
                return strTaskName;
            }

            set
            {
                strTaskName = value;
                RaisePropertyChanged("TaskName");
            }
        }

        /// <summary>
        /// Default icon, kept when several paths are given or no extension matches.
        /// </summary>
        private String uri = "/DrariBex.Common;component/CustomResources/FileType/其他.png";
        ///<summary>图片资源</summary>
        public String URI
        {
            get
            {
                return uri;
            }

            set
            {
                uri = value;
                RaisePropertyChanged("URI");
            }
        }

        /// <summary>
        /// Sum of the Size of every item left after filtering; InitData sends it to the server for
        /// validation, and StartUpload refuses to run when it is zero or less.
        /// </summary>
        private double iSize;
        ///<summary>整体大小</summary>
        public double Size
        {
            get
            {
                return iSize;
            }

            set
            {
                iSize = value;
                RaisePropertyChanged("Size");
            }
        }

        /// <summary>
        /// Grows by each chunk sent by UploadFile and by 1 for each folder created, and shrinks
        /// back when a file is stopped or fails.
        /// </summary>
        private double iCurrentSize;
        ///<summary>当前大小</summary>
        public double CurrentSize
        {
            get
            {
                return iCurrentSize;
            }

            set
            {
                iCurrentSize = value;
                RaisePropertyChanged("CurrentSize");
            }
        }

        private String strUploadPath;
        ///<summary>上传路径</summary>
        public String UploadPath
        {
            get
            {
                return strUploadPath;
            }

            set
            {
                strUploadPath = value;
                RaisePropertyChanged("UploadPath");
            }
        }

        /// <summary>
        /// Set once in the constructor and sent with every file and folder request as the top-level
        /// folder id.
        /// </summary>
        private String strTopFolderId;
        ///<summary>最外层文件夹的Id</summary>
        public String TopFolderId
        {
            get
            {
                return strTopFolderId;
            }
        }

        private String strParentFolderId;
        ///<summary>所在文件夹的Id</summary>
        public String ParentFolderId
        {
            get
            {
                return strParentFolderId;
            }
        }

        /// <summary>
        /// Starts as Uploading; the send loop in UploadFile keeps going only while this stays
        /// Uploading, so setting Stop from another thread ends a file after its current chunk.
        /// </summary>
        private UploadState uploadstate = UploadState.Uploading;
        ///<summary>任务状态</summary>
        public UploadState UploadState
        {
            get
            {
                return uploadstate;
            }

            set
            {
                uploadstate = value;
                RaisePropertyChanged("UploadState");
            }
        }

        /// <summary>
        /// True only when the first given path is an existing file. StartUpload uses it with a
        /// one-item list to copy that item's final state to the task.
        /// </summary>
        private bool isFile = false;
        public bool IsFile
        {
            get
            {
                return isFile;
            }

            set
            {
                isFile = value;
                RaisePropertyChanged("IsFile");
            }
        }

        /// <summary>
        /// 停止上传
        /// </summary>
        public void StopUpload()
        {
            // Only a running task becomes Stop, so a task already marked Complate or failed keeps
            // its state.
            if (UploadState == UploadState.Uploading)
            {
                UploadState = UploadState.Stop;
            }

            if (uploadfiles != null && uploadfiles.Count > 0)
            {
                // Items still Uploading are marked Stop too. Items already finished or failed are
                // left alone.
                foreach (UploadFileModel item in uploadfiles)
                {
                    if (item.UploadState == UploadState.Uploading)
                    {
                        item.UploadState = UploadState.Stop;
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once. Items, name, icon and sizes are filled in later by InitData on a
        /// background thread, so bound properties stay empty until that thread sets them.
        /// </summary>
        public TaskItemViewModel(string[] filePaths, String strTopFolderId, String strParentFolderName, String strParentFolderId)
        {
            if (filePaths != null && filePaths.Length > 0)
            {
                if (File.Exists(filePaths[0]))
                {
                    IsFile = true;
                }
            }

            this.strTopFolderId = strTopFolderId;
            this.strParentFolderId = strParentFolderId;
            UploadPath = strParentFolderName;

            // A background thread does not keep the process alive. The file checks and the server
            // calls in InitData stay off the UI thread.
            Thread thread = new Thread(() => InitData(filePaths));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Raised on the dispatcher thread whenever validation rejects the task or the user
        /// declines to overwrite, so listeners can remove the task.
        /// </summary>
        public event Action<TaskItemViewModel> CancelUpload;
        /// <summary>
        /// Runs on the constructor's thread. It builds items, filters them, picks a display name
        /// and icon, validates with the server and then starts the upload or cancels the task. Each
        /// early return ends the task without starting any upload thread.
        /// </summary>
        private void InitData(string[] filepaths)
        {
            if (filepaths != null && filepaths.Length > 0)
            {
                List<UploadFileModel> list = new List<UploadFileModel>();

                String nililist = null;
                foreach (string item in filepaths)
                {
                    UploadFileModel fileitem = new UploadFileModel(item, strParentFolderId, UploadPath);
                    // Zero-byte files are skipped here, and ExpandFolder drops them again inside
                    // folders. For example, paths a.txt (10 bytes), b.txt (0 bytes) and folder F
                    // give Name "a.txt;F".
                    if (fileitem.IsFile && fileitem.Size <= 0)
                    {
                        continue;
                    }

                    list.Add(fileitem);
                    nililist += fileitem.Name + ";";
                }

                // Every path was a zero-byte file, so nothing was added to the name string and it
                // is still null.
                if (string.IsNullOrWhiteSpace(nililist))
                {
                    UploadState = UploadState.FailedFor0KB;
                    return;
                }

                Name = nililist.TrimEnd(';');

                // Only a single kept path gets a specific icon. A folder gets the folder icon, and
                // a file gets one picked by its extension.
                if (list.Count == 1)
                {
                    if (list[0].IsFile)
                    {
                        // EndsWith here is case-sensitive, so "REPORT.PDF" falls through to the
                        // default icon.
                        if (list[0].Name.EndsWith(".xls") || list[0].Name.EndsWith(".xlsx"))
                        {
                            URI = "/DrariBex.Common;component/CustomResources/FileType/Excel.png";
                        }
                        else if (list[0].Name.EndsWith(".pdf"))
                        {
                            URI = "/DrariBex.Common;component/CustomResources/FileType/pdf.png";
                        }
                        else if (list[0].Name.EndsWith(".ppt") || list[0].Name.EndsWith(".pptx"))
                        {
                            URI = "/DrariBex.Common;component/CustomResources/FileType/ppt.png";
                        }
                        else if (list[0].Name.EndsWith(".txt") || list[0].Name.EndsWith(".ini"))
                        {
                            URI = "/DrariBex.Common;component/CustomResources/FileType/txt.png";
                        }
                        else if (list[0].Name.EndsWith(".doc") || list[0].Name.EndsWith(".docx"))
                        {
                            URI = "/DrariBex.Common;component/CustomResources/FileType/word.png";
                        }
                        else if (list[0].Name.EndsWith(".rm") || list[0].Name.EndsWith(".rmvb") || list[0].Name.EndsWith(".mpeg") || list[0].Name.EndsWith(".mov") || list[0].Name.EndsWith(".mtv") || list[0].Name.EndsWith(".dat") || list[0].Name.EndsWith(".wmv") || list[0].Name.EndsWith(".avi") || list[0].Name.EndsWith(".3gp") || list[0].Name.EndsWith(".amv") || list[0].Name.EndsWith(".flv") || list[0].Name.EndsWith(".mp4") || list[0].Name.EndsWith(".flash"))
                        {
                            URI = "/DrariBex.Common;component/CustomResources/FileType/视频.png";
                        }
                        else if (list[0].Name.EndsWith(".bmp") || list[0].Name.EndsWith(".jpg") || list[0].Name.EndsWith(".jpeg") || list[0].Name.EndsWith(".png") || list[0].Name.EndsWith(".ico") || list[0].Name.EndsWith(".gif"))
                        {
                            URI = "/DrariBex.Common;component/CustomResources/FileType/图片.png";
                        }
                        else if (list[0].Name.EndsWith(".zip") || list[0].Name.EndsWith(".rar"))
                        {
                            URI = "/DrariBex.Common;component/CustomResources/FileType/压缩.png";
                        }
                        else if (list[0].Name.EndsWith(".mp3") || list[0].Name.EndsWith(".wma") || list[0].Name.EndsWith(".wav"))
                        {
                            URI = "/DrariBex.Common;component/CustomResources/FileType/音频.png";
                        }
                        else
                        {
                            URI = "/DrariBex.Common;component/CustomResources/FileType/其他.png";
                        }
                    }
                    else
                    {
                        URI = "/DrariBex.Common;component/CustomResources/FileType/文件夹.png";
                    }
                }
                else
                {
                    URI = "/DrariBex.Common;component/CustomResources/FileType/其他.png";
                }

                List<UploadFileModel> resultlist = null;
                // Gives a non-null list here, since list has at least one item. Zero-size files
                // inside folders are dropped during expansion.
                ExpandFolder(list, out resultlist);
                // Pre-order expansion puts the first top-level item first, so the task is named
                // after it even when it is a folder.
                TaskName = resultlist[0].Name;

                var proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
                ResLibFilterType filterTypes = null;
                // The server supplies suffixes that may not be uploaded. If it returns nothing, no
                // file is filtered out.
                proxy.GetUploadFilterTypes(out filterTypes);
                if (filterTypes != null && filterTypes.forbiddenTypes != null)
                {
                    foreach (string item in filterTypes.forbiddenTypes)
                    {
                        // Matches only files, so a folder whose name ends with a forbidden suffix
                        // is kept and uploaded.
                        var temp = from fileitem
                                   in resultlist
                                   where fileitem.Name != null && fileitem.IsFile == true
                                  && fileitem.Name.EndsWith(item)
                                   select fileitem;
                        if (temp != null && temp.Count() > 0)
                        {
                            // The query is evaluated lazily over resultlist, so it is copied into
                            // a new list first. Removing items while enumerating the live query
                            // would throw.
                            foreach (var v in new List<UploadFileModel>(temp))
                            {
                                if (resultlist.Contains(v))
                                {
                                    resultlist.Remove(v);
                                }
                            }
                        }
                    }
                }

                UploadFiles = new ObservableCollection<UploadFileModel>(resultlist);

                // Reached when the filter removed every item. The alert and the cancel run
                // asynchronously on the UI thread, and this thread simply returns.
                if (UploadFiles == null || UploadFiles.Count == 0)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            var alert = new TipAlert(MessageBoxState.Cycle, "当前上传任务中没有符合上传要求的文件类型!", ResLibUploadMnger.Mnger.Window);
                            alert.ShowDialog();
                            if (this.CancelUpload != null)
                            {
                                CancelUpload(this);
                            }
                        }));
                    return;
                }

                // Files and folders both add their own Size, so the total includes whatever Size
                // each folder model reports.
                foreach (UploadFileModel item in UploadFiles)
                {
                    if (item.IsFile)
                    {
                        Size += item.Size;
                    }
                    else
                    {
                        Size += item.Size;
                    }
                }

                // Names are joined with '|' into separate file and folder lists, which stay null
                // when there are none. For example, files a.txt and b.txt plus folder F give
                // "a.txt|b.txt" and "F".
                string namelist = null;
                string foldernamelist = null;
                foreach (UploadFileModel item in UploadFiles)
                {
                    if (item.IsFile)
                    {
                        namelist += item.Name + "|";
                    }
                    else
                    {
                        foldernamelist += item.Name + "|";
                    }
                }

                if (namelist != null)
                {
                    namelist = namelist.TrimEnd('|');
                }

                if (foldernamelist != null)
                {
                    foldernamelist = foldernamelist.TrimEnd('|');
                }

                ResLibValidateResult valresult = null;
                // The server checks the names and total size against the target folders. A failed
                // result is read below as a space shortage or as a name clash.
                proxy.UploadValidate(strParentFolderId, strTopFolderId, namelist, foldernamelist, Size, out valresult);

                if (valresult == null)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var alert = new TipAlert(MessageBoxState.Cycle, "上传验证失败!", ResLibUploadMnger.Mnger.Window);
                        alert.ShowDialog();

                        if (this.CancelUpload != null)
                        {
                            CancelUpload(this);
                        }
                    }));
                    return;

                }
                else if (!valresult.success && valresult.message.Contains("空间不足"))
                {
                    // The space-shortage case is detected only by that text appearing in the
                    // server's message.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var alert = new TipAlert(MessageBoxState.Cycle, "上传失败, 空间不足!", ResLibUploadMnger.Mnger.Window);
                        alert.ShowDialog();

                        if (this.CancelUpload != null)
                        {
                            CancelUpload(this);
                        }
                    }));
                    return;
                }
                else if (uploadfiles == null || uploadfiles.Count <= 0)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var alert = new TipAlert(MessageBoxState.Cycle, "没有文件符合上传要求!", ResLibUploadMnger.Mnger.Window);
                        alert.ShowDialog();

                        if (this.CancelUpload != null)
                        {
                            CancelUpload(this);
                        }
                    }));
                    return;
                }
                else if (valresult.success)
                {
                    // Upload runs on another thread, so this background thread ends here.
                    AsyncStartUpload();
                }
                else
                {
                    // Any other failed validation is treated as a duplicate-name clash. The modal
                    // prompt blocks only the dispatcher callback, not this thread, which has
                    // already returned.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var alert = new TipAlert(MessageBoxState.YesNo, "当前上传任务中存在与服务器重复的文件(夹), 是否覆盖?\r\n  确定(覆盖)/取消(取消本次上传任务)。", ResLibUploadMnger.Mnger.Window);
                        alert.ShowDialog();

                        // Closing the dialog without confirming gives false or null, and both
                        // count as declining.
                        bool? isSelect = alert.DialogResult;

                        if (isSelect == true)
                        {
                            AsyncStartUpload();
                        }
                        else
                        {
                            // Marks the task stopped before it is removed, so any binding still
                            // shows a stopped task.
                            UploadState = UploadState.Stop;
                            if (this.CancelUpload != null)
                            {
                                CancelUpload(this);
                            }
                            return;
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Depth-first, pre-order flattening. Each folder is added before its contents, folders are
        /// kept even when empty, and zero-size files are dropped. For example, F{a(10), b(0),
        /// G{c(5)}} becomes [F, a, G, c]. The output stays null for a null or empty input.
        /// </summary>
        private void ExpandFolder(List<UploadFileModel> tree, out List<UploadFileModel> list)
        {
            list = null;
            if (tree != null && tree.Count > 0)
            {
                list = new List<UploadFileModel>();
                foreach (UploadFileModel item in tree)
                {
                    if (item.IsFile)
                    {
                        if (item.Size > 0)
                        {
                            list.Add(item);
                        }
                    }
                    else
                    {
                        list.Add(item);
                        List<UploadFileModel> resultList = null;
                        // A null result from an empty child list just adds nothing.
                        ExpandFolder(item.Children, out resultList);
                        if (resultList != null)
                        {
                            list.AddRange(resultList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the init thread, this thread is a foreground thread, so the process stays alive
        /// until the upload loop finishes.
        /// </summary>
        public void AsyncStartUpload()
        {
            Thread thread = new Thread(() => StartUpload());
            thread.Start();
        }

        /// <summary>
        /// 开始上传
        /// </summary>
        public void StartUpload()
        {
            // Guards against a task whose total came to zero, for example when only empty folders
            // report no size.
            if (Size <= 0)
            {
                UploadState = UploadState.FailedFor0KB;
                return;
            }

            // Resets the state so a task that was stopped earlier can be started again.
            UploadState = UploadState.Uploading;
            if (uploadfiles != null && uploadfiles.Count > 0)
            {
                foreach (UploadFileModel item in uploadfiles)
                {
                    // The task state is checked before every item. Once StopUpload sets Stop, or
                    // an item reports no space, each remaining item takes that state without being
                    // sent.
                    if (UploadState == UploadState.Stop)
                    {
                        item.UploadState = UploadState.Stop;
                    }
                    else if (UploadState == UploadState.FailedForNoSpace)
                    {
                        item.UploadState = UploadState.FailedForNoSpace;
                    }
                    else if (UploadState == UploadState.UploadFailed)
                    {
                        item.UploadState = UploadState.Stop;
                    }
                    else if (item.Size == item.CurrentSize)
                    {
                        // Items that are already fully sent are marked done and skipped, which
                        // lets a restarted task resume after the items it had finished.
                        item.UploadState = UploadState.Complate;
                    }
                    else
                    {
                        try
                        {
                            if (item.IsFile)
                            {
                                UploadFile(item);
                            }
                            else
                            {
                                UploadFolder(item);
                            }

                            // A no-space reply from the server for one file turns the whole task
                            // to FailedForNoSpace, so the rest of the list is not sent.
                            if (item.UploadState == UploadState.FailedForNoSpace)
                            {
                                UploadState = UploadState.FailedForNoSpace;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors are only logged, and the loop moves on to the next item.
                            NewLog.Instance.WriteCommon_log("StartUpload", ex);
                        }
                    }
                }

               
                // A single-file task copies its one item's state directly.
                if (IsFile && uploadfiles.Count == 1)
                {
                    UploadState = uploadfiles[0].UploadState;
                }
                else
                {
                    // For several items, any stopped item makes the whole task stopped.
                    var temp = from item
                               in uploadfiles
                               where item.UploadState == UploadState.Stop
                               select item;

                    if (temp != null && temp.Count() > 0)
                    {
                        UploadState = UploadState.Stop;
                    }

                    if (UploadState != UploadState.Stop)
                    {
                        // Any item neither done nor stopped marks the task UploadFailed. This also
                        // catches no-space items, so a multi-item task that ran out of space ends
                        // as UploadFailed.
                        temp = from item
                               in uploadfiles
                               where item.UploadState != UploadState.Complate && item.UploadState != UploadState.Stop
                               select item;

                        if (temp != null && temp.Count() > 0)
                        {
                            UploadState = UploadState.UploadFailed;
                            return;
                        }

                        // Reached only when every item is Complate, and a non-empty list then
                        // marks the task Complate.
                        temp = from item
                               in uploadfiles
                               where item.UploadState != UploadState.UploadFailed && item.UploadState != UploadState.Stop && item.UploadState != UploadState.FailedForNoSpace
                               select item;
                        if (temp != null && temp.Count() > 0)
                        {
                            UploadState = UploadState.Complate;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends one file on its own connection. Six length-prefixed strings ("false" for a file,
        /// name, parent id, top id, user id, byte length) go first, then the raw bytes in chunks,
        /// then one reply string decides the item's state.
        /// </summary>
        public void UploadFile(UploadFileModel uploadfile)
        {
            // A file whose progress already equals its size counts as sent and is not sent again.
            if (uploadfile.Size == uploadfile.CurrentSize)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(uploadfile.ParentFolderId))
            {
                uploadfile.UploadState = UploadState.UploadFailed;
            }

            UploadState = UploadState.Uploading;
            uploadfile.UploadState = UploadState.Uploading;

            // The chunk size is 1 * 500 * 1024 = 512000 bytes. A 1,200,000-byte file goes as
            // 512000, 512000 and 176000 bytes, and the fourth read returns 0 and ends the loop.
            int offset = 1 * 500 * 1024;
            byte[] fileContent = new byte[offset];
            int readCount = 0;

            NetworkStream stream = null;
            NetworkStream recvstream = null;
            FileStream reader = null;
            BinaryWriter fileWriter = null;
            TcpClient client = null;
            long currentpos = 0;
            String recvstr = null;
            String topfolderid = strTopFolderId;
            String parentfolderId = uploadfile.ParentFolderId;
            FileInfo file = new FileInfo(uploadfile.FileOrFolderPath);
            String userId = GardaViaMnger.NorrolixLoginInfo.userId;
            try
            {
                String serverIpAddress = SettingsFactory.CurrentSettings.ResServerContextPath;
                int schemeIndex = serverIpAddress.IndexOf("://");
                if (schemeIndex >= 0)
                {
                    serverIpAddress = serverIpAddress.Substring(schemeIndex + 3);
                }
                if (serverIpAddress.Contains("/"))
                {
                    serverIpAddress = serverIpAddress.Remove(serverIpAddress.IndexOf("/"));
                }

                // Uses the first address DNS returns for that host, on fixed port 2524.
                client = new TcpClient(Dns.GetHostAddresses(serverIpAddress)[0].ToString(), 2524);

                stream = client.GetStream();
                recvstream = client.GetStream();

                fileWriter = new BinaryWriter(stream);

                // The field order and the first flag are what the server reads to tell a file from
                // a folder request. UploadFolder sends the same fields without the length.
                WriteUTF(fileWriter, "false");
                WriteUTF(fileWriter, uploadfile.Name);
                WriteUTF(fileWriter, parentfolderId);
                WriteUTF(fileWriter, topfolderid);
                WriteUTF(fileWriter, userId);
                WriteUTF(fileWriter, file.Length.ToString());

                // Polls the task's shared state, so StopUpload on another thread ends the send
                // after the current chunk.
                while (UploadState == UploadState.Uploading)
                {
                    // The file is reopened for each chunk and closed before sending, so it is held
                    // open only while one chunk is read at the saved position.
                    reader = file.OpenRead();
                    reader.Lock(0, reader.Length);
                    reader.Seek(currentpos, SeekOrigin.Begin);
                    readCount = reader.Read(fileContent, 0, offset);
                    if (reader != null)
                    {
                        reader.Close();
                    }
                    if (readCount == -1 || readCount == 0)
                    {
                        break;
                    }

                    stream.Write(fileContent, 0, readCount);
                    stream.Flush();

                    // Pauses 200 ms between chunks, which caps throughput at about 2.5 MB per
                    // second. Progress counters move only after the write succeeds.
                    Thread.Sleep(200);
                    currentpos += readCount;
                    uploadfile.CurrentSize += readCount;
                    CurrentSize += readCount;
                }

                // A stopped file rolls its progress back by the bytes sent, so a later restart
                // sends it again from the start.
                if (UploadState == UploadState.Stop)
                {
                    CurrentSize -= currentpos;
                    uploadfile.CurrentSize -= currentpos;
                    uploadfile.UploadState = UploadState.Stop;
                    if (client.Connected)
                    {
                        client.Close();
                    }
                    return;
                }

                // The reply is only read after the whole file was sent. An empty reply, or one
                // containing "0\", means failure.
                recvstr = ReadUTF(recvstream);

                if (string.IsNullOrWhiteSpace(recvstr) || recvstr.Contains("0\\"))
                {
                    CurrentSize -= currentpos;
                    // Only replies naming a space shortage become FailedForNoSpace, which
                    // StartUpload then spreads to the whole task.
                    if (recvstr != null && recvstr.Contains("空间不足"))
                    {
                        uploadfile.UploadState = UploadState.FailedForNoSpace;
                    }
                    else
                    {
                        uploadfile.UploadState = UploadState.UploadFailed;
                    }
                }
                else
                {
                    uploadfile.UploadState = UploadState.Complate;
                }

                if (client.Connected)
                {
                    client.Close();
                }

                return;
            }
            catch (Exception ex)
            {
                ex.ToString();
                // Any network or file error rolls back this file's share of the task progress and
                // resets the file's own progress to zero.
                CurrentSize -= currentpos;
                uploadfile.CurrentSize = 0;
                uploadfile.UploadState = UploadState.UploadFailed;
                return;
            }
            finally
            {
                // Cleanup errors are swallowed so they cannot replace the state already set above.
                try
                {
                    if (client != null)
                    {
                        if (client.Connected)
                        {
                            client.Close();
                        }
                    }
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Creates one folder on the server and passes the reply, read as the new folder's id, to
        /// the direct children. Deeper levels get their ids when their own folder is uploaded,
        /// which depends on the pre-order list.
        /// </summary>
        public void UploadFolder(UploadFileModel uploadfile)
        {
            // Stop is checked before any connection is opened, so a stopped task creates no
            // further folders.
            if (UploadState == UploadState.Stop)
            {
                return;
            }
            if (uploadfile.Size == uploadfile.CurrentSize)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(uploadfile.ParentFolderId))
            {
                uploadfile.UploadState = UploadState.UploadFailed;
            }

            uploadfile.UploadState = UploadState.Uploading;

            NetworkStream stream = null;
            BinaryWriter fileWriter = null;
            TcpClient client = null;
            String topfolderid = strTopFolderId;
            String parentfolderId = uploadfile.ParentFolderId;
            String userId = GardaViaMnger.NorrolixLoginInfo.userId;
            int downsize = 0;
            try
            {
                String serverIpAddress = SettingsFactory.CurrentSettings.ResServerContextPath;
                int schemeIndex = serverIpAddress.IndexOf("://");
                if (schemeIndex >= 0)
                {
                    serverIpAddress = serverIpAddress.Substring(schemeIndex + 3);
                }
                if (serverIpAddress.Contains("/"))
                {
                    serverIpAddress = serverIpAddress.Remove(serverIpAddress.IndexOf("/"));
                }

                client = new TcpClient(Dns.GetHostAddresses(serverIpAddress)[0].ToString(), 2524);

                stream = client.GetStream();
                fileWriter = new BinaryWriter(stream);

                // "true" marks a folder request, and no length or content follows.
                WriteUTF(fileWriter, "true");
                WriteUTF(fileWriter, uploadfile.Name);
                WriteUTF(fileWriter, parentfolderId);
                WriteUTF(fileWriter, topfolderid);
                WriteUTF(fileWriter, userId);

                // The reply must arrive before the children can be uploaded, since it supplies
                // their parent id.
                string folderrecvstr = ReadUTF(stream);

                if (string.IsNullOrWhiteSpace(folderrecvstr) || folderrecvstr.Contains("0\\"))
                {
                    uploadfile.UploadState = UploadState.UploadFailed;
                    return;
                }

                // A folder counts as one unit of progress, and downsize records it so the catch
                // block can undo it.
                CurrentSize += 1;
                uploadfile.CurrentSize += 1;
                downsize = 1;
                uploadfile.UploadState = UploadState.Complate;

                if (uploadfile.Children != null)
                {
                    foreach (UploadFileModel item in uploadfile.Children)
                    {
                        // Overwrites the parent id of each direct child. Their ExpandFolder order
                        // puts their uploads after this call.
                        item.ParentFolderId = folderrecvstr;
                    }
                }

                if (client.Connected)
                {
                    client.Close();
                }

                return;
            }
            catch (Exception)
            {
                // Undoes the single progress unit only when the failure came after it was added.
                CurrentSize -= downsize;
                uploadfile.CurrentSize -= downsize;
                uploadfile.UploadState = UploadState.UploadFailed;
                return;
            }
            finally
            {
                try
                {
                    if (client != null)
                    {
                        if (client.Connected)
                        {
                            client.Close();
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Writes a string as a two-byte big-endian byte count followed by its UTF-8 bytes. For
        /// example, "abc" goes out as 00 03 61 62 63, and ReadUTF reads the same layout.
        /// </summary>
        private void WriteUTF(BinaryWriter writer, string s)
        {
            // BitConverter gives the machine's byte order, little-endian on x86, so reversing
            // yields the high byte first. The count must fit in a short.
            byte[] bytes = BitConverter.GetBytes((short)Encoding.UTF8.GetByteCount(s)).Reverse().ToArray();
            writer.Write(bytes);
            // A BinaryWriter built on a stream alone encodes chars as UTF-8, so the bytes written
            // match the count sent before them.
            writer.Write(s.ToCharArray());
            writer.Flush();
            // Each field is flushed and followed by a 20 ms pause before the next field is
            // written.
            Thread.Sleep(20);
        }

        /// <summary>
        /// Reads one string in WriteUTF's layout: two header bytes, high byte first, then that many
        /// UTF-8 bytes.
        /// </summary>
        private String ReadUTF(NetworkStream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            byte[] head = reader.ReadBytes(2);
            // Swaps the header into little-endian order for BitConverter. For example, header 00
            // 05 becomes {05, 00}, which reads as 5.
            byte[] len = new byte[] { head[1], head[0] };
            ushort length = BitConverter.ToUInt16(new List<byte>(len).ToArray(), 0);
            byte[] buffer = reader.ReadBytes(length);
            return Encoding.UTF8.GetString(buffer, 0, length);
        }
    }
}
