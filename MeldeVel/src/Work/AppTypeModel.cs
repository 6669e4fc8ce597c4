/*
 * Bindable category of apps. It holds its items, its expand and visibility state, and references
 * to the controls that show it in edit mode. Code that changes the items calls CallChanged, which
 * re-raises AppItems and then fires ItemsDataChanged; ClearHandle drops all those listeners at
 * once.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using MeldeVel.Work.DragView;

namespace MeldeVel.Work
{
    /// <summary>
    /// 应用分类（如“系统应用”“我的应用”）
    /// </summary>
    public class AppTypeModel : ViewModelBase
    {
        public AppTypeModel(MoreAppViewModel parent)
        {
            ParentVM = parent;
        }

        public MoreAppViewModel ParentVM { get; set; }

        public string AppTypeId { get; set; }

        public string AppTypeName { get; set; }

        /// <summary>
        /// 编辑状态下显示的名称
        /// </summary>
        public string AppTypeEditName { get; set; }

        public int Sort { get; set; }

        public bool IsSysApp { get; set; }

        /// <summary>
        /// "1" 表示默认分类
        /// </summary>
        public string IsDefaultFolder { get; set; }

        /// <summary>
        /// 默认分类不能删除
        /// </summary>
        public bool AllowDel
        {
            // Only the exact string "1" blocks deletion; null, empty or any other value allows it.
            get { return IsDefaultFolder != "1"; }
        }

        /// <summary>
        /// Categories start expanded.
        /// </summary>
        private bool isExpand = true;
        public bool IsExpand
        {
            get { return isExpand; }
            set
            {
                isExpand = value;
                RaisePropertyChanged("IsExpand");
            }
        }

        private ObservableCollection<AppItemModel> appItems = new ObservableCollection<AppItemModel>();
        public ObservableCollection<AppItemModel> AppItems
        {
            get { return appItems; }
            // Adding or removing items changes the collection in place; this setter runs only when
            // the whole collection is replaced.
            set
            {
                appItems = value;
                RaisePropertyChanged("AppItems");
            }
        }

        private Visibility panelVisibility = Visibility.Visible;
        public Visibility PanelVisibility
        {
            get { return panelVisibility; }
            set
            {
                panelVisibility = value;
                RaisePropertyChanged("PanelVisibility");
            }
        }

        /// <summary>
        /// 编辑状态下显示本分类的面板
        /// </summary>
        public ItemEditPanelForDx PanelControlDx { get; set; }

        public Grid PanelRoot { get; set; }

        public ScrollViewer ScvRootScroll { get; set; }

        /// <summary>
        /// 分类中的应用变了
        /// </summary>
        public event Action ItemsDataChanged;

        public void ClearHandle()
        {
            // Setting the event to null detaches every subscriber, so a later CallChanged only
            // raises the property change.
            ItemsDataChanged = null;
        }

        /// <summary>
        /// 通知分类中的应用已改变
        /// </summary>
        public void CallChanged()
        {
            // Raised even when the collection instance is unchanged, so bindings re-read AppItems
            // before ItemsDataChanged subscribers run.
            RaisePropertyChanged("AppItems");
            if (ItemsDataChanged != null)
            {
                ItemsDataChanged();
            }
        }
    }
}
