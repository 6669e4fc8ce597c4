/*
 * Backs a header picture selection view. It exposes the picture URIs for binding, tracks the
 * picture currently shown, and offers a command that lets the user pick a local image file. The
 * list is filled once in the constructor from PerHeaderHelper.PerHeaderDic, and a picked file
 * becomes CurrentURL only if it passes the size check.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using DrariBex.Common.TipWindow;
using DrariBex.Helpers;

namespace DrariBex.Header.ViewModel
{
    public class HeaderSelecterViewModel : ViewModelBase
    {
        private ObservableCollection<string> allurilst = new ObservableCollection<string>();
        public ObservableCollection<string> AllURILst
        {
            get { return allurilst; }
            set
            {
                allurilst = value;
                RaisePropertyChanged("AllURILst");
            }
        }

        //当前在修改头像界面显示的Uri---CACHE
        private string strCurrentURL;
        public string CurrentURL
        {
            get
            {
                return strCurrentURL;
            }
            set
            {
                strCurrentURL = value;
                RaisePropertyChanged("CurrentURL");
            }
        }

        //上级窗口
        public Window owner;
        #region ICommand
        //选定并修改头像
        private ICommand _SelectedHeaderCMD;
        public ICommand SelectedHeaderCMD
        {
            // Each read that finds the backing field null wraps SelectedCustomHeader in a new
            // RelayCommand.
            get { return _SelectedHeaderCMD ?? new RelayCommand(SelectedCustomHeader); }
        } 
        #endregion

        public HeaderSelecterViewModel()
        {
            List<string> temp = new List<string>();

            // Only the dictionary's values are kept, in its enumeration order; the keys are
            // dropped.
            foreach (var item in PerHeaderHelper.PerHeaderDic)
            {
                //把lst对象都添加到用来数据绑定的 ollecton 中
                temp.Add(item.Value);
            }

            AllURILst = new ObservableCollection<string>(temp);
        }

        #region IComand实现

        public void SelectedCustomHeader()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "图片格式文件|*.png;*.jpg;*.jpeg;*.ico";  // Filter files by extension 
            // Cancelling the dialog leaves CurrentURL unchanged.
            if (dlg.ShowDialog() == true)
            {
                FileInfo fileinfo = new FileInfo(dlg.FileName);
                // 128 * 1024 = 131072 bytes, so a file of exactly that size is accepted. A larger
                // file raises a modal error owned by the main window and leaves CurrentURL
                // unchanged.
                if (fileinfo.Length > 128 * 1024)
                {
                    TipAlert alert = new TipAlert(MessageBoxState.Error, "头像使用的图片不能大于128KB, 请重新设置。", Application.Current.MainWindow);
                    alert.ShowDialog();
                    return;
                }
                else
                    CurrentURL = dlg.FileName;
            }
        }
        #endregion
    }
}
