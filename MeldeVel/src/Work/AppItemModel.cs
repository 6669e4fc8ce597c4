/*
 * Bindable model of one app as shown on the app panel, in My Apps and in quick links. Properties
 * the UI watches raise PropertyChanged in their setters, while plain auto-properties hold data set
 * when the item is built. The download, unzip and install flags are driven by
 * AppDownLoadStoreViewModel and AppInsrallStoreViewModel. AppType decides how the app is opened
 * and, for 3 and 5, whether a zip or an exe is downloaded.
 */
using GalaSoft.MvvmLight;
using DrariBex.Core.Data;
using DrariBex.Core.Helpers;
using MeldeVel.Work.DragView;

namespace MeldeVel.Work
{
    /// <summary>
    /// 一个应用（应用面板、我的应用、快速链接）
    /// </summary>
    public class AppItemModel : ViewModelBase
    {
        /// <summary>
        /// 应用所属：学校应用、云应用
        /// </summary>
        public enum TYPE_AREA
        {
            /// <summary>
            /// AreaType stores these as ints: SCHOOL is 0 and CLOUD is 1.
            /// </summary>
            SCHOOL,
            CLOUD
        }

        /// <summary>
        /// Items built this way belong to a category; the store-item constructor leaves ParentVM
        /// null.
        /// </summary>
        public AppItemModel(AppTypeModel parent)
        {
            ParentVM = parent;
        }

        /// <summary>
        /// 快速链接（收藏的应用）
        /// </summary>
        public AppItemModel(AppStoreItem storeItem)
        {
            AppId = storeItem.Id;
            AppName = storeItem.Name;
            AppUrl = storeItem.Url;
            AppIcon = storeItem.Icon;
            // Quick links always open as web pages; version, size, area and the flags stay at
            // their defaults.
            AppType = 1;
        }

        /// <summary>
        /// 所在的应用分类
        /// </summary>
        public AppTypeModel ParentVM { get; set; }

        /// <summary>
        /// 编辑状态下显示它的控件
        /// </summary>
        public DragEditItem ItemControl { get; set; }

        public string AppId { get; set; }

        private string appName;
        public string AppName
        {
            get { return appName; }
            set
            {
                appName = value;
                RaisePropertyChanged("AppName");
            }
        }

        /// <summary>
        /// 应用名称的拼音（搜索用）
        /// </summary>
        public string Pinyin
        {
            // Computed on every read and never raised on its own, so a rename notifies AppName but
            // not Pinyin; a null or empty name gives null.
            get { return string.IsNullOrEmpty(AppName) ? null : ChineseCharHelper.GetPinyin(AppName); }
        }

        private string appIcon;
        public string AppIcon
        {
            get { return appIcon; }
            set
            {
                appIcon = value;
                RaisePropertyChanged("AppIcon");
            }
        }

        /// <summary>
        /// 图标（搜索结果中显示）
        /// </summary>
        public string HeaderURI
        {
            // Same value as AppIcon, under the name that search results bind to; it has no change
            // notification of its own.
            get { return AppIcon; }
        }

        public string AppUrl { get; set; }

        /// <summary>
        /// 打开方式：1 网页，2 客户端内页面，3 下载后直接运行，5 下载后安装
        /// </summary>
        public int AppType { get; set; }

        /// <summary>
        /// TYPE_AREA
        /// </summary>
        public int AreaType { get; set; }

        public string AppSize { get; set; }

        /// <summary>
        /// The download code turns this into the version folder name by dropping 'v'.
        /// </summary>
        public string AppVer { get; set; }

        /// <summary>
        /// 可执行文件名
        /// </summary>
        public string AppExeName { get; set; }

        /// <summary>
        /// 安装路径所在的注册表项（键\值名）
        /// </summary>
        public string AppPath { get; set; }

        public bool IsSysApp { get; set; }

        /// <summary>
        /// 所在的默认分类（与 AppTypeModel.IsDefaultFolder 对应）
        /// </summary>
        public int IsDefault { get; set; }

        /// <summary>
        /// 占位项（拖动时）
        /// </summary>
        public bool IsTemp { get; set; }

        private bool isExpire;
        public bool IsExpire
        {
            get { return isExpire; }
            set
            {
                isExpire = value;
                RaisePropertyChanged("IsExpire");
            }
        }

        private bool isAdded;
        /// <summary>
        /// 已添加到我的应用
        /// </summary>
        public bool IsAdded
        {
            get { return isAdded; }
            set
            {
                isAdded = value;
                RaisePropertyChanged("IsAdded");
            }
        }

        private string appCurrentSize;
        /// <summary>
        /// 已下载的大小
        /// </summary>
        public string AppCurrentSize
        {
            get { return appCurrentSize; }
            set
            {
                // Set by the download progress handler as a plain number string, e.g. "20480".
                appCurrentSize = value;
                RaisePropertyChanged("AppCurrentSize");
            }
        }

        private bool isDownLoading;
        public bool IsDownLoading
        {
            get { return isDownLoading; }
            set
            {
                // True from StartDownLoad until the transfer completes or StopDownLoad is called.
                isDownLoading = value;
                RaisePropertyChanged("IsDownLoading");
            }
        }

        private bool isUnZip;
        /// <summary>
        /// 正在解压
        /// </summary>
        public bool IsUnZip
        {
            get { return isUnZip; }
            set
            {
                // Set while the zip of an AppType 3 app is being extracted on a background thread,
                // and cleared even if extraction fails.
                isUnZip = value;
                RaisePropertyChanged("IsUnZip");
            }
        }

        private bool isInstalling;
        public bool IsInstalling
        {
            get { return isInstalling; }
            set
            {
                // Stays true while the installer process runs; cleared when it exits or cannot be
                // started.
                isInstalling = value;
                RaisePropertyChanged("IsInstalling");
            }
        }
    }
}
