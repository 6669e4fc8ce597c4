/*
 * A window that loads a share's details and receivers on a thread-pool thread. It sorts the
 * receivers into four fixed groups, fills in an empty remark with placeholder text, then binds the
 * result as the DataContext on the UI thread. Two InitData overloads do the same work. One starts
 * from an item model and works out file versus folder; the other takes a bare id and always
 * queries it as a file. Pressing on the border drags the window, and the close button ends the
 * dialog with a true result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DrariBex.Core.Data;
using System.Threading;
using DrariBex.Core.FensaVio.Proxy;

namespace DrariBex.SkyDrive.View
{
    /// <summary>
    /// Recever.xaml 的交互逻辑
    /// </summary>
    public partial class Recever : Window
    {
        public Recever()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DragMove is valid only while the left button is down, so the check stops it being called
        /// on any other press.
        /// </summary>
        private void Border_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            if ( e.LeftButton == MouseButtonState.Pressed )
            {
                DragMove();
            }
        }

        /// <summary>
        /// The model is handed to the pool work item as its state object and cast back inside, so
        /// the network call never blocks the UI thread.
        /// </summary>
        public void InitData(DrariBex.SkyDrive.Core.ItemModel model)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback((object obj) =>
            {
                ReceivePersion data = null;
                DrariBex.SkyDrive.Core.ItemModel item = obj as DrariBex.SkyDrive.Core.ItemModel;

                // Only the Folder type clears this flag; every other type is sent to the service
                // as a file.
                bool isFile = true;

                if (item.FileOrFolderType == DrariBex.SkyDrive.Core.FileOrFolderType.Folder)
                {
                    isFile = false;
                }

                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
                // SharedDetails fills data through the out parameter. If it stays null, the whole
                // block is skipped and the DataContext keeps its previous value.
                proxy.SharedDetails(item.Id.ToString(),isFile, out data);

                if (data != null)
                {
                    if (data.receivePersonList != null && data.receivePersonList.Length != 0)
                    {
                        // The flags are compared as the strings "1" and "0". Groups come in this
                        // order: downloaded and kept, downloaded and deleted, not downloaded and
                        // kept, not downloaded and deleted. For example, Bo (0,0), Al (1,1) and Cy
                        // (1,0) end up as Cy, Al, Bo. Entries with any other flag value match no
                        // group and are dropped.
                        var listInNetDownLoaded = data.receivePersonList.Where(source => source.downLoadState == "1" && source.deleted == "0");
                        var listDeleteInNetDownLoaded = data.receivePersonList.Where(source => source.downLoadState == "1" && source.deleted == "1");

                        var listNotNetDownLoaded = data.receivePersonList.Where(source => source.downLoadState == "0" && source.deleted == "0");
                        var listDeleteNotNetDownLoaded = data.receivePersonList.Where(source => source.downLoadState == "0" && source.deleted == "1");

                        List<ReceivePersionItem> list = new List<ReceivePersionItem>();

                        if (listInNetDownLoaded != null && listInNetDownLoaded.Count() != 0)
                        {
                            // Within each group, receivers are ordered by name.
                            list.AddRange(listInNetDownLoaded.OrderBy(source => source.name)); 
                        }

                        if (listDeleteInNetDownLoaded != null && listDeleteInNetDownLoaded.Count() != 0)
                        {
                            list.AddRange(listDeleteInNetDownLoaded.OrderBy(source => source.name));
                        }

                        if (listNotNetDownLoaded != null && listNotNetDownLoaded.Count() != 0)
                        {
                            list.AddRange(listNotNetDownLoaded.OrderBy(source => source.name));
                        }

                        if (listDeleteNotNetDownLoaded != null && listDeleteNotNetDownLoaded.Count() != 0)
                        {
                            list.AddRange(listDeleteNotNetDownLoaded.OrderBy(source => source.name));
                        }

                        // The array is replaced before binding, so the view sees only the
                        // regrouped list.
                        data.receivePersonList = list.ToArray();
                    }

                    // A null, empty or whitespace remark is shown as a placeholder meaning the
                    // sharer left no message.
                    if (string.IsNullOrWhiteSpace(data.remark))
                    {
                        data.remark = "<分享人没有留言>";
                    }

                    // The DataContext must be set on the UI thread. BeginInvoke queues the
                    // assignment and does not wait for it.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.DataContext = data;
                    }));
                }
            }), model);
        }

        /// <summary>
        /// The id comes back as the state object through ToString. The call always passes isFile as
        /// true, and the grouping and placeholder steps are the same as in the model overload.
        /// </summary>
        public void InitData(string id)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback((object obj) =>
            {
                ReceivePersion data = null;
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
                proxy.SharedDetails(obj.ToString(), true, out data);

                if (data != null)
                {
                    if (data.receivePersonList != null && data.receivePersonList.Length != 0)
                    {
                        var listInNetDownLoaded = data.receivePersonList.Where(source => source.downLoadState == "1" && source.deleted == "0");
                        var listDeleteInNetDownLoaded = data.receivePersonList.Where(source => source.downLoadState == "1" && source.deleted == "1");

                        var listNotNetDownLoaded = data.receivePersonList.Where(source => source.downLoadState == "0" && source.deleted == "0");
                        var listDeleteNotNetDownLoaded = data.receivePersonList.Where(source => source.downLoadState == "0" && source.deleted == "1");

                        List<ReceivePersionItem> list = new List<ReceivePersionItem>();

                        if (listInNetDownLoaded != null && listInNetDownLoaded.Count() != 0)
                        {
                            list.AddRange(listInNetDownLoaded.OrderBy(source => source.name));
                        }

                        if (listDeleteInNetDownLoaded != null && listDeleteInNetDownLoaded.Count() != 0)
                        {
                            list.AddRange(listDeleteInNetDownLoaded.OrderBy(source => source.name));
                        }

                        if (listNotNetDownLoaded != null && listNotNetDownLoaded.Count() != 0)
                        {
                            list.AddRange(listNotNetDownLoaded.OrderBy(source => source.name));
                        }

                        if (listDeleteNotNetDownLoaded != null && listDeleteNotNetDownLoaded.Count() != 0)
                        {
                            list.AddRange(listDeleteNotNetDownLoaded.OrderBy(source => source.name));
                        }

                        data.receivePersonList = list.ToArray();
                    }

                    if (string.IsNullOrWhiteSpace(data.remark))
                    {
                        data.remark = "<分享人没有留言>";
                    }

                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.DataContext = data;
                    }));
                }
            }), id);
        }

        /// <summary>
        /// Setting DialogResult closes the window and returns true to ShowDialog. Marking the event
        /// handled stops the button from processing this release any further.
        /// </summary>
        private void btnClose_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = true;
            e.Handled = true;
        }
    }
}
