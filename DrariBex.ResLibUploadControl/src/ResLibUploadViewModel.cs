/*
 * Holds the state bound by the upload control: the task list and the current folder. Only
 * CurrentParentFolderName and Tasks raise change notifications. The two folder id properties are
 * plain, so bindings do not see later changes to them.
 */
using System.Collections.ObjectModel;

using GalaSoft.MvvmLight;
using DrariBex.Core;

namespace DrariBex.ResLibUploadControl.ResLib
{
    public class ResLibUploadViewModel : ViewModelBase
    {
        public string CurrentTopFolderId { get; set; }
        public string CurrentParentFolderId { get; set; }
        private string strCurrentParentFolderName;
        public string CurrentParentFolderName
        {
            get
            {
                return strCurrentParentFolderName;
            }
            set
            {
                strCurrentParentFolderName = value;
                this.RaisePropertyChanged("CurrentParentFolderName");
            }
        }
        private ObservableCollection<TaskItemViewModel> tasks=new ObservableCollection<TaskItemViewModel>();
        public ObservableCollection<TaskItemViewModel> Tasks
        {
            get
            {
                return tasks;
            }
            // Replacing the collection raises Tasks, so bound lists switch to the new instance.
            // The control reads Tasks from DataContext on each event, so it uses the new one too.
            set
            {
                tasks = value;
                this.RaisePropertyChanged("Tasks");
            }
        }
    }
}
