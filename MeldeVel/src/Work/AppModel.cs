/*
 * Bindable state of the app platform view. It holds the categories currently shown, a full list
 * that search filters from, and the visibility of the no-results tip.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using GalaSoft.MvvmLight;

namespace MeldeVel.Work
{
    /// <summary>
    /// 应用平台（全部应用按分类）
    /// </summary>
    public class AppModel : ViewModelBase
    {
        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Replacing the whole collection raises AllAppTypeItems, so bindings switch to the new
        /// instance; changes made inside the collection do not go through this setter.
        /// </summary>
        private ObservableCollection<AppTypeModel> allAppTypeItems = new ObservableCollection<AppTypeModel>();
        public ObservableCollection<AppTypeModel> AllAppTypeItems
        {
            get { return allAppTypeItems; }
            set
            {
                allAppTypeItems = value;
                RaisePropertyChanged("AllAppTypeItems");
            }
        }

        /// <summary>
        /// 全部分类（搜索时从中筛选）
        /// </summary>
        public List<AppTypeModel> AllAppTypeItemsBak { get; set; } = new List<AppTypeModel>();

        /// <summary>
        /// Starts collapsed; nothing in this class changes it.
        /// </summary>
        private Visibility noAppTipVisibility = Visibility.Collapsed;
        /// <summary>
        /// “没有找到应用”提示
        /// </summary>
        public Visibility NoAppTipVisibility
        {
            get { return noAppTipVisibility; }
            set
            {
                noAppTipVisibility = value;
                RaisePropertyChanged("NoAppTipVisibility");
            }
        }
    }
}
