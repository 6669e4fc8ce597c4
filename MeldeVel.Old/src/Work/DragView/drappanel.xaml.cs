/*
 * Hosts the app-list panel. It switches the item template of itemsctrlMyApp among normal, edit and
 * Dx layouts. On load it hands its root grid and scroll viewer to the MoreAppViewModel it is bound
 * to.
 */
namespace MeldeVel.Work.DragView
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DrapPanel.xaml
    /// </summary>
    public partial class DrapPanel : UserControl
    {
        /// <summary>
        /// Set in the Loaded handler; stays null when the DataContext is not a MoreAppViewModel.
        /// </summary>
        public MoreAppViewModel vm;

        public DrapPanel()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 设置编辑模式
        /// </summary>
        /// <param name="isEdit"></param>
        public void ChangeTemplate(bool isEdit)
        {
            // TryFindResource returns null for a missing key, and the current template is then
            // kept instead of being cleared.
            if (isEdit)
            {
                DataTemplate t = this.TryFindResource("dtMyAppTypeEdit") as DataTemplate;
                if (t != null)
                {
                    itemsctrlMyApp.ItemTemplate = t;
                }
            }
            else
            {
                DataTemplate t = this.TryFindResource("dtMyAppType") as DataTemplate;
                if (t != null)
                {
                    itemsctrlMyApp.ItemTemplate = t;
                }
            }
        }

        public void ChangeTemplateDx()
        {
            DataTemplate t = this.TryFindResource("dtMyAppTypeDx") as DataTemplate;
            if (t != null)
            {
                itemsctrlMyApp.ItemTemplate = t;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree; each run re-reads
            // the DataContext.
            vm = this.DataContext as MoreAppViewModel;
            if (vm != null)
            {
                vm.PanelRoot = this.griRootPanel;
                vm.ScvRootScroll = scvRootScroll;
            }
        }
    }
}
