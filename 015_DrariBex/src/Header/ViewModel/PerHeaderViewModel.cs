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
       public void InitData()
       {
           //基本信息
           CurrentURI = "/DrariBex.Common;component/CustomResources/lianxiren/defaultheader.png";
           GardaViaOrgItemViewModel user = DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.GetUser(DrariBex.Core.GardaViaURLConfig.GetJid(DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo.fleafUid).Bare);
           if (user != null)
           {
               this.Text = user.Text;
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
           GardaViaUserHeaderManager headerMnger = new GardaViaUserHeaderManager(DrariBex.Core.GardaViaURLConfig.GetJid(DrariBex.Core.GardaViaURLConfig.GardaVia_UserId).Bare);
           headerMnger.LoadHeader(DrariBex.Core.GardaViaURLConfig.GardaVia_UserId, (strLocalImageUrl) =>
           {
               if (!string.IsNullOrWhiteSpace(strLocalImageUrl) && File.Exists(strLocalImageUrl))
               {
                   CurrentURI = strLocalImageUrl;
               }
           }
        );
           headerMnger.InitUserHeader(DrariBex.Core.GardaViaURLConfig.GardaVia_UserId, (strLocalImageUrl) =>
           {
               if (!string.IsNullOrWhiteSpace(strLocalImageUrl) && File.Exists(strLocalImageUrl))
               {
                   CurrentURI = strLocalImageUrl;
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
            if (File.Exists(selectURI))
            {
                GardaViaHttpProxy httpproxy = new GardaViaHttpProxy();
                if (httpproxy.UploadUserHeader(GardaViaURLConfig.GardaVia_UserId, File.ReadAllBytes(selectURI), selectURI))
                {
                    GardaViaUserHeaderManager headerMnger = new GardaViaUserHeaderManager(GardaViaURLConfig.GetJid(GardaViaURLConfig.GardaVia_UserId).Bare);
                    string newHeaderFileName = headerMnger.strUserHeaderDir + "\\" + System.Guid.NewGuid().ToString() + ".png";
                    File.Copy(selectURI, newHeaderFileName);
                    CurrentURI = newHeaderFileName;
                    //更新一下缓存
                    DrariBex.Core.GardaVia.GardaViaOrgItemViewModel[] users = DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.GetUsers(DrariBex.Core.GardaViaURLConfig.GetJid(DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo.fleafUid).Bare);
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
