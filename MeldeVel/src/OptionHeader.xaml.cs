/*
 * Header bar of the main window: checking one of its radio-button tabs raises TabSelected with
 * that button's Tag, and the quick-link button refreshes and opens a popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DrariBex.CustomizationReourses;

namespace MeldeVel
{
    /// <summary>
    /// 主界面的页签：会话、联系人、应用；右侧为互动空间（学校 lorsaren）和快速链接
    /// </summary>
    public partial class OptionHeader : UserControl
    {
        /// <summary>
        /// 选中页签（"huihua"、"contact"、"app"）
        /// </summary>
        public event Action<string> TabSelected;

        public OptionHeader()
        {
            InitializeComponent();
            //互动空间只有学校 lorsaren 有
            if (SettingsFactory.CurrentSettings.SchoolNo == "lorsaren")
            {
                lorsarenWebHome.Visibility = Visibility.Visible;
            }
        }

        private void Tab_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            // Nothing is raised when the sender is not a RadioButton or nobody subscribes; a Tag
            // that is not a string is passed on as null.
            if (rb != null && TabSelected != null)
            {
                TabSelected(rb.Tag as string);
            }
        }

        private void btnQuickLink_Click(object sender, RoutedEventArgs e)
        {
            // Init runs before every opening so the popup shows current data.
            quickLinkPopup.Init();
            quickLinkPopup.IsOpen = true;
        }
    }
}
