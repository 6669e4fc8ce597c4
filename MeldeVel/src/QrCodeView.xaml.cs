/*
 * Runs a QR-code login: it fetches a short key from the server proxy, encodes a page URL built
 * from that key into a 180x180 QR image, and then polls the scan state every 500 ms on a timer.
 * Each poll turns the timer off on entry and turns it back on only while it is still waiting, so
 * no two polls overlap. Errors, expired codes and missing data send StartQrCodeLogin back to the
 * UI thread through the dispatcher, which gets a new key and a new image. When the phone confirms,
 * the login goes to loginVM; the owner must set loginVM first, or the confirmation is dropped and
 * polling stops.
 */
using MeldeVel.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using DrariBex.Core.FensaVio.Proxy;
using System.IO;
using System.Drawing;
using com.google.zxing.common;
using com.google.zxing;
using DrariBex.Core;
using System.Timers;
using System.Threading;
using DrariBex.CustomizationReourses;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Login.ViewModel;

namespace MeldeVel
{
    /// <summary>
    /// QrCodeView.xaml 的交互逻辑
    /// </summary>
    public partial class QrCodeView : UserControl
    {
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, not on the UI thread, so
        /// restarts from the handler have to go through the dispatcher.
        /// </summary>
        System.Timers.Timer syncTimer = new System.Timers.Timer();
        QrCodeViewModel vm;
        /// <summary>
        /// Set by the owning code. While it is null, a confirmed scan (inner status "2") is ignored
        /// and no further poll is scheduled.
        /// </summary>
        public LoginUsrCtrlViewModel loginVM;
        public QrCodeView()
        {
            InitializeComponent();
            vm = new QrCodeViewModel();
            this.DataContext = vm;
            // Polls 500 ms apart. The timer stays off until StartQrCodeLogin turns it on.
            syncTimer.Interval = 500;
            syncTimer.Elapsed += syncTimer_Elapsed;
        }

        /// <summary>
        /// 取消扫码登录，回到用户名密码登录页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void griUsernameLogin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            StopQrCodeLogIn();
        }

        /// <summary>
        /// The view-model properties are set here off the UI thread; only StartQrCodeLogin is
        /// marshalled back.
        /// </summary>
        private void syncTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Turned off first so a slow network call cannot overlap the next tick. Each branch
            // below decides whether polling continues.
            syncTimer.Enabled = false;
            FensaVioProxy xfx = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem); GardaViaQrCodeToken token = null;
            // The request itself failed, so the whole flow restarts with a fresh key and image.
            if (!xfx.GetQrCodeState(shortKey, out token))
            {
                vm.TipMessage = "获取二维码扫描状态失败，请点击";
                Application.Current.Dispatcher.BeginInvoke(new Action(() => { StartQrCodeLogin(); }));
            }
            else
            {
                // Outer status "0" is a parameter error and "2" means expired or used; any other
                // value means the inner data carries the progress.
                if (token.status == "0")
                {
                    vm.TipMessage = "参数出现错误，请点击";
                    vm.TipVisibility = Visibility.Visible;
                    vm.RecreateQrcodeImage = Visibility.Visible;
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => { StartQrCodeLogin(); }));
                }
                else if (token.status == "2")
                {
                    //二维码过期或已经使用了
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => { StartQrCodeLogin(); }));
                }
                else
                {
                    // A non-error outer status with null data also restarts the flow.
                    if (token.data != null)
                    {
                        if (token.data.status == "1")
                        {
                            //已在手机端扫码，等待在手机端确认
                            vm.TipMessage = "扫码成功，等待用户确认登录";
                            vm.TipVisibility = Visibility.Visible;
                            // Turned back on to keep waiting for the user to confirm on the phone.
                            syncTimer.Enabled = true;
                        }
                        else if (token.data.status == "2")
                        {
                            // If a login is already running, the confirmation is dropped, and
                            // because the timer stays off, polling ends here.
                            if (loginVM != null && !loginVM.IsBusy)
                            {
                                //扫码登录
                                if (!string.IsNullOrWhiteSpace(token.data.encryptedstring))
                                {
                                    vm.ControlVisibility = Visibility.Collapsed;
                                    loginVM.AsyncLogin(token.data.encryptedstring, true);
                                }
                                else
                                {
                                    vm.ControlVisibility = Visibility.Collapsed;
                                    string pwd = token.data.ftoken; StopQrCodeLogIn();
                                    loginVM.AsyncLogin(pwd);
                                }
                            }
                        }
                        else
                        {
                            // Any other inner status keeps polling.
                            syncTimer.Enabled = true;
                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => { StartQrCodeLogin(); }));
                    }
                }
            }
        }

        /// <summary>
        /// 停止扫码登录
        /// </summary>
        private void StopQrCodeLogIn()
        {
            // Stops polling and then hides the whole control.
            StopQrCodeProcess();
            vm.ControlVisibility = Visibility.Collapsed;
        }


        #region 扫码功能相关
        /// <summary>
        /// The public entry point, and also the retry target for the error paths and the
        /// recreate-image link.
        /// </summary>
        public void StartQrCodeLogin()
        {
            // Stopped first so that a tick cannot poll with the old key while a new one is being
            // fetched.
            StopQrCodeProcess();//防止线程切换时执行多个获取token过程
            vm.ControlVisibility = Visibility.Visible;
            vm.TipMessage = "正在获取二维码...";
            vm.TipVisibility = Visibility.Visible;
            // The key must exist before the QR code can encode it. On failure the timer stays off
            // until the user clicks retry.
            if (GetShortKey())
            {
                if (CreateQrCode())
                {
                    vm.QrcodeImageVisibility = Visibility.Visible;
                    syncTimer.Enabled = true;/*开始同步数据*/
                }
                else
                {
                    // This writes the TextBlock directly rather than going through vm.TipMessage.
                    txbErrorTip.Text = "生成二维码失败，请点击";
                }
            }
            else
            {
                vm.TipMessage = "获取二维码失败，请检查网络连接";
            }
        }
        private void StopQrCodeProcess()
        {
            syncTimer.Enabled = false;
        }

        /// <summary>
        /// Written by GetShortKey on the UI thread and read by syncTimer_Elapsed on the timer
        /// thread.
        /// </summary>
        private string shortKey;
        /// <summary>
        /// 获取登录用的短key
        /// </summary>
        /// <returns>获取结果</returns>
        private bool GetShortKey()
        {
            FensaVioProxy xfx = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
            return xfx.GetLoginKey(out shortKey);
        }

        /// <summary>
        /// 生成二维码用于登录
        /// </summary>
        /// <returns>生成结果</returns>
        private bool CreateQrCode()
        {
            try
            {
                MultiFormatWriter writer = new MultiFormatWriter();
                // Builds a 180x180 module matrix for the page URL derived from the current
                // shortKey.
                ByteMatrix bm = writer.encode(XFMainConfig.QrCodePageUrl(shortKey), BarcodeFormat.QR_CODE, 180, 180);
                Bitmap bitmap = bm.ToBitmap();


                MemoryStream ms = new MemoryStream();
                // The System.Drawing bitmap is converted for WPF by saving it as BMP bytes in
                // memory. The BitmapImage reads a fresh stream over a copy of those bytes, so
                // closing ms later does not touch its source.
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                BitmapImage bmpImage = new BitmapImage();
                bmpImage.BeginInit();
                bmpImage.StreamSource = new MemoryStream(ms.ToArray());
                bmpImage.EndInit();
                imgqRcCode.Source = bmpImage;
                ms.Close();
                bitmap.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and false is returned, which makes StartQrCodeLogin show
                // the generation-failed tip.
                DrariBex_Core_Log.WriteLog(ex);
            }
            return false;
        }

        #endregion

        #region 鼠标滑过事件
        private void txbRecreateImage_MouseEnter(object sender, MouseEventArgs e)
        {
            txbRecreateImage.TextDecorations = TextDecorations.Underline;
        }

        private void txbRecreateImage_MouseLeave(object sender, MouseEventArgs e)
        {
            txbRecreateImage.TextDecorations = null;
        }
        #endregion

        private void txbRecreateImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            StartQrCodeLogin();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The logo path is QrCodeURI, or MainTitleURI when QrCodeURI is blank. The image is
            // set only when that file exists; otherwise imgLogo keeps its earlier source.
            string path = SettingsFactory.CurrentSettings.QrCodeURI;
            if (string.IsNullOrWhiteSpace(path))
            {
                path = SettingsFactory.CurrentSettings.MainTitleURI;
            }

            if (System.IO.File.Exists(path))
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                // RelativeOrAbsolute accepts the same relative paths that File.Exists resolved
                // against the current directory.
                bitmap.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
                bitmap.EndInit();
                imgLogo.Source = bitmap;
            }
        }
    }
}
