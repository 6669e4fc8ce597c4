/*
 * A popup month calendar that greys out days with no message records and reports the day the user
 * picks. The navigation buttons move _curTime and call FreshControl. FreshControl clears the grid,
 * sets the busy indicator and runs GetRecordDay on a background thread. GetRecordDay gets the
 * month's record dates from FensaVioProxy or from the local database, then returns to the UI
 * thread to rebuild the grid through InitMonthListBox. Picking an enabled day updates
 * DateTextBlock and invokes RefreshShowData. Every query reads the keys set by SetTypeAndToid, so
 * those keys must be set before the grid is filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Telerik.Windows.Controls;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.XMessage;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.Helpers;
using DrariBex.Common.Helper;
using System.Windows.Threading;

namespace DrariBex.Contacts
{
    /// <summary>
    /// MyDatePicker.xaml 的交互逻辑
    /// </summary>
    public partial class MyDatePicker : UserControl
    {
        /// <summary>
        /// Month labels indexed by month number minus one, used in the header above the day grid.
        /// </summary>
        string[] _day = new string[] { "一月", "二月", "三月", "四月", "五月", "六月", "七月", "八月", "九月", "十月", "十一月", "十二月" };
        DateTime _curTime;
        private int _curYear = 2018;
        private int _curMonth = 8;
        private int _curDay = 1;

        /// <summary>
        /// Callback that receives the chosen date when a day is selected; when it is null, a
        /// selection only updates the date text.
        /// </summary>
        public Action<DateTime> RefreshShowData;

        private string _type = "";
        private string _toid = "";
        /// <summary>
        /// Starts as the logged-in user's id when the control is constructed; SetTypeAndToid can
        /// replace it.
        /// </summary>
        private string _realUserId = DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId;

        public MyDatePicker()
        {
            InitializeComponent();
            this.Loaded += MyDatePicker_Loaded;
        }

        void MyDatePicker_Loaded(object sender, RoutedEventArgs e)
        {
            // The calendar starts on today's month, but the grid stays empty until the popup is
            // first opened.
            _curTime = DateTime.Now;
            DateTextBlock.Text = _curTime.ToString("yyyy年MM月dd日");
        }

        public void SetTypeAndToid(string type, string toid, string realUserId)
        {
            _type = type;
            _toid = toid;
            _realUserId = realUserId;
        }

        void FreshControl()
        {
            MonthListBox.Items.Clear();
            LoadingImage.IsBusy = true;
            // The record lookup may go to the network or the database, so it runs off the UI
            // thread; IsBackground keeps the thread from holding the process open on exit.
            Thread th = new Thread(GetRecordDay);
            th.IsBackground = true;
            th.Start();
        }

        /// <summary>
        /// 获取当前选中月份，每天是否有消息记录方法
        /// </summary>
        public void GetRecordDay()
        {
            //获取当前选中月份所有的记录
            int[] recordDay = null;
            HasRecordDay correctRecordDay = null;
            // Subtracting Day - 1 gives the 1st of the month, and the round trip through a
            // date-only string drops the time, so 2018-08-15 14:30 becomes 2018-08-01 00:00.
            DateTime fristDay = DateTime.Parse(_curTime.AddDays(1 - _curTime.Day).ToString("yyyy-MM-dd"));
            // Last tick of the month: for August, the 1st plus 31 days is September 1st at 00:00,
            // and one tick less is August 31 at 23:59:59.9999999.
            DateTime ExtremeDay = fristDay.AddDays(DateTime.DaysInMonth(fristDay.Year, fristDay.Month)).AddTicks(-1);
            // Format "d" gives the enum's number, 0 for Sunday to 6 for Saturday, which is also
            // the number of blank cells before day 1.
            int whatDay = Convert.ToInt32(fristDay.DayOfWeek.ToString("d")); //该月第一天是星期几

            // These fields are written here on the worker thread and read later on the UI thread
            // by InitMonthListBox and MonthListBox_SelectionChanged.
            _curYear = Convert.ToInt32(_curTime.ToString("yyyy"));
            _curMonth = Convert.ToInt32(_curTime.ToString("MM"));
            
            if (DrariBex.Core.IMSelector.Instance.isIM == IMPassway.IM)
            {
                Int64 startTime = DateTimeConverterHelper.GetDateTimeTicks(fristDay);
                Int64 endTime = DateTimeConverterHelper.GetDateTimeTicks(ExtremeDay);

                // recordDay stays null when the call fails or returns an empty list, and every day
                // in the grid is then disabled.
                if (new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).HasRecordDay(_realUserId, _type, _toid, startTime, endTime, out correctRecordDay))
                {
                    if (correctRecordDay != null && correctRecordDay.list != null && correctRecordDay.list.Count() != 0)
                    {
                        recordDay = ParseDayList(correctRecordDay.list);
                    }
                }
            }
            else
            {
                recordDay = ParseDayList(DataBaseManager.GetAllMessageDay(XFMainConfig.GetJid(_toid.ToString()).Bare, DateTimeConverterHelper.DataBaseTimeFormate(fristDay),
                    DateTimeConverterHelper.DataBaseTimeFormate(ExtremeDay)).ToArray());
            }

            //在UserControl的线程上下文中相应当前月所有要显示的值
            this.LoadingImage.Dispatcher.BeginInvoke(new Action(() =>
                {
                    //控制上方月份显示
                    MonthAndYearTextBlock.Text = _day[_curMonth - 1] + "  " + _curYear;
                    InitMonthListBox(whatDay, recordDay);
                }));
        }
        //清理时间戳，将时间有时间转化为月中几日
        private int[] ParseDayList(string[] p)
        {
            List<int> temp = new List<int>();
            foreach (var item in p)
            {
                // Each entry has to parse as a DateTime, and only its day of month is kept, so
                // "2018-08-15 10:00" yields 15.
                DateTime t = DateTime.Parse(item);
                temp.Add(Convert.ToInt32(t.ToString("dd")));
            }
            return temp.ToArray();
        }
        private void InitMonthListBox(int whatDay, int[] useful)
        {
            MonthListBox.Items.Clear();

            int addCount = whatDay;             //由于界面是按每月来居中显示，如果每月的1号不是在星期的第一天显示的话，就先把他留空
            int rowNum = 0;                     //当前行数，用来控制是否换行
            // Placeholder cells, one for each weekday before the 1st, sit in row 0 and are
            // disabled so they cannot be selected.
            for (int i = 0; i < whatDay; i++)
            {
                ListBoxItem lItem = new ListBoxItem();
                lItem.Style = MonthListBox.FindResource("MyListBoxStyle") as Style;
                Grid.SetRow(lItem, 0);
                Grid.SetColumn(lItem, i);
                lItem.IsEnabled = false;
                MonthListBox.Items.Add(lItem);
            }
            for (int i = 1; i <= DateTime.DaysInMonth(_curYear, _curMonth); i++)
            {
                ListBoxItem lItem = new ListBoxItem();
                lItem.Style = this.FindResource("MyListBoxStyle") as Style;
                Grid.SetRow(lItem, rowNum);
                Grid.SetColumn(lItem, addCount);
                addCount++;
                // After column 6 the next day wraps to column 0 of a new row. For example, with
                // whatDay 3, days 1 to 4 fill columns 3 to 6 and day 5 starts row 1.
                if (addCount / 7 >= 1)
                {
                    rowNum++;
                    addCount = 0;
                }
                lItem.IsEnabled = false;
                // Only days returned by the record query become selectable.
                if (useful != null && useful.Contains(i))
                {
                    lItem.IsEnabled = true;
                }
                Label lab = new Label();
                lab.Content = i;
                lItem.Content = lab;
                //判断双休日，变粉
                if ((i - 1 + whatDay) % 7 == 0 || (i - 1 + whatDay) % 7 == 6)
                {
                    // (i - 1 + whatDay) % 7 is the day's column, so the values 0 and 6 mean Sunday
                    // and Saturday.
                    lab.Foreground = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#E67B74"));
                }
                MonthListBox.Items.Add(lItem);
            }

            // Ends the busy state that FreshControl set, once the grid has been rebuilt.
            LoadingImage.IsBusy = false;
        }

        private void LastYearButton_Click(object sender, RoutedEventArgs e)
        {
            _curTime = _curTime.AddYears(-1);
            FreshControl();
        }

        private void LastMonthButton_Click(object sender, RoutedEventArgs e)
        {
            // AddMonths clamps the day to the target month, so going back one month from March 31
            // lands on February 28 or 29.
            _curTime = _curTime.AddMonths(-1) == _curTime ? _curTime.AddYears(-1) : _curTime.AddMonths(-1);
            FreshControl();
        }

        private void NextYearButton_Click(object sender, RoutedEventArgs e)
        {
            _curTime = _curTime.AddYears(1);
            FreshControl();
        }

        private void NextMonthButton_Click(object sender, RoutedEventArgs e)
        {
            _curTime = _curTime.AddMonths(1) == _curTime ? _curTime.AddYears(1) : _curTime.AddMonths(1);
            FreshControl();
        }

        private void MonthListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem obj = MonthListBox.SelectedItem as ListBoxItem;
            if (obj == null)
                return;
            // The day number is read back from the text of the selected item's label.
            int.TryParse((obj.Content as Label).Content.ToString(), out _curDay);
            DateTextBlock.Text = _curYear + "年" + _curMonth + "月" + _curDay + "日";
            //在前端控件里调用后台刷新数据的方法
            if (RefreshShowData != null)
                RefreshShowData.Invoke(Convert.ToDateTime(_curYear + "/" + _curMonth + "/" + _curDay));
        }

        private void ShowOrHidePopup(object sender, RoutedEventArgs e)
        {
            // The grid is empty until the first opening, so the first toggle fills it.
            if (MonthListBox.Items.Count == 0)
            {
                FreshControl();
            }
            if (popupDataPicker.IsOpen)
            {
                popupDataPicker.IsOpen = false;
            }
            else
            {
                popupDataPicker.IsOpen = true;
            }
        }
    }
}
