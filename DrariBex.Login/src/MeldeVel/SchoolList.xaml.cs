/*
 * Code-behind for the school chooser: it binds the view to the shared SchoolListViewModel and
 * passes user actions to it. One tab shows searchable server results and the other a box for
 * typing a server address. The active tab is the one whose border has a bottom thickness of 2, and
 * the choose button picks from whichever grid is visible. Page changes in the pager control lead
 * to RefreshSchoolList.
 */
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using DrariBex.Core.Config;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Effects;
using DrariBex.Common;
using DrariBex.Core.XMessage;
using DrariBex.Core;
using DrariBex.Login.ViewModel;

namespace MeldeVel
{
    /// <summary>
    /// SchoolList.xaml 的交互逻辑
    /// </summary>
    public partial class SchoolList : UserControl
    {
        public SchoolList()
        {
            InitializeComponent();
            // Because the view model is the shared instance, CusSchool and the current results
            // carry over to every new instance of this control.
            this.DataContext = SchoolListViewModel.SchoolVM;

            // Each page change in the pager reaches RefreshSchoolList with the new index as its
            // page number.
            this.datapagectrl.PageIndexChanged += datapagectrl_PageIndexChanged;
        }

        void datapagectrl_PageIndexChanged(int obj) {
            SchoolListViewModel.SchoolVM.RefreshSchoolList(obj);
        }

        /// <summary>
        /// Shared handler for both tab borders: the sender decides the tab, and any sender other
        /// than bdSelSchoolList is treated as the address tab.
        /// </summary>
        private void bdSelSchoolList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var boder = sender as Border;
            if (boder == this.bdSelSchoolList)
            {
                var thick = boder.BorderThickness;
                // A bottom border of 2 marks the tab that is already active, so clicking it again
                // does nothing.
                if (thick.Bottom == 2.0)
                {
                    return;
                }
                this.bdSelSchoolList.BorderThickness = new Thickness(0, 0, 0, 2);
                this.bdSelSchoolList.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4D93F5"));
                this.txtSelSchoolList.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4D93F5"));
                this.bdCusSchool.BorderThickness = new Thickness(0);
                this.bdCusSchool.BorderBrush = Brushes.Transparent;
                this.txtCusSchool.Foreground = Brushes.Black;

                // btnSelSchool_Click later checks which grid is visible to decide which input to
                // use.
                this.grdschlst.Visibility = Visibility.Visible;
                this.grdschip.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (bdCusSchool.BorderThickness.Bottom == 2.0)
                {
                    return;
                }

                this.bdCusSchool.BorderThickness = new Thickness(0, 0, 0, 2);
                this.bdCusSchool.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4D93F5"));
                this.txtCusSchool.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4D93F5"));

                this.bdSelSchoolList.BorderThickness = new Thickness(0);
                this.bdSelSchoolList.BorderBrush = Brushes.Transparent;
                this.txtSelSchoolList.Foreground = Brushes.Black;

                this.grdschlst.Visibility = Visibility.Collapsed;
                this.grdschip.Visibility = Visibility.Visible;
            }


        }

        private void btnSelSchool_Click(object sender, RoutedEventArgs e)
        {
            // With the list grid visible, the selected row is chosen; otherwise the typed text
            // becomes the entry. Nothing happens if no row is selected or the text is blank.
            if (grdschlst.Visibility == Visibility.Visible)
            {
                var schitem = lstSchool.SelectedItem as SchoolItem;
                if (schitem != null)
                {
                    //保存当前选择的学校
                    SchoolListViewModel.SchoolVM.SelectSchool(schitem);
                }
                                
            }
            else {
                // The typed text is used as both school name and IP, with port "80" and the
                // default PTVersion value, while server name and school id stay empty.
                string strip = this.inputIpText.Text;
                if (!string.IsNullOrWhiteSpace(strip)) {
                    //保存当前选择的学校
                    SchoolItem schitem = new SchoolItem("", strip, "", strip, "80", "cloudlexueserver");
                    SchoolListViewModel.SchoolVM.SelectSchool(schitem);
                }
            }
        }

       

        private void searchText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Pressing Enter in the search box does the same as the search button.
                SchoolListViewModel.SchoolVM.SearchSchoolList(this.searchText.Text);
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            SchoolListViewModel.SchoolVM.SearchSchoolList(this.searchText.Text);
        }

        private void ListBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Pressing Enter on the list chooses the selected row, as the choose button does
                // on the list tab.
                var schitem = lstSchool.SelectedItem as SchoolItem;
                if (schitem != null)
                {                    
                    //保存当前选择的学校
                    SchoolListViewModel.SchoolVM.SelectSchool(schitem);
                }
            }
        }

        private void inputIpText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Pressing Enter in the address box builds the same entry as the choose button
                // does on the address tab.
                string strip = this.inputIpText.Text;
                if (!string.IsNullOrWhiteSpace(strip))
                {
                    //保存当前选择的学校
                    SchoolItem schitem = new SchoolItem("", strip, "", strip, "80", "cloudlexueserver");
                    SchoolListViewModel.SchoolVM.SelectSchool(schitem);
                }
            }
        }

        void radpager_PageIndexChanged(object sender, PageIndexChangedEventArgs e)
        {
           
        }

       

        private void txtBack_Click(object sender, RoutedEventArgs e)
        {            
            // Returns to the login view without changing or saving the chosen school.
            XMessageManager.MessageMnger.SendMsg_ChangedMainView((int)LoginMainViewState.CVS_LOGIN);
        }
    }

    
}
