/*
 * Handles image chat messages. The constructor decides whether the image must be uploaded (an
 * outgoing message with no Source yet) or downloaded (no file at the path GetImagePath resolves),
 * then fixes the path and pixel size to display. PrepareForAdd turns that path and size into HTML
 * through HtmlTextHelper, and the upload and download callbacks report results to chartHelper,
 * with Downloading switching imagePath to the fetched file. GetImagePath probes several cache
 * folders in a fixed order, and the save, custom-face and click handlers all resolve the image
 * through it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using DrariBex.Common.TipWindow;
using DrariBex.Contacts.ImageWindow;
using DrariBex.Core;
using DrariBex.Core.Helpers;
using DrariBex.Core.GardaVia;
using DrariBex.Core.XMessage;
using WebChartLibrary;
using WebChartLibrary.Template;
namespace DrariBex.Contacts.ChatMessageHandle
{
    public class ImageMessageHandle : MessageHandleBase
    {
        /// <summary>
        /// Path rendered in the chat: the cached original, the loading placeholder, a scaled copy,
        /// or the file Downloading fetched.
        /// </summary>
        private string imagePath;
        /// <summary>
        /// Kept as strings because they go straight into the HTML; both become "48" in
        /// GetImageWidthAndHeight unless a scaled size replaces them.
        /// </summary>
        private string width;
        private string height;

        public ImageMessageHandle(GardaViaMessageItemViewModel item, WebChartHelper chartHelper)
            : base(item, chartHelper)
        {
            type = "image";
            // An outgoing image without a Source has not been uploaded yet, so it shows the
            // placeholder and returns before any size work, leaving width and height null.
            if (this.msgItem.Source == null && this.isSend)
            {
                this.isNeedUpload = true;
                imagePath = HtmlTextHelper.loadingImage;
                return;
            }

            imagePath = GetImagePath();
            // GetImagePath returns its last probed candidate, or "" if probing threw, so a missing
            // file here means no cache folder holds the image.
            isNeedDownload = !File.Exists(imagePath);

            GetImageWidthAndHeight();
        }

        private void GetImageWidthAndHeight()
        {
            width = "48";
            height = "48";

            // Before downloading, a local file named by msgItem.Msg is copied into the cache path
            // so the thumbnail step below can use it.
            if (isNeedDownload)
            {
                if (File.Exists(msgItem.Msg))
                {
                    File.Copy(msgItem.Msg, imagePath);
                }
                else
                {
                    {
                        // With nothing local, the placeholder is sized from the width and height
                        // carried by the message, fitted into ScanMenuWindow.maxWidth and
                        // maxHeight.
                        imagePath = HtmlTextHelper.loadingImage;
                        double scaleImageWidth = 0;
                        double scaleImageHeight = 0;

                        if (this.msgItem.width > 0 && this.msgItem.height > 0)
                        {
                            HtmlTextHelper.GetScaleWidthHeight(this.msgItem.width,
                                this.msgItem.height,
                                ScanMenuWindow.maxWidth,
                                ScanMenuWindow.maxHeight,
                                out scaleImageWidth,
                                out scaleImageHeight);

                            // Only positive scaled sizes are taken; otherwise the 48x48 default
                            // stays.
                            if (scaleImageWidth > 0 && scaleImageHeight > 0)
                            {
                                width = ((int)scaleImageWidth).ToString();
                                height = ((int)scaleImageHeight).ToString();
                            }
                        }
                        // Returning skips the thumbnail step because there is no file to scale
                        // yet.
                        return;
                    }
                }
            }
            double tempW = 0;
            double tempH = 0;
            string scaleImagePath = null;
            // SourceToScaleUrl derives the scaled-copy path from imagePath. An existing scaled
            // copy is reused; otherwise ScaleBitmap creates one, and if that fails the original
            // file is displayed.
            HtmlTextHelper.SourceToScaleUrl(imagePath, ref scaleImagePath);
            if (!File.Exists(scaleImagePath))
            {
                if (HtmlTextHelper.ScaleBitmap(imagePath, scaleImagePath, ScanMenuWindow.maxWidth, ScanMenuWindow.maxHeight, ref tempW, ref tempH))
                {
                    imagePath = scaleImagePath;
                }
            }
            else
                imagePath = scaleImagePath;

            // The displayed size always comes from the message's own width and height, overwriting
            // whatever ScaleBitmap wrote into tempW and tempH.
            HtmlTextHelper.GetScaleWidthHeight(this.msgItem.width,
                                        this.msgItem.height,
                                        ScanMenuWindow.maxWidth,
                                        ScanMenuWindow.maxHeight,
                                        out tempW,
                                        out tempH);
            width = ((int)tempW).ToString();
            height = ((int)tempH).ToString();
        }

        public override void PrepareForAdd()
        {
            // Uses the path and size chosen in the constructor, or the path Downloading set after
            // a successful fetch.
            htmlContent = HtmlTextHelper.GetContentForImage(imagePath, width, height, uuid);
        }

        internal override void PrepareForExport()
        {
            // Export links the remote Source without resizing instead of the local cached file.
            htmlContent = HtmlTextHelper.GetContentForImageNoResize(this.msgItem.Source, uuid);
        }

        public override void OnUploadFileCompalte(GardaViaMessageItemViewModel obj)
        {
            // The chat message is sent only after the upload completes, then the chart swaps the
            // placeholder for the image at its cache path.
            msgItem.FileUpDownState = FileState.UploadComplate;
            SendMsg();

            string imgPath = GetImagePath();
            chartHelper.ImageSendComplete(msgItem.UUID, imgPath, msgItem.LocalFilePath);
        }

        public override void OnUploadFileFailed(GardaViaMessageItemViewModel obj)
        {
            // Only outgoing messages get R set to 3; the chart receives state 0 and the item's
            // error message.
            if (isSend)
                msgItem.R = 3;
            msgItem.FileUpDownState = FileState.UploadFailed;
            chartHelper.UploadFileFailed(uuid, 0, msgItem.ErrorMsg);
        }

        public string GetImagePath()
        {
            return GetImagePath(msgItem);
        }
        public string GetImagePath(GardaViaMessageItemViewModel sycmi)
        {
            // Candidates in order: the name from ContactWindowBase.GetImagePath in the UserBare
            // folder, then MD5 of Source plus extension in the UserBare folder, then the same name
            // in the bare folder, then the IM image store for bare. The last one is returned even
            // when missing, so it serves as the download target.
            string imageFullName = "";
            string bare = sycmi.UserBare;
            // bare prefers ToUserBare, then GroupBare for group messages, and otherwise stays
            // UserBare.
            if (!string.IsNullOrWhiteSpace(sycmi.ToUserBare))
            {
                bare = sycmi.ToUserBare;
            }
            else if (sycmi.IsGroupMsg)
            {
                bare = sycmi.GroupBare;
            }
            // An exception leaves imageFullName at the last value assigned, or "" if none was.
            try
            {
                string imageName = ContactWindowBase.GetImagePath(sycmi);
                imageFullName = ApplicationDataCacheDir.GetGardaViaImageStoreDir(sycmi.UserBare, sycmi.DateTime, imageName);
                if (!File.Exists(imageFullName))
                {
                    imageName = DrariBex.Core.ServiceUtils.GetMD5Hash(sycmi.Source);
                    string fileExtension = ".jpg";
                    if (!string.IsNullOrEmpty(sycmi.Name))
                    {
                        // The extension runs from the last dot of Name, so "photo.png" gives
                        // ".png"; an empty Name or one without a dot keeps ".jpg".
                        int i = sycmi.Name.LastIndexOf(".");
                        if (i != -1)
                        {
                            fileExtension = sycmi.Name.Substring(i, sycmi.Name.Length - i);
                        }
                    }
                    imageName = imageName + fileExtension;
                    imageFullName = ApplicationDataCacheDir.GetGardaViaImageStoreDir(sycmi.UserBare, sycmi.DateTime, imageName);
                    if (!File.Exists(imageFullName))
                    {
                        imageFullName = ApplicationDataCacheDir.GetGardaViaImageStoreDir(bare, sycmi.DateTime, imageName);
                        if (!File.Exists(imageFullName))
                        {
                            imageFullName = ApplicationDataCacheDir.GetGardaViaIMImageStoreDir(bare, sycmi.DateTime, imageName);
                        }
                    }
                }
            }
            catch
            {
            }
            return imageFullName;
        }

        public override bool Downloading()
        {
            string imgPath = GetImagePath();
            // imagePath changes only when the download succeeds, so a failed download keeps
            // showing the placeholder.
            bool bDown = GardaViaMessageItemViewModel.DownImage(msgItem.Source, imgPath);
            if (bDown)
                imagePath = imgPath;
            return bDown;
        }

        public override void DownloadSuccess()
        {
            chartHelper.SetImageSuccess(uuid, imagePath, HrefType.LocalPath, isSend, msgItem.R, isGroup);
        }

        public override void DownloadFailed()
        {
            chartHelper.SetImageFailed(this.uuid);
        }

        public override void MenuItemSave_Click()
        {
            string imagePath = GetImagePath();
            SaveFileDialog sdl = new SaveFileDialog();
            sdl.Title = "保存";

            // Filter and default name follow the cached file's extension: ".png" gives the filter
            // "png|*.png" and a file name of the current tick count plus ".png".
            string pattern = System.IO.Path.GetExtension(imagePath);
            pattern = pattern.Replace(".", "");
            sdl.Filter = string.Format("{0}|*.{0}", pattern);
            sdl.FileName = string.Format("{0}.{1}", DateTime.Now.Ticks, pattern);
            bool? r = sdl.ShowDialog();
            // The copy runs only if the user confirmed and the cached image exists, and it
            // overwrites the chosen target.
            if (r.HasValue && r.Value && File.Exists(imagePath))
            {
                File.Copy(imagePath, sdl.FileName, true);
            }
        }

        public override void MenuItemFaceSave_Click()
        {
            string imagePath = GetImagePath();
            FileInfo fileInfo = new FileInfo(imagePath);
            string destdir = ApplicationDataCacheDir.GetGardaViaIMFaceStoreDir();

            // The duplicate check against the custom face folder runs before the existence check.
            if (DrariBex.Core.BitmapTools.IsHaveSamePic(imagePath, destdir))//判断图片是否重复
            {
                TipAlert tipAlert = new TipAlert(MessageBoxState.Warning, "该表情已存在于自定义表情中!", Application.Current.MainWindow, "添加失败", true);
                tipAlert.ShowDialog();
                return;
            }
            if (File.Exists(imagePath))
            {
                // The file is named from the current time down to tenths of a second plus the
                // original extension; after copying, the face dictionary is reloaded and the new
                // name is broadcast through XMessageManager.
                string temp = DateTime.Now.ToString("yyyyMMddHHmmssf") + Path.GetExtension(imagePath);
                string destPath = destdir + "\\" + temp;
                File.Copy(imagePath, destPath, true);
                DiyFaceDictionary.RefreshDicDiyFace();
                TipAlert tipAlert = new TipAlert(MessageBoxState.Success, "添加成功!", Application.Current.MainWindow, true);
                XMessageManager.MessageMnger.SendMsg_RefreshDiyFace(temp);
                tipAlert.ShowDialog();
            }
        }

        public override void Message_Click(string contactbare)
        {
            string imagePath = GetImagePath();
            // With no contact, the shared viewer opens on this single image. Otherwise image
            // history for the contact is queried with this message's DateTime and 50, and the
            // results are shown in a new viewer.
            if (string.IsNullOrWhiteSpace(contactbare))
            {
                if (SearchImageWindowEx.SearchImageWin.InitImageForChart(imagePath))
                {
                    SearchImageWindowEx.SearchImageWin.Show();
                }
            }
            else
            {
                DataTable dt = DataBaseManager.GetImageMessageForHistory(contactbare, msgItem.DateTime, 50);
                ObservableCollection<GardaViaMessageItemViewModel> imageMessages = RecordConvertHelper.DTRecordToSycmi(dt, this.isGroup);
                List<ImageSearchModel> list = new List<ImageSearchModel>();

                foreach (GardaViaMessageItemViewModel tmpMsg in imageMessages)
                {
                    // Each history message is resolved through the same cache probing, so the
                    // viewer receives local paths.
                    ImageSearchModel his = new ImageSearchModel(true, GetImagePath(tmpMsg));
                    list.Add(his);
                }
                SearchImageWindowEx cswImg = new SearchImageWindowEx(false);
                if (cswImg.InitImageForChart(imagePath, list))
                {
                    cswImg.Show();
                }
            }
        }
    }

}
