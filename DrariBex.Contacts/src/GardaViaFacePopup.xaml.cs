/*
 * Code-behind for a face picker popup that shows system, GIF or user-added faces from one shared
 * view model and reports the chosen face through the faceSelectedChanged delegate. Adding and
 * deleting user faces open modal dialogs, and while they run isOperate is set so that Popup_Closed
 * does not raise PopupClose for the closes they cause. Added faces are copied into the face store
 * folder; deleted ones are removed from disk, from DiyFaceDictionary and from the view model. GIF
 * previews animate only while the pointer is over them.
 */
using LoggerHelper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using WpfAnimatedGif;
using DrariBex.Common;
using DrariBex.Common.TipWindow;
using DrariBex.Contacts.ViewModel;
using DrariBex.Core;

namespace DrariBex.Contacts
{
    public partial class GardaViaFacePopup : Popup
    {
        /// <summary>
        /// True while an add or delete is running; Popup_Closed checks it to suppress PopupClose.
        /// </summary>
        bool isOperate = false;
        public FaceSelectedChanged faceSelectedChanged;

        public GardaViaFacePopup()
        {
            InitializeComponent();

            // The static view model instance is shared, so its FaceType carries over between
            // popups and picks which tab starts checked; any value other than SysFace or GifFace
            // selects the user-face tab.
            this.DataContext = GardaViaFaceListViewModel._gardaViaFaceListViewModel;

            if (GardaViaFaceListViewModel._gardaViaFaceListViewModel.FaceType == FaceT.SysFace)
            {
                bdrSysFace.IsChecked = true;
            }
            else if (GardaViaFaceListViewModel._gardaViaFaceListViewModel.FaceType == FaceT.GifFace)
            {
                bdrGifFace.IsChecked = true; ;
            }
            else
            {
                bdrDiyFace.IsChecked = true;
            }
        }

        #region Pupup移除右键菜单并清除数据
        private void menuDel_Click(object sender, RoutedEventArgs e)
        {
            isOperate = true;
            Window window = new TipAlert(MessageBoxState.Confirm, "您确定要删除该表情吗?", Application.Current.MainWindow);
            window.ShowDialog();
            // Only an explicit confirmation deletes; closing the dialog any other way leaves
            // DialogResult false or null.
            if (window.DialogResult == true)
            {
                try
                {
                    var simodel = list1.SelectedItem as GardaViaFaceItemModel;
                    var CurrentDataContext = DataContext as GardaViaFaceListViewModel;
                    // Streams held by the item are closed before the file is deleted so the item
                    // does not keep the file open.
                    if (simodel.XMemoryStream != null)
                        simodel.XMemoryStream.Close();
                    if (simodel.XFileStream != null)
                        simodel.XFileStream.Close();
                    System.IO.File.Delete(simodel.Src);
                    DiyFaceDictionary.DeleteDicDiyFace(simodel.Name);
                    CurrentDataContext.DelDiyFace(simodel.Name);
                    this.StaysOpen = false;
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
            // The popup is reopened whether or not the face was deleted, and isOperate is cleared
            // only afterwards so the closes caused here do not raise PopupClose.
            this.IsOpen = true;
            isOperate = false;
        }
        #endregion

        #region 自定义表情添加按钮
        /// <summary>
        /// 表情tab中 添加按钮按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bdrAddFace_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isOperate = true;
            // Adding is refused once the dictionary holds 50 or more user faces.
            if (DiyFaceDictionary.DicDiyFace.Count >= 50)
            {
                Window window = new TipAlert(MessageBoxState.Alert, "最多支持50张自定义表情!", Application.Current.MainWindow);
                window.ShowDialog();
            }
            else
            {
                var openFile = new Microsoft.Win32.OpenFileDialog();
                openFile.Filter = "图片格式文件|*.png;*.jpg;*.jpeg;*.bmp;*.gif";
                // The popup is closed while the file dialog is up and reopened at the end whether
                // or not a file was chosen.
                this.IsOpen = false;

                if (openFile.ShowDialog() == true)
                {
                    string filePath = openFile.FileName;
                    // Example: for C:\pics\smile.png the last backslash is at index 7, so the name
                    // starts at 8 and is smile.png.
                    int tmpInt = filePath.LastIndexOf('\\') + 1;
                    string orgFileName = filePath.Substring(tmpInt, filePath.Length - tmpInt);
                    string path = ApplicationDataCacheDir.GetGardaViaIMFaceStoreDir();
                    // A 15-digit timestamp down to tenths of a second is put in front of the
                    // original name, so same-named files from different folders do not overwrite
                    // each other in the store.
                    string toPath = DateTime.Now.ToString("yyyyMMddHHmmssf") + orgFileName;
                    toPath = path + "\\" + toPath;
                    if (System.IO.File.Exists(filePath))
                    {
                        if (BitmapTools.IsHaveSamePic(filePath, path))
                        {
                            Window window = new TipAlert(MessageBoxState.Alert, "该表情已存在于自定义表情中!", Application.Current.MainWindow, "添加失败", true);
                            window.ShowDialog();
                        }
                        else
                        {
                            System.IO.File.Copy(filePath, toPath, true);
                            // The dictionary is rebuilt from the store before SetDiyFace so the
                            // user tab lists the new file.
                            DiyFaceDictionary.RefreshDicDiyFace();
                            (this.DataContext as GardaViaFaceListViewModel).SetDiyFace();
                            Window window = new TipAlert(MessageBoxState.Success, "添加成功!", Application.Current.MainWindow, true);
                            window.ShowDialog();
                        }
                    }
                }
                this.IsOpen = true;
            }
            isOperate = false;
        }
        #endregion

        //PopupClose事件
        public event EventHandler PopupClose;

        private void Popup_Closed(object sender, EventArgs e)
        {
            if (isOperate)
            {
                return;
            }
            if (PopupClose != null)
            {
                PopupClose(sender, e);
            }
        }

        public delegate void FaceSelectedChanged(GardaViaFaceItemModel model);
        private void bdrAddFace_MouseEnter(object sender, MouseEventArgs e)
        {
            this.bdrAddFace.Background = new SolidColorBrush(Color.FromArgb(255, 94, 158, 254));
            this.txbAddFace.Foreground = new SolidColorBrush(Colors.White);
        }

        private void bdrAddFace_MouseLeave(object sender, MouseEventArgs e)
        {
            this.bdrAddFace.Background = new SolidColorBrush(Colors.White);

            this.txbAddFace.Foreground = new SolidColorBrush(Colors.Black);
        }

        private void br_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isOperate = false;
            // The selected item is passed as is, so the callback may get null if nothing is
            // selected; the popup then closes and, with isOperate false, PopupClose is raised.
            GardaViaFaceItemModel model = this.list1.SelectedItem as GardaViaFaceItemModel;
            if (faceSelectedChanged != null)
                faceSelectedChanged(model);
            this.IsOpen = false;

        }

        private void list1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void bdrSysFace_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as GardaViaFaceListViewModel).SetSysFace();
        }

        private void bdrGifFace_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as GardaViaFaceListViewModel).SetGifFace();
        }

        private void bdrDiyFace_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as GardaViaFaceListViewModel).SetDiyFace();
        }
        
        private void StartGif(object sender, MouseEventArgs e)
        {
            // Animation plays only while the pointer is over the image; images without an
            // animation controller are ignored by the null-conditional calls.
            var animationController = ImageBehavior.GetAnimationController(sender as Image);
            animationController?.Play();
        }
        private void StopGif(object sender, MouseEventArgs e)
        {
            var animationController = ImageBehavior.GetAnimationController(sender as Image);
            animationController?.Pause();
        }
    }
}
