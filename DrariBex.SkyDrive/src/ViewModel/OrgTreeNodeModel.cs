/*
 * Builds the nodes of a checkable organisation tree for display, from three kinds of source
 * record: a flat user record, a school/department/member record, or a tree list item. The last two
 * constructors recurse into the source's children and subscribe the parent to each child's
 * SubItemCheckedChanged. Checking moves in two directions. The IsChecked setter on a child raises
 * that event, and the parent recomputes its own IsChecked through the setter, so the change climbs
 * to the root. CheckAll pushes a state downward but writes the field directly, so it does not
 * raise the event back upward.
 */
using GalaSoft.MvvmLight;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using DrariBex.Core.SelectAndSearchUser;
using DrariBex.Core;
using DrariBex.Core.ViewModel;
using DrariBex.Core.Helpers;
using DrariBex.Core.GardaVia;
namespace DrariBex.SkyDrive.ViewModel
{
    public class OrgTreeNodeModel : ViewModelBase
    {
        private string url;
        private string name;
        private string strUserName;
        private string schoolName;
        private string schoolId;
        private bool isExpanded;
        private ObservableCollection<OrgTreeNodeModel> children;
        /// <summary>
        /// Default kind for nodes whose constructor sets no other kind.
        /// </summary>
        private OrgTreeNodeType nodeType = OrgTreeNodeType.Level;

        public string Url
        {
            get { return url; }
            set
            {
                url = value;
                RaisePropertyChanged("Url");
            }
        }
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }
        /// <summary>
        /// Filled only for user nodes, from the display name via ChineseCharHelper.GetPinyin; it
        /// stays null for every other node kind.
        /// </summary>
        public string NamePinYin { get; private set; }
        /// <summary>
        /// Unlike Name or SchoolName, setting this raises no PropertyChanged notification.
        /// </summary>
        public string UserName
        {
            get { return strUserName; }
            set { strUserName = value; }
        }
        public string SchoolName
        {
            get { return schoolName; }
            set
            {
                schoolName = value;
                RaisePropertyChanged("SchoolName");
            }
        }
        public string SchoolId
        {
            get { return schoolId; }
            set { schoolId = value; }
        }
        public OrgTreeNodeType NodeType
        {
            get { return nodeType; }
            set
            {
                nodeType = value;
                RaisePropertyChanged("NodeType");
            }
        }
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }
        public ObservableCollection<OrgTreeNodeModel> Children
        {
            get { return children; }
            set
            {
                children = value;
                RaisePropertyChanged("Children");
            }
        }
        public string Id { get; set; }
        public OrgTreeNodeModel() : base() { }

        /// <summary>
        /// Raised by the IsChecked setter. The recursive constructors subscribe the parent's
        /// node_SubItemCheckedChanged to it.
        /// </summary>
        public event Action<bool?> SubItemCheckedChanged;
        private bool? ischedked = false;
        public bool? IsChecked
        {
            get { return ischedked; }
            set
            {
                ischedked = value;
                RaisePropertyChanged("IsChecked");
                // Raised after the property notification, so the parent reacts to the value
                // already stored here.
                if (SubItemCheckedChanged != null) SubItemCheckedChanged(value);
            }
        }

        public void CheckAll(bool? bChecked)
        {
            // Assigning the field rather than IsChecked keeps SubItemCheckedChanged silent, so a
            // downward sweep does not trigger the parent recount for every child.
            ischedked = bChecked;
            RaisePropertyChanged("IsChecked");
            if (this.Children != null)
            {
                // Only true cascades true. Example: CheckAll(null) leaves this node null but calls
                // CheckAll(false) on each child, so the whole subtree below is cleared.
                if (bChecked == true)
                    foreach (var item in Children)
                        item.CheckAll(true);
                else
                    foreach (var item in Children)
                        item.CheckAll(false);
            }
        }

        /// <summary>
        /// Always produces a User node with the user icon. A null record gives a User node with
        /// only its kind set.
        /// </summary>
        public OrgTreeNodeModel(UserRecord record):this()
        {
            if (record != null)
            {
                this.Name = record.name;
                this.SchoolName = record.schoolname;
                this.Url = "/DrariBex.SkyDrive;component/Images3/userheader.png";
                this.Id = record.userId;
                // Writes the field directly; the SchoolId setter raises no notification either, so
                // the effect is the same.
                this.schoolId = record.schoolid;
                this.UserName = record.username;
                NamePinYin = ChineseCharHelper.GetPinyin(record.name);
            }
            NodeType = OrgTreeNodeType.User;
        }

        public OrgTreeNodeModel(School_Org_UserRecord record)
            : this()
        {
            // Any exception is logged and swallowed, leaving the node with whatever fields were
            // assigned before the failure.
            try
            {
                if (record != null)
                {
                    this.Name = record.text;
                    // The record's type string picks the kind: "level" gives Level, "school" gives
                    // School and "department" gives Org. "member" gives User, and any other value
                    // falls back to Level.
                    if (record.type == "level")
                    {
                        NodeType = OrgTreeNodeType.Level;
                        Url = "/DrariBex.SkyDrive;component/Images3/folderopen.gif";
                        Id = record.id;
                        SchoolName = null;
                        SchoolId = null;
                    }
                    else if (record.type == "school")
                    {
                        NodeType = OrgTreeNodeType.School;
                        Url = "/DrariBex.SkyDrive;component/Images3/folderopen.gif";
                        Id = record.id;
                        // A school node holds its own text and id as its school name and id.
                        SchoolName = record.text;
                        SchoolId = record.id;
                    }
                    else if (record.type == "department")
                    {
                        NodeType = OrgTreeNodeType.Org;
                        Url = "/DrariBex.SkyDrive;component/Images3/application_view_list.png";
                        // Department school details come only from the attributes dictionary and
                        // stay null when the keys are absent.
                        if (record.attributes != null && record.attributes.ContainsKey("schoolname"))
                            this.SchoolName = record.attributes["schoolname"].ToString();
                        if (record.attributes != null && record.attributes.ContainsKey("schoolid"))
                            this.SchoolId = record.attributes["schoolid"].ToString();
                        Id = record.id;
                    }
                    else if (record.type == "member")
                    {
                        NodeType = OrgTreeNodeType.User;
                        NamePinYin = ChineseCharHelper.GetPinyin(record.text);
                        Url = "/DrariBex.SkyDrive;component/Images3/userheader.png";
                        if (record.attributes != null && record.attributes.ContainsKey("schoolname") && record.attributes["schoolname"] != null)
                            this.SchoolName = record.attributes["schoolname"].ToString();
                        if (record.attributes != null && record.attributes.ContainsKey("schoolid") && record.attributes["schoolid"] != null)
                            this.SchoolId = record.attributes["schoolid"].ToString();
                        if (record.attributes != null && record.attributes.ContainsKey("username") && record.attributes["username"] != null)
                            this.UserName = record.attributes["username"].ToString();
                        // For members the Id comes from the "userId" attribute, not record.id. It
                        // stays null if that attribute is missing or null.
                        if (record.attributes != null && record.attributes.ContainsKey("userId")
                            && record.attributes["userId"] != null)
                            Id = record.attributes["userId"].ToString();
                    }
                    else
                    {
                        NodeType = OrgTreeNodeType.Level;
                        Url = "/DrariBex.SkyDrive;component/Images3/folderopen.gif";
                        Id = record.id;
                    }

                    // Children is created only when the record has at least one child, so leaf
                    // nodes keep Children null, which CheckAll tests for.
                    if (record.children != null && record.children.Length > 0)
                    {
                        Children = new ObservableCollection<OrgTreeNodeModel>();

                        foreach (var item in record.children)
                        {
                            var itemNode = new OrgTreeNodeModel(item);
                            // Each child reports its check changes to this node, letting
                            // node_SubItemCheckedChanged recount.
                            itemNode.SubItemCheckedChanged += new Action<bool?>(node_SubItemCheckedChanged);
                            Children.Add(itemNode);
                        }
                    }
                } 
            }
            catch(Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "", "", true);
            }
        }

        /// <summary>
        /// Does not chain to the parameterless constructor and does not test record for null.
        /// SchoolName is taken from the current login info for every node built here, children
        /// included.
        /// </summary>
        public OrgTreeNodeModel(TreeListItemViewModel record)
        {
            this.name = record.Text;
            this.UserName = record.TreeItem == null ? null : record.TreeItem.Username;
            this.schoolName = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolName;
            // Type "0" marks a user node; every other value builds an Org node that may carry
            // children.
            if (record.Type == "0")
            {
                nodeType = OrgTreeNodeType.User;
                NamePinYin = ChineseCharHelper.GetPinyin(record.Text);
                Url = "/DrariBex.SkyDrive;component/Images3/userheader.png";
                Id = record.Teacher == null ? null : record.Teacher.UserId;
            }
            else
            {
                Id = null;
                nodeType = OrgTreeNodeType.Org;
                Url = "/DrariBex.SkyDrive;component/Images3/application_view_list.png";
                // Unlike the record-based constructor, a non-null but empty child list still
                // yields an empty, non-null collection.
                if (record.Children != null)
                {
                    children = new ObservableCollection<OrgTreeNodeModel>();
                    foreach (var item in record.Children)
                    {
                        var itemNode = new OrgTreeNodeModel(item);
                        itemNode.SubItemCheckedChanged += new Action<bool?>(node_SubItemCheckedChanged);
                        children.Add(itemNode);
                    }
                }
            }
            // Nodes built from tree list items never carry a school id.
            SchoolId = null;
        }

        /// <summary>
        /// Ignores the value passed in and recounts all children. It is subscribed only after
        /// children has been created, so the collection is non-null whenever this runs.
        /// </summary>
        void node_SubItemCheckedChanged(bool? obj)
        {
            // Only true counts; null and false count alike. Example: with three children where one
            // is true, the count is 1 and the parent becomes true. With all three false or null,
            // the parent becomes false, so this path never sets the parent to null. Going through
            // the IsChecked setter raises this node's own event, carrying the change up to its
            // parent.
            int count1 = children.Where(item => item.ischedked == true).Count();
            if (count1 > 0)
                IsChecked = true;
            else
                IsChecked = false;
        }
    }
}
