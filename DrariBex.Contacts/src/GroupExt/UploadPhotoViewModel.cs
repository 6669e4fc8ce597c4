/*
 * Drives the group photo upload screen. InitData fills the album choices and ends ImgList with an
 * add-button placeholder, and AddImgs and ClearAllImgs keep that placeholder last. StartUpload
 * then posts each real image on a worker thread. Each UploadImgModel posts its own file through
 * OssServiceUtil and reports progress in Percent, and the JSON from successful posts is registered
 * with the server in one call. On success a group notice is sent, and the album refresh and
 * IsUploadComplate then run on the UI thread. CreateAblum opens a popup whose completion adds the
 * new album and asks the view to select it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using DrariBex.Core;
using DrariBex.Common;
using System.Net;
using DrariBex.Common.TipWindow;
using System.Windows.Controls;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.FensaVio.Proxy;
using System.Web;
using Aliyun.OSS;
using System.Diagnostics;
using DrariBex.Core.GardaVia;
using DrariBex.Core.Node;
using static DrariBex.Core.XMessage.XMessageManager;

namespace DrariBex.Contacts.GroupExt
{
    /// <summary>
    /// groupId and ifieldId are set by InitData and reused by CreateAblum and StartUpload, so
    /// InitData must run before either of them.
    /// </summary>
    public class UploadPhotoViewModel : ViewModelBase
    {
        /// <summary>
        /// Callback type the view supplies so the model can select a combo box entry by its index.
        /// </summary>
        public delegate void SetComboxSelectIndext(int index);
        private string groupId;
        private int ifieldId;
        /// <summary>
        /// 当前页的宿主
        /// </summary>
        public Window Owner;
        /// <summary>
        /// 创建相册成功后选中新相册
        /// </summary>
        public SetComboxSelectIndext setComboxSelectIndex;
        private ObservableCollection<UploadAblumModel> selAblums = new ObservableCollection<UploadAblumModel>();
        /// <summary>
        /// 目标相册
        /// </summary>
        public ObservableCollection<UploadAblumModel> SelAblums
        {
            get { return selAblums; }
            set
            {
                selAblums = value;
                RaisePropertyChanged("SelAblums");
            }
        }
        /// <summary>
        /// After InitData with at least one album, the last entry is the IsAdd placeholder, and
        /// real images are kept before it.
        /// </summary>
        private ObservableCollection<UploadImgModel> imgList = new ObservableCollection<UploadImgModel>();
        /// <summary>
        /// 待上传的图片列表
        /// </summary>
        public ObservableCollection<UploadImgModel> ImgList
        {
            get { return imgList; }
            set
            {
                imgList = value;
                RaisePropertyChanged("ImgList");
            }
        }

        /// <summary>
        /// StartUpload sets this to true on the calling thread, and its worker thread sets it back
        /// to false after success and after a logged exception.
        /// </summary>
        private bool isBusy;
        /// <summary>
        /// 是否正在上传
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// 是否上传完成
        /// </summary>
        public bool IsUploadComplate { get; set; }
        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="fieldId"></param>
        /// <param name="ablums"></param>
        /// <param name="current"></param>
        public void InitData(string groupId, int fieldId, List<GroupPicItemModel> ablums, GroupPicItemModel current)
        {
            this.groupId = groupId;
            this.ifieldId = fieldId;

            // With a null or empty album list, neither the album choices nor the placeholder are
            // created, and ImgList stays empty; AddImgs then indexes Count - 1, which throws on an
            // empty list.
            if (ablums != null && ablums.Count != 0)
            {
                List<UploadAblumModel> temp = new List<UploadAblumModel>();
                foreach (GroupPicItemModel item in ablums)
                {
                    // Each album becomes an entry that pairs its display name with its record id,
                    // used as AblumId.
                    temp.Add(new UploadAblumModel(item.PicName, item.Record.id));
                }
                SelAblums = new ObservableCollection<UploadAblumModel>(temp);

                // The placeholder has no file, so its constructor leaves the name, path and length
                // at their defaults.
                ImgList.Add(new UploadImgModel(null) { IsAdd = true });
            }
            
        }

        /// <summary>
        /// 创建新相册
        /// </summary>
        public void CreateAblum(string realUserId)
        {
            // Shows the create-album control in a popup; the result arrives later through
            // ctrl_CreateComplate.
            HostPopup pop = new HostPopup();
            CreateAblumCtrl page = new CreateAblumCtrl(realUserId);
            page.CreateComplate += new Action<CreateAblumCtrl, bool, string>(ctrl_CreateComplate);
            page.InitData(groupId, ifieldId);
            pop.InitChild(page);
            pop.ShowHost();
            
        }

        void ctrl_CreateComplate(CreateAblumCtrl sender, bool obj, string albumId)
        {
            // Unsubscribing first means one control reaches this handler at most once; removing a
            // fresh delegate instance works because delegates compare by target and method.
            sender.CreateComplate -= new Action<CreateAblumCtrl, bool, string>(ctrl_CreateComplate);
            if (obj)
            {
                // On success, the name typed into the control and the id from the event make up
                // the added album.
                string ablumName = (sender.txtAblumName as TextBox).Text;
                UploadAblumModel user = new UploadAblumModel(ablumName, albumId);
                SelAblums.Add(user);


                if (setComboxSelectIndex != null)
                {
                    // The new album is last in the list, so with three albums the index passed is
                    // 2.
                    setComboxSelectIndex(SelAblums.Count - 1);
                }
                
            }
        }

        /// <summary>
        /// 添加图片列表
        /// </summary>
        public void AddImgs(string[] imgPaths)
        {
            if (imgPaths != null && imgPaths.Length != 0)
            {
                UploadImgModel addItem = this.ImgList[ImgList.Count - 1];
                foreach (string item in imgPaths)
                {
                    // Inserting at Count - 1 keeps the placeholder last: with [A, +] and the paths
                    // X and Y, the list becomes [A, X, +] and then [A, X, Y, +].
                    this.ImgList.Insert(ImgList.Count - 1, new UploadImgModel(item));

                }
            }
        }


        /// <summary>
        /// 移除某项图片
        /// </summary>
        /// <param name="model"></param>
        public void RemoveImg(UploadImgModel model)
        {
            if (this.ImgList != null && this.ImgList.Contains(model))
            {
                this.ImgList.Remove(model);
            }
        }

        /// <summary>
        /// 清空图片队列
        /// </summary>
        public void ClearAllImgs()
        {
            if (this.ImgList != null && this.ImgList.Count > 0)
            {
                // The last item is taken as the placeholder and put back after Clear, so clearing
                // leaves only the add button.
                var addItem = ImgList[ImgList.Count - 1];
                this.ImgList.Clear();
                this.ImgList.Add(addItem);
            }
        }

        /// <summary>
        /// 上传所选照片到目标相册
        /// </summary>
        /// <param name="selAblum"></param>
        /// <param name="realUserId"></param>
        public void StartUpload(UploadAblumModel selAblum, string realUserId)
        {
            // A count of 1 means only the placeholder is queued, so there is nothing to upload.
            if (this.imgList == null || this.imgList.Count == 1)
            {
                TipAlert tip = new TipAlert(MessageBoxState.Tip, "还没有选择照片哦", this.Owner);
                tip.ShowDialog();
                return;
            }
            string ablumId = selAblum.AblumId;
            string url = "";

            // One address built from the user, group and field ids is used both for each image
            // post and for registering the batch.
            url = XFMainConfig.OperateOSSGroupAblumUrl(realUserId, groupId, ifieldId);

            
            IsBusy = true;
                // Uploading runs on a separate thread that reads ImgList, selAblum and the fields
                // directly, while work on UI-bound state is sent back through the Dispatcher.
                System.Threading.Thread thr = new System.Threading.Thread(
                    new System.Threading.ThreadStart(() =>
                    {
                        try
                        {
                            //0：已经上传或失败 1：成功
                            //上传相片
                            List<string> uploadSuccess = new List<string>();
                            if (ImgList != null && ImgList.Count != 0)
                            {
                                foreach (UploadImgModel model in ImgList)
                                {
                                    //存储本次上传的图片
                                    string json;
                                    // The placeholder is skipped, and only a return of 1 counts,
                                    // so an image already uploaded (State 1) returns 0 and is not
                                    // registered again.
                                    if (!model.IsAdd && (model.StartUpload(url, ablumId, false, groupId, ifieldId.ToString(), out json) == 1) && uploadSuccess != null)
                                    {
                                        uploadSuccess.Add(json);
                                       
                                    }
                                }
                                if (uploadSuccess.Count > 0)
                                {
                                    // The successful JSON strings are joined into one JSON array:
                                    // two results J1 and J2 give [J1,J2].
                                    StringBuilder sb = new StringBuilder();
                                    sb.Append("[");
                                    for (int i = 0; i < uploadSuccess.Count; i++)
                                    {
                                        if (i != 0)
                                        {
                                            sb.Append(",");
                                        }
                                        sb.Append(uploadSuccess[i]);
                                    }
                                    sb.Append("]");
                                    // Registers the batch with the server; the notice and the
                                    // album refresh below run only when this returns true.
                                    var resultUpload = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).UploadGroupPicture(url, sb.ToString(), groupId, ifieldId.ToString(), ablumId, realUserId);
                                    if (resultUpload)
                                    {
                                        GardaViaGroupNoticeRecord record = new GardaViaGroupNoticeRecord();

                                        // For field ids 1 and 2 the notice targets a combined id
                                        // such as G:1, and any other field uses the bare group id.
                                        if (ifieldId == 1 || ifieldId == 2)
                                        {
                                            record.groupId = groupId + ":" + ifieldId;
                                        }
                                        else
                                        {
                                            record.groupId = groupId;
                                        }
                                        NodeBase currentNode = DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.GetGroup(XFMainConfig.GetJid(groupId).Bare);
                                        // A missing group node leaves the literal text "null" as
                                        // the group name.
                                        record.groupName = currentNode != null ? currentNode.Name : "null";
                                        record.sysType = "newGroupAlbum";
                                        // The message counts only the images that succeeded in
                                        // this batch, for example 3 photos sent to the chosen
                                        // album.
                                        record.msg = string.Format("您上传了{0}张照片到[{1}]相册", uploadSuccess.Count, selAblum.AblumName);
                                        record.sys = 1;
                                        record.fromUid = DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId;
                                        MessageMnger.SendMsg_SendGroupNotice(record);
                                        // The refresh and the completion flag run on the UI
                                        // thread, after the notice has been sent.
                                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {

                                            // The refresh key joins the group, field and album ids
                                            // as group:field@album.
                                            MessageMnger.SendMsg_RefreshAblum(this.groupId + ":" + this.ifieldId.ToString() + "@" + selAblum.AblumId);

                                            IsUploadComplate = true;
                                        }), null);
                                        
                                    }
                                }
                            }
                        }
                        catch (Exception er)
                        {
                            // An exception stops the rest of the batch and is logged; IsBusy is
                            // cleared here and again below.
                            this.IsBusy = false;
                            NewLog.Instance.WriteCommon_log("StartUpload: ", er);
                        }

                        IsBusy = false;
                        
                    })
                    );
                thr.Start();
            
            
        }
    }

    /// <summary>
    /// Pairs an album's display name with its id for the album picker.
    /// </summary>
    public class UploadAblumModel : ViewModelBase
    {
        private string ablumName;
        /// <summary>
        /// 相册名
        /// </summary>
        public string AblumName
        {
            get { return ablumName; }
            set
            {
                ablumName = value;
                RaisePropertyChanged("AblumName");
            }
        }
        private string ablumId;
        /// <summary>
        /// 相册ID
        /// </summary>
        public string AblumId
        {
            get { return ablumId; }
            set
            {
                ablumId = value;
                RaisePropertyChanged("AblumId");
            }
        }
        /// <summary>
        /// Sets the backing fields directly, so no change notifications are raised during
        /// construction.
        /// </summary>
        public UploadAblumModel(string ablumName, string ablumId)
        {
            this.ablumId = ablumId;
            this.ablumName = ablumName;
        }
    }

    /// <summary>
    /// One queued image, or the add-button placeholder, with its upload state and progress for
    /// binding.
    /// </summary>
    public class UploadImgModel : ViewModelBase
    {
        private string fileName;
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
                RaisePropertyChanged("FileName");
            }
        }
        private string dsp;
        /// <summary>
        /// 文件描述
        /// </summary>
        public string Dsp
        {
            get { return dsp; }
            set
            {
                dsp = value;
                RaisePropertyChanged("Dsp");
            }
        }
        private double fileLenght;
        /// <summary>
        /// 文件大小
        /// </summary>
        public double FileLenght
        {
            get { return fileLenght; }
            set
            {
                fileLenght = value;
                RaisePropertyChanged("FileLenght");
            }
        }
        private double process;
        /// <summary>
        /// 上传进度
        /// </summary>
        public double Process
        {
            get { return process; }
            set
            {
                process = value;
                RaisePropertyChanged("Process");
            }
        }

        /// <summary>
        /// Starts at -1. StartUpload sets it to 0 while posting and after a blank result, and to 1
        /// after success.
        /// </summary>
        private int state = -1;
        /// <summary>
        /// 上传状态(-1:未选择、0:等待上传、1:上传成功、2:上传失败)
        /// </summary>
        public int State
        {
            get { return state; }
            set
            {
                state = value;
                RaisePropertyChanged("State");
            }
        }

        private string percent = "0%";
        /// <summary>
        /// 进度百分比
        /// </summary>
        public string Percent
        {
            get { return percent; }
            set
            {
                percent = value;
                RaisePropertyChanged("Percent");
            }
        }

        private bool isAdd;
        /// <summary>
        /// 是否添加按钮
        /// </summary>
        public bool IsAdd
        {
            get { return isAdd; }
            set
            {
                isAdd = value;
                RaisePropertyChanged("IsAdd");
            }
        }

        private string localFilePath;
        /// <summary>
        /// 文件本地路径
        /// </summary>
        public string LocalFilePath
        {
            get { return localFilePath; }
            set
            {
                localFilePath = value;
                RaisePropertyChanged("LocalFilePath");
            }
        }
        public UploadImgModel(string strLocalFilePath)
        {
            // File.Exists is false for null or missing paths, which leaves the name, path and
            // length unset; the placeholder is built this way.
            if (File.Exists(strLocalFilePath))
            {
                FileInfo fileInfo = new FileInfo(strLocalFilePath);
                fileName = fileInfo.Name;
                LocalFilePath = strLocalFilePath;
                // The length is stored in bytes, as a double.
                fileLenght = fileInfo.Length;
            }
        }

        private string ossUrl;
        /// <summary>
        /// 0：已经上传或失败 1：成功
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public int StartUpload(string url, string ablumId, bool isObnezaClass, string groupId, string fieldId, out string uploadJson)
        {
            //已经上传
            if (this.State == 1)
            {
                // An image already uploaded returns 0 with the stored ossUrl, so calling
                // StartUpload again does not post it a second time.
                uploadJson = this.ossUrl;
                return 0;
            }
            // This writes the field rather than State, so no change notification is raised for
            // this step.
            state = 0;
            // The call returns the JSON string for the stored file, with ProcessChange passed as
            // the progress handler.
            uploadJson = OssServiceUtil.ossServiceUtil.PostFileReturnJson(localFilePath, this.ProcessChange);

            // A null or whitespace result counts as failure: State goes to 0, which leaves the
            // image open to a later attempt.
            if (string.IsNullOrWhiteSpace(uploadJson))
            {
                State = 0;
                return 0;
            }
            State = 1;
            return 1;

        }

        void ProcessChange(object sender, StreamTransferProgressArgs e)
        {
            // Percent is truncated to a whole number: 1,536 of 2,048 bytes gives 75%, and 1,000 of
            // 3,000 gives 33%.
            var totoal = (double)e.TotalBytes;
            var sendbyte = (double)e.TransferredBytes;
            Percent = (int)((sendbyte / totoal) * 100) + "%";
        }
        /// <summary>
        /// 百分比上传完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void client_UploadDataCompleted(object sender, UploadDataCompletedEventArgs e)
        {
            // Success needs both no cancellation and no error; any other outcome sets State to 2.
            if (e.Cancelled == false && e.Error == null)
            {
                this.State = 1;
            }
            else
            {
                this.State = 2;
            }
            // Both handlers are detached before the client is disposed, so the client keeps no
            // reference to this model.
            if (sender is WebClient)
            {
                (sender as WebClient).UploadProgressChanged -= new UploadProgressChangedEventHandler(client_UploadProgressChanged);
                (sender as WebClient).UploadDataCompleted -= client_UploadDataCompleted;

                WebClient client = sender as WebClient;
                client.CancelAsync();
                client.Dispose();
            }
        }


        /// <summary>
        /// 百分比上传
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void client_UploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            // Uses the whole-number percentage that WebClient reports, so the text has no
            // decimals.
            Percent = e.ProgressPercentage.ToString() + "%";
        }
    }
}
