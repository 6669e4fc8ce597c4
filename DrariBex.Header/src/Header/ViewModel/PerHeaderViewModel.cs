/*
 * Holds the signed-in user's display name, personal sign and header image path as bindable
 * properties, with one shared instance in UserHeader. InitData fills these from the user manager
 * and asks a header manager for the stored header image. It updates CurrentURI and calls back
 * whenever a lookup yields an existing local file. SetCurrentURI uploads a newly chosen image.
 * Only after a successful upload does it copy the image into the user's header folder and point
 * CurrentURI and the cached user nodes for the signed-in user at the copy.
 */
using System;
using System.IO;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using DrariBex.Core;
using System.Drawing.Imaging;
using System.Windows.Controls;
using DrariBex.CustomizationReourses;
using DrariBex.Common.TipWindow;
using DrariBex.Core.GardaVia;

namespace DrariBex.Header.ViewModel
{
   public class PerHeaderViewModel:ViewModelBase
    {
       /// <summary>
       /// Static shared instance; all code reading UserHeader sees the same property values.
       /// </summary>
       public static readonly PerHeaderViewModel UserHeader = new PerHeaderViewModel();
       private string strText;
       public string Text
       {
           get
           {
               return strText;
           }
           set
           {
               strText = value;
               RaisePropertyChanged("Text");
           }
       }
       private string strStatus;
       public string Status
       {
           get
           {
               return strStatus;
           }
           set
           {
               strStatus = value;
               RaisePropertyChanged("Status");
           }
       }
       private string _currentURI;
       public string CurrentURI
       {
           get
           {
               return _currentURI;
           }
           set
           {
               _currentURI = value;
               RaisePropertyChanged("CurrentURI");
           }
       }
       private string struserSignTip;
       /// <summary>
       /// Set by InitData to a prompt string when Status is empty, and to an empty string
       /// otherwise.
       /// </summary>
       public string StruserSignTip
       {
           get
           {
               return struserSignTip;
           }
           set
           {
               struserSignTip = value;
               RaisePropertyChanged("StruserSignTip");
           }
       }
       public PerHeaderViewModel()
       {
       }
       public void InitData(Action callBack)
       {
           //基本信息
           CurrentURI = "/DrariBex.Common;component/CustomResources/lianxiren/defaultheader.png";
           // The display name comes from the cached user node for the bare JID of the logged-in
           // user id. It falls back to the login user name when no node is found.
           DrariBex.Core.Node.UserNode user = DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.GetUser(DrariBex.Core.FensaVio.Config.XFMainConfig.GetJid(DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId).Bare);
           if (user != null)
           {
               this.Text = user.Name;
           }
           else
           {
               this.Text = DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo.userName;
           }
           Status = DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo.userSign;
           if (string.IsNullOrEmpty(Status))
           {
               StruserSignTip = "编辑个性签名...";
           }
           else
           {
               StruserSignTip = "";
           }
           //获取个人头像头像
           GardaViaUserHeaderManager headerMnger = new GardaViaUserHeaderManager(DrariBex.Core.FensaVio.Config.XFMainConfig.GetJid(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId).Bare);
           // Both lookups use the same handler. Each replaces CurrentURI and invokes callBack,
           // which may be null, only for a non-blank path to an existing file, so an empty or
           // stale result keeps the previous image.
           headerMnger.LoadHeader(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId, (strLocalImageUrl) =>
           {
               if (!string.IsNullOrWhiteSpace(strLocalImageUrl) && File.Exists(strLocalImageUrl))
               {
                   CurrentURI = strLocalImageUrl;
                   if (callBack != null)
                   {
                       callBack();
                   }
               }
           }
        );
           headerMnger.InitUserHeader(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId, (strLocalImageUrl) =>
           {
               if (!string.IsNullOrWhiteSpace(strLocalImageUrl) && File.Exists(strLocalImageUrl))
               {
                   CurrentURI = strLocalImageUrl;
                   if (callBack != null)
                   {
                       callBack();
                   }
               }
           }
              );
        }
        /// <summary>
        /// 选择好图片后，把URL传入进来。
        /// </summary>
        /// <param name="selectURI">选择的图片。</param>
       public void SetCurrentURI(string selectURI)
        {
            // A missing file is ignored, and a failed upload leaves CurrentURI and the cache
            // unchanged.
            if (File.Exists(selectURI))
            {
                DrariBex.Core.FensaVio.Proxy.FensaVioProxy httpproxy = new DrariBex.Core.FensaVio.Proxy.FensaVioProxy(DrariBex.Core.FensaVio.Proxy.FensaVioProxy.ZenreRenHttpItem);
                if (httpproxy.UploadUserHeader(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId, File.ReadAllBytes(selectURI), selectURI))
                {
                    GardaViaUserHeaderManager headerMnger = new GardaViaUserHeaderManager(DrariBex.Core.FensaVio.Config.XFMainConfig.GetJid(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId).Bare);
                    // A fresh GUID name keeps File.Copy, which does not overwrite, from colliding
                    // with an earlier header. The copy always gets a .png extension, whatever the
                    // source format.
                    string newHeaderFileName = headerMnger.strUserHeaderDir + "\\" + System.Guid.NewGuid().ToString() + ".png";
                    File.Copy(selectURI, newHeaderFileName);
                    CurrentURI = newHeaderFileName;
                    //更新一下缓存
                    DrariBex.Core.Node.UserNode[] users = DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.GetUsers(DrariBex.Core.FensaVio.Config.XFMainConfig.GetJid(DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId).Bare);
                    if (users!=null&&users.Length>0)
                    {
                        foreach (var user in users)
                        {
                            user.HeaderURI = newHeaderFileName;
                        }
                    }
                }
            }
        }
        private void SetRectRUI(string selectURI)
        {
          
        }
        #region 清除临时中转图像
        public void ClearRectURI()
        {
        }
        #endregion
    }
}
