/*
 * Shows work notices filtered to today, yesterday or the day before through three clickable tabs.
 * Each tab click sets the view model's SearchDate label and refreshes the data, then paints the
 * clicked tab with the highlight background and white text and resets the other two. Hover
 * handlers recolour a tab's text but skip any tab whose background already carries the highlight
 * colour, which keeps the selected tab white. Clicking a notice link marks it read and hands it to
 * the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DrariBex.Common;
using DrariBex.Contacts.ViewModel;

namespace DrariBex.Contacts
{
    public partial class WorkNoticeUserControl : UserControl
    {
        /// <summary>
        /// Last date chosen through ChangeNoticeDate; it holds the enum's default until a tab is
        /// first clicked.
        /// </summary>
        public NoticeDateType noticeDateType;
        private Color txtMouseEnterColor;
        private Color txtMouseLeaveColor;
        private Color bdClickColor;
        private SolidColorBrush txtNormalColorBrush;
        private SolidColorBrush txtClickColorBrush;
        private SolidColorBrush bdClickColorBrush;
        private SolidColorBrush bdNormalColorBrush;
        private SolidColorBrush txtMouseEnterColorBrush;
        private SolidColorBrush txtMouseLeaveColorBrush;

        public WorkNoticeUserControl()
        {
            InitializeComponent();
            // Each control creates its own view model; data is loaded on Loaded, not here.
            this.DataContext = new WorkNoticeViewModel();
            setColorAndBrush();
        }

        /// <summary>
        /// 加载初始数据
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var dataCtx = this.DataContext as WorkNoticeViewModel;
            if (dataCtx != null)
            {
                // Loaded can fire again whenever the control re-enters the visual tree, and
                // InitData runs each time.
                dataCtx.InitData();
            }
        }

        #region MyRegion
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var dataCtx = this.DataContext as WorkNoticeViewModel;
            Hyperlink hyperlink = sender as Hyperlink;
            if (hyperlink == null)
            {
                return;
            }
            if (dataCtx == null)
            {
                return;
            }
            // The notice comes from the link's own DataContext; links bound to anything else do
            // nothing, and IsRead is set before the view model handles the click.
            var model = hyperlink.DataContext as SchoolNotifyItemViewModel;
            if (model == null)
            {
                return;
            }
            model.IsRead = true;
            dataCtx.ClickNotifyLink(model);
        }

        /// <summary>
        /// 按今天、昨天、前天筛选通知
        /// </summary>
        private void ChangeNoticeDate(NoticeDateType type)
        {
            noticeDateType = type;
            var dataCtx = this.DataContext as WorkNoticeViewModel;
            if (dataCtx != null)
            {
                // Any value other than Today or Yesterday maps to the day-before label;
                // RefreshData runs after SearchDate is set so it sees the new label.
                dataCtx.SearchDate = type == NoticeDateType.Today ? "今天" : (type == NoticeDateType.Yesterday ? "昨天" : "前天");
                dataCtx.RefreshData();
            }
        }

        private void setColorAndBrush()
        {
            // Hover text uses the same blue as the selected tab's background.
            txtMouseEnterColor = (Color)ColorConverter.ConvertFromString("#FF519DFB");
            txtMouseLeaveColor = (Color)ColorConverter.ConvertFromString("#FF666666");
            bdClickColor = (Color)ColorConverter.ConvertFromString("#FF519DFB");
            txtNormalColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF666666"));
            txtClickColorBrush = Brushes.White;
            // An alpha of 1 keeps unselected tabs visually clear while a non-null brush still lets
            // the border receive mouse events, which a null background would not.
            bdNormalColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#01000000"));
            bdClickColorBrush = new SolidColorBrush(bdClickColor);
            txtMouseEnterColorBrush = new SolidColorBrush(txtMouseEnterColor);
            txtMouseLeaveColorBrush = new SolidColorBrush(txtMouseLeaveColor);
        }

        private void bdNotice_MouseEnter(object sender, MouseEventArgs e)
        {
            Border bdTmp = sender as Border;
            if (bdTmp != null)
            {
                var bdBrushTmp = bdTmp.Background as SolidColorBrush;

                // A tab whose background has the highlight colour is the selected one; returning
                // keeps its white text from being recoloured.
                if (bdBrushTmp != null && bdBrushTmp.Color == bdClickColor)
                {
                    return;
                }

                // The text block to recolour is chosen by the border's name string, so a border
                // with any other name gets no hover effect.
                if (bdTmp.Name == "bdNoticeOfToday")
                {
                    txtNoticeOfToday.Foreground = txtMouseEnterColorBrush;
                }
                else if (bdTmp.Name == "bdNoticeOfYesterday")
                {
                    txtNoticeOfYesterday.Foreground = txtMouseEnterColorBrush;
                }
                else if (bdTmp.Name == "bdNoticeOfDayBeforeYesterday")
                {
                    txtNoticeOfDayBeforeYesterday.Foreground = txtMouseEnterColorBrush;
                }
            }
        }
        private void bdNotice_MouseLeave(object sender, MouseEventArgs e)
        {
            Border bdTmp = sender as Border;
            if (bdTmp != null)
            {
                var bdBrushTmp = bdTmp.Background as SolidColorBrush;

                // Same check as on enter, so leaving the selected tab keeps its white text.
                if (bdBrushTmp != null && bdBrushTmp.Color == bdClickColor)
                {
                    return;
                }

                if (bdTmp.Name == "bdNoticeOfToday")
                {
                    txtNoticeOfToday.Foreground = txtMouseLeaveColorBrush;
                }
                else if (bdTmp.Name == "bdNoticeOfYesterday")
                {
                    txtNoticeOfYesterday.Foreground = txtMouseLeaveColorBrush;
                }
                else if (bdTmp.Name == "bdNoticeOfDayBeforeYesterday")
                {
                    txtNoticeOfDayBeforeYesterday.Foreground = txtMouseLeaveColorBrush;
                }
            }
        }
        private void bdNoticeOfToday_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The filter changes before the visuals; the three click handlers differ only in which
            // tab gets the highlight brushes.
            ChangeNoticeDate(NoticeDateType.Today);
            bdNoticeOfToday.Background = bdClickColorBrush;
            bdNoticeOfYesterday.Background = bdNormalColorBrush;
            bdNoticeOfDayBeforeYesterday.Background = bdNormalColorBrush;
            txtNoticeOfToday.Foreground = txtClickColorBrush;
            txtNoticeOfYesterday.Foreground = txtNormalColorBrush;
            txtNoticeOfDayBeforeYesterday.Foreground = txtNormalColorBrush;
        }
        private void bdNoticeOfYesterday_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ChangeNoticeDate(NoticeDateType.Yesterday);
            bdNoticeOfToday.Background = bdNormalColorBrush;
            bdNoticeOfYesterday.Background = bdClickColorBrush;
            bdNoticeOfDayBeforeYesterday.Background = bdNormalColorBrush;
            txtNoticeOfToday.Foreground = txtNormalColorBrush;
            txtNoticeOfYesterday.Foreground = txtClickColorBrush;
            txtNoticeOfDayBeforeYesterday.Foreground = txtNormalColorBrush;
        }
        private void bdNoticeOfDayBeforeYesterday_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ChangeNoticeDate(NoticeDateType.TheDayBeforeYesterday);
            bdNoticeOfToday.Background = bdNormalColorBrush;
            bdNoticeOfYesterday.Background = bdNormalColorBrush;
            bdNoticeOfDayBeforeYesterday.Background = bdClickColorBrush;
            txtNoticeOfToday.Foreground = txtNormalColorBrush;
            txtNoticeOfYesterday.Foreground = txtNormalColorBrush;
            txtNoticeOfDayBeforeYesterday.Foreground = txtClickColorBrush;
        } 
        #endregion
    }
}
