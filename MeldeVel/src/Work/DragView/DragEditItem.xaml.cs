/*
 * Represents one app tile in the editable panel and links itself to its AppItemModel both ways, as
 * DataContext and through vm.ItemControl. Deleting asks for confirmation and then calls the remote
 * app-list service with "remove". Only when the service succeeds does it log the event, clear
 * IsAdded and ask the owning ItemEditPanelForDx, reached through ParentVM.PanelControlDx, to drop
 * the tile from the view and the model. Pressing the icon forwards system apps to the top-level
 * view model's AppItemClick.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DrariBex.Common.TipWindow;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;
using LoggerHelper;

namespace MeldeVel.Work.DragView
{
    /// <summary>
    /// Interaction logic for DragEditItem.xaml
    /// </summary>
    public partial class DragEditItem : UserControl
    {
        /// <summary>
        /// Public handle to the XAML image imgDragReck, copied in the constructor so code outside
        /// the control can reach it.
        /// </summary>
        public Image ImgDragReck;

        public AppItemModel vm;

        public DragEditItem(AppItemModel vm)
        {
            InitializeComponent();
            this.vm = vm;
            this.DataContext = vm;
            vm.ItemControl = this;
            ImgDragReck = imgDragReck;

            // Temporary items are Hidden rather than Collapsed, so they cannot be seen but still
            // keep their slot in the layout.
            if (vm.IsTemp)
            {
                this.Visibility = Visibility.Hidden;
            }
        }

        private void btnDelApp_Click(object sender, RoutedEventArgs e)
        {
            Window tip = new TipAlert(MessageBoxState.MsgOKCancle, "确定要删除该应用吗?",Application.Current.MainWindow);
            tip.ShowDialog();
            bool?dialogResult = tip.DialogResult;
            if (dialogResult == true)
            {
                List<string> appItems = new List<string>();

                if (vm.ParentVM.IsDefaultFolder == "1")
                {
                    foreach (var item in vm.ParentVM.AppItems)
                    {
                        appItems.Add(item.AppId);
                    }
                    appItems.Remove(vm.AppId);
                }
                var drariBexProxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);

                OperateData operateData;


                // The view changes only when the service reports success; on failure the tile
                // stays in place and an error tip is shown instead.
                if (drariBexProxy.OperateAppList(vm.AppId, "remove", out operateData))
                {
                    if (LoggerHelper.BigDataLogger.LoggerInstance.CheckIfNeedLog(LoggerHelper.EventIds.DeleteAppItem))
                    {
                        string logData = LoggerHelper.BigDataLogger.LoggerInstance.GetAppGroupIdData(vm.ParentVM.AppTypeId);
                        LoggerHelper.BigDataLogger.LoggerInstance.DoLog(LoggerHelper.EventIds.DeleteAppItem, LoggerHelper.ModuleIds.AppModule, logData, vm.AppId, LoggerHelper.ObjectTypes.AppId);
                    }
                    vm.IsAdded = false;
                    // RemoveDragItem takes the tile out of the panel, out of the type's AppItems
                    // and out of the parent's AllMyItems in one call.
                    vm.ParentVM.PanelControlDx.RemoveDragItem(this);
                }
                else
                {
                    Window failTip = new TipAlert(MessageBoxState.MsgOK, "删除应用失败，请稍后再试", Application.Current.MainWindow);
                    failTip.ShowDialog();
                }
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var image = sender as Image;
            if (image != null)
            {
                var var = image.DataContext as AppItemModel;
                // Only system apps respond here, and only when the item's grandparent view model
                // exists to handle AppItemClick.
                if (var != null && var.ParentVM.ParentVM != null && var.IsSysApp)
                {
                    var.ParentVM.ParentVM.AppItemClick(var);
                }
            }
        }
    }
}
