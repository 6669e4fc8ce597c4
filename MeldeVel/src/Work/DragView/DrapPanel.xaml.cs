/*
 * Hosts the app type list and hands its root grid and scroll viewer to the MoreAppViewModel found
 * in DataContext once it has loaded.
 */
using System.Windows.Controls;
using System.Windows;

namespace MeldeVel.Work.DragView
{
    /// <summary>
    /// Interaction logic for DrapPanel.xaml
    /// </summary>
    public partial class DrapPanel : UserControl
    {
        public DrapPanel()
        {
            InitializeComponent();
        }

        public MoreAppViewModel vm;

        /// <summary>
        /// Swaps the item template between the edit and the normal resource; if the resource is not
        /// found the current template is kept.
        /// </summary>
        public void ChangeTemplate(bool isEdit)
        {
            if (isEdit)
            {
                DataTemplate editDt = TryFindResource("dtMyAppTypeEdit") as DataTemplate;
                if (editDt != null)
                {
                    itemsctrlMyApp.ItemTemplate = editDt;
                }
            }
            else
            {
                DataTemplate normalDT = TryFindResource("dtMyAppType") as DataTemplate;
                if (normalDT != null)
                {
                    itemsctrlMyApp.ItemTemplate = normalDT;
                }
            }
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The references are handed over only at load time, so DataContext must already be a
            // MoreAppViewModel by then.
            vm = DataContext as MoreAppViewModel;
            if (vm != null)
            {
                vm.PanelRoot = griRootPanel;
                vm.ScvRootScroll = scvRootScroll;
            }
        }
    }
}
