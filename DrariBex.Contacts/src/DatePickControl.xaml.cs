/*
 * Shows a calendar in a popup and reports its choices through three events. It raises the full
 * selection when OK is pressed, the first selected date whenever the selection changes, and the
 * displayed date when the calendar moves to another month. Each handler raises its event only when
 * it has subscribers, and the control itself opens the popup and closes it on Cancel.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DrariBex.Common;
using DrariBex.Contacts.ViewModel;

namespace DrariBex.Contacts
{
    public partial class DatePickControl : UserControl
    {
        public event Action<ObservableCollection<DateTime>> SyncMessageFromServer;
        public event Action<DateTime> RefreshShowData;
        public event Action<DateTime> RefreshCalenderShowData;
        public DatePickControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the selected dates into a new collection, so subscribers get a snapshot that
        /// later calendar clicks do not change; the popup stays open.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.myCalender.SelectedDates != null)
            {
                ObservableCollection<DateTime> newCollection = new ObservableCollection<DateTime>();
                foreach (var sitem in this.myCalender.SelectedDates)
                {
                    newCollection.Add(sitem);
                }
                if (this.SyncMessageFromServer != null)
                {
                    SyncMessageFromServer(newCollection);
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.popupDataPicker.IsOpen = false;
        }

        private void myCalender_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The calendar keeps mouse capture after a click, so the next click on another
            // control, such as OK, would only release it; releasing it here lets that click work
            // at once.
            if (Mouse.Captured is CalendarItem)
            {
                Mouse.Capture(null);
            }
        }

        private void myCalender_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.myCalender.SelectedDates != null && this.myCalender.SelectedDates.Count > 0)
            {
                if (this.RefreshShowData != null)
                {
                    // Only the first date of a multiple selection is reported.
                    this.RefreshShowData(this.myCalender.SelectedDates[0]);
                }
            }
        }
        private DateTime oldDisplayDate = new DateTime(1970, 1, 1);
        private void myCalender_DisplayDateChanged(object sender, CalendarDateChangedEventArgs e)
        {
            // A change whose year and month equal those of oldDisplayDate, which starts at January
            // 1970, is ignored; any other display change is reported.
            if (oldDisplayDate.Year == myCalender.DisplayDate.Year && oldDisplayDate.Month == myCalender.DisplayDate.Month)
            { return; }
            if (this.RefreshCalenderShowData != null)
            {
                this.RefreshCalenderShowData(myCalender.DisplayDate);
            }
        }

        private void btnDate_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.popupDataPicker.IsOpen = true;
        }
    }
}
