/*
 * Runs the update window: it downloads the archive, shows progress, finishes the update through
 * the view model, and handles closing and cancelling. The view model must be the DataContext
 * before these handlers run, since they read the download URL and server host from it. A download
 * goes to a .temp file in the cache directory. When it completes, the file is renamed to the
 * archive name the view model expects and CusUpdateViewModel.Update is called. When the view model
 * reports a forced update, loading the window starts the download with no user input.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DrariBex.CusUpdate.tip;
using System.Net;

namespace DrariBex.CusUpdate
{
    /// <summary>
    /// CusUpdateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CusUpdateWindow : Window
    {
        /// <summary>
        /// Path of the partial download, set by DownLoadUpdateFile and read again when the download
        /// completes.
        /// </summary>
        public string strUpdateRarPath;

        public CusUpdateWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// One WebClient serves every download attempt while the window lives, so handlers are
        /// removed before being added again, which keeps a retry from calling them twice.
        /// </summary>
        WebClient webclient = new WebClient();
        private void rbtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing during the download view asks for confirmation. Confirming sets bCancel, so
            // the completed event that follows CancelAsync is ignored.
            if (grdUpdateView.Visibility == Visibility.Visible)
            {

                TipAlert alert = new TipAlert(MessageBoxState.Question, "您确定要取消这次升级吗?", Application.Current.MainWindow);
                bool? result = alert.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    bCancel = true;
                    if (webclient != null)
                    {
                        if (webclient.IsBusy)
                        {
                            webclient.CancelAsync();
                        }
                    }
                    this.Close();
                }
            }
            else
                this.Close();

        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void rbtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Switches to the download view and presets the success text; the failure paths overwrite
        /// it later.
        /// </summary>
        private void rbtnUpdate_Click(object sender, RoutedEventArgs e)
        {
            txtUpdateContent.Visibility = Visibility.Collapsed;
            grdUpdateComplateView.Visibility = Visibility.Hidden;
            grdUpdateView.Visibility = Visibility.Visible;
            btnRetry.Visibility = Visibility.Collapsed;
            btnClose1.Visibility = Visibility.Hidden;
            txtComplate.Text = "您已升级到最新版本!";
            DownLoadUpdateFile();
        }

        /// <summary>
        /// 开始下载
        /// </summary>
        public void DownLoadUpdateFile()
        {
            try
            {
                CusUpdateViewModel viewModel = this.DataContext as CusUpdateViewModel;
                //提示view隐藏
                stkTipView.Visibility = Visibility.Collapsed;

                //下载进度view显示
                stkDownView.Visibility = Visibility.Visible;

                //生成文件名并用这个路径保存
                strUpdateRarPath = ApplicationDataCacheDir.AppDataUpDate + @"\" + viewModel.UpdateServerHost + @"_Update.rar.temp";

                //如果已经存在升级包则删除
                if (System.IO.File.Exists(strUpdateRarPath))
                {
                    // A partial file left by an earlier attempt is deleted before the new download
                    // starts.
                    System.IO.File.Delete(strUpdateRarPath);
                }

                webclient.DownloadProgressChanged -= new DownloadProgressChangedEventHandler(webclient_DownloadProgressChanged);
                webclient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(webclient_DownloadProgressChanged);
                // The completed handler is added after the download starts. WebClient raises its
                // events through the caller's synchronization context, so on the UI thread they
                // cannot run before this method returns.
                webclient.DownloadFileAsync(new Uri(viewModel.DownLoadUrl), strUpdateRarPath);

                webclient.DownloadFileCompleted -= new System.ComponentModel.AsyncCompletedEventHandler(webclient_DownloadFileCompleted);
                webclient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(webclient_DownloadFileCompleted);

            }
            catch (System.Exception ex)
            {
                MessageBox.Show("升级失败, 原因如下:" + ex.Message);
            }
        }

        /// <summary>
        /// Set once the user confirms cancelling and never reset, so every later completion is
        /// ignored.
        /// </summary>
        bool bCancel;

        void webclient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (bCancel)
            {
                return;
            }
            // Any download error switches to the failure view, with Retry shown in place of Close.
            if (e.Error != null)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    txtComplate.Text = "升级失败!";
                    grdUpdateComplateView.Visibility = Visibility.Visible;
                    grdUpdateView.Visibility = Visibility.Hidden;
                    btnRetry.Visibility = Visibility.Visible;
                    btnClose1.Visibility = Visibility.Collapsed;
                }));
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    CusUpdateViewModel viewModel = this.DataContext as CusUpdateViewModel;
                    // Same path the view model built in InitData. An older archive there is
                    // deleted first, because File.Move does not overwrite an existing file.
                    string strupateurl = ApplicationDataCacheDir.AppDataUpDate + @"\" + viewModel.UpdateServerHost + @"_Update.rar";
                    if (System.IO.File.Exists(strupateurl))
                    {
                        System.IO.File.Delete(strupateurl);
                    }
                    if (System.IO.File.Exists(strUpdateRarPath))
                    {
                        System.IO.File.Move(strUpdateRarPath, strupateurl);
                    }
                    txtInfo.Text = "正在升级, 请稍侯...";
                    txt.Text = "";
                    // Update starts its own thread and returns at once, so the window shows only
                    // the installing message while it works.
                    viewModel.Update(viewModel.UpdateRarPath);
                }));
            }
        }

        void webclient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Progress events are passed to the window's dispatcher before the bar and the
            // percentage text change.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                proc.Value = e.ProgressPercentage;
                txt.Text = string.Format("{0}%", e.ProgressPercentage);

            }));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts at the bottom right of the primary screen; the branches below reposition the
            // window from the work area's offset.
            this.Left = SystemParameters.FullPrimaryScreenWidth - this.Width;
            this.Top = SystemParameters.FullPrimaryScreenHeight - this.Height + 20;

            // An X offset alone points to a taskbar on the left, so the window goes bottom left. A
            // Y offset alone points to a taskbar on top, so the window goes top right.
            if (System.Windows.SystemParameters.WorkArea.X > 0 && System.Windows.SystemParameters.WorkArea.Y == 0)
            {
                this.Left = System.Windows.SystemParameters.WorkArea.X;
                this.Top = System.Windows.SystemParameters.WorkArea.Height - this.Height;
            }
            else if (System.Windows.SystemParameters.WorkArea.X == 0 && System.Windows.SystemParameters.WorkArea.Y > 0)
            {
                this.Left = System.Windows.SystemParameters.WorkArea.Width - this.Width;
                this.Top = System.Windows.SystemParameters.WorkArea.Y;
            }
            else if (System.Windows.SystemParameters.WorkArea.X == 0 && System.Windows.SystemParameters.WorkArea.Y == 0)
            {
                //这里先特殊处理，默认任务栏在下方
                if (System.Windows.SystemParameters.PrimaryScreenWidth > System.Windows.SystemParameters.WorkArea.Width)
                {
                    // Both inner branches compute the same spot: the bottom right of the work
                    // area.
                    this.Left = System.Windows.SystemParameters.WorkArea.Width - this.Width;
                    this.Top = System.Windows.SystemParameters.WorkArea.Height - this.Height;

                }
                else
                {
                    this.Left = System.Windows.SystemParameters.WorkArea.Width - this.Width;
                    this.Top = System.Windows.SystemParameters.WorkArea.Height - this.Height;
                }
            }
        


            //强制更新时直接开始升级
            CusUpdateViewModel viewmodel = this.DataContext as CusUpdateViewModel;
            if (viewmodel != null)
            {
                // A forced update skips the prompt by calling the update click handler directly.
                if (viewmodel.IsUpdate && viewmodel.IsForce)
                {
                    rbtnUpdate_Click(null, null);
                }
            }
        }

        private void btnClose1_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shows the completion panel in place of the update panel; used when no update is offered
        /// but the tip flag was set.
        /// </summary>
        public void DisplayNewUpdate()
        {
            grdUpdateComplateView.Visibility = Visibility.Visible;
            grdUpdateView.Visibility = Visibility.Hidden;
        }
    }
}
