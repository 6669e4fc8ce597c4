/*
 * Bindable group row whose numeric State drives a display label and whose GroupIdText joins name
 * and id; for example "Math" and "1001" give "Math(1001)". GroupIdText and the header path are
 * fixed at construction.
 */
using GalaSoft.MvvmLight;

namespace DrariBex.Contacts.SearchFriendAndGroup.Model
{
    public class SearchGroupItem : ViewModelBase
    {
        private string strGroupId;
        public string GroupId
        {
            get { return strGroupId; }
            private set { strGroupId = value; }
        }

        private string strGroupName;
        public string GroupName
        {
            get { return strGroupName; }
            set { strGroupName = value; base.RaisePropertyChanged("GroupName"); }
        }

        public string GroupIdText { get; private set; }

        private string strGroupHeaderUrl;
        public string GroupHeaderUrl
        {
            get { return strGroupHeaderUrl; }
            set { strGroupHeaderUrl = value; base.RaisePropertyChanged("GroupHeaderUrl"); }
        }

        /// <summary>
        /// Starts at -1, which maps to no label.
        /// </summary>
        private int iState = -1;
        public int State
        {
            get { return iState; }
            set
            {
                iState = value;
                // 1 gives applied, 2 and 6 both give joined, and 5 gives invited. Any other value
                // leaves StateText as it was, so a move from 2 to 3 still shows joined.
                switch (iState)
                {
                    case 1:
                        StateText = "已申请";
                        break;
                    case 2:
                        StateText = "已加入";
                        break;
                    case 5:
                        StateText = "已被邀请";
                        break;
                    case 6:
                        StateText = "已加入";
                        break;
                }
                base.RaisePropertyChanged("State");
            }
        }

        private string stateText = "";
        public string StateText
        {
            get { return stateText; }
            set { stateText = value; RaisePropertyChanged("StateText"); }
        }

        public SearchGroupItem(string strGroupId, string strGroupName, int istate)
        {
            this.GroupId = strGroupId;
            this.GroupName = strGroupName;
            this.State = istate;
            // Built from the constructor arguments, so a later GroupName change does not update
            // it.
            this.GroupIdText = string.Format("{0}({1})", strGroupName, strGroupId);
            // Fixed file under the startup folder; no existence check is made.
            GroupHeaderUrl = System.Windows.Forms.Application.StartupPath + "\\Headers\\群组头像.png";
        }
    }
}
