/*
 * Declares a Share operation that takes local file paths, another user's id and a tree of items;
 * its body holds no statements.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DrariBex.Core.ViewModel;
using System.Windows;
using DrariBex.Common.TipWindow;
using DrariBex.Core.Data;


namespace DrariBex.SkyDrive.ViewModel
{
    public class UpLoadAndShareManager
    {
          public void Share(List<string> filepaths, string strOtherUserId, ObservableCollection<TreeListItemViewModel> pertreeList)
        {
           
        }
    }
     
}
