/*
 * Holds the current user's login data and contact trees as a single shared instance, and builds
 * those trees from server responses. SyncGetOrgList fetches the organisation chart, then the
 * student, parent and friend data, and turns each into TreeNode/UserNode trees. Each user node in
 * those trees is registered in two indexes: Users, keyed by id, where the last node registered
 * wins, and Users1, which keeps every node, including one person appearing in several departments.
 * Users1 is locked whenever it is rebuilt or scanned. Search matches a lowercased key against
 * names and cached pinyin. ClearData resets the contacts, and ClearDataWhenChangeUser also drops
 * identity data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.Helpers;
using DrariBex.Core.Node;
using DrariBex.Core.Search;

namespace DrariBex.Core.GardaVia
{
    /// <summary>
    /// 当前用户的登录信息和联系人（组织机构、学生、家长、好友、群组）
    /// </summary>
    public class GardaViaUserManager
    {
        /// <summary>
        /// 单例
        /// </summary>
        public static readonly GardaViaUserManager GardaViaMnger = new GardaViaUserManager();

        /// <summary>
        /// Maps an original name (not lowercased) to its lowercased pinyin. Entries are kept for
        /// the life of the singleton, since neither clear method touches this cache.
        /// </summary>
        private readonly Dictionary<string, string> pinyinCache = new Dictionary<string, string>();

        private GardaViaUserManager()
        {
            IdentifyDataList = new List<IdentifyData>();
            TempGroups = new Dictionary<string, NodeBase>();
            Users = new Dictionary<string, NodeBase>();
            Users1 = new List<NodeBase>();
            // The withdrawal limit starts at two minutes until something assigns a different
            // value.
            withDrawLimit = 2;
        }

        #region 登录信息

        /// <summary>
        /// 平台用户登录信息
        /// </summary>
        public HttpUserInfo LoginInfo { get; set; }

        /// <summary>
        /// 即时通登录信息
        /// </summary>
        public GardaViaLoginData GardaViaLoginInfo { get; set; }

        /// <summary>
        /// 云教学（云盘）登录信息
        /// </summary>
        public NorrolixLoginData NorrolixLoginInfo { get; set; }

        /// <summary>
        /// 当前用户网盘信息
        /// </summary>
        public UserDiskInfo CurDickInfo { get; set; }

        /// <summary>
        /// 多身份时的全部身份
        /// </summary>
        public List<IdentifyData> IdentifyDataList { get; set; }

        /// <summary>
        /// 当前身份
        /// </summary>
        public IdentifyData CurrentIdentity { get; set; }

        /// <summary>
        /// 可选的学校
        /// </summary>
        public List<Department> GardaViaDepartment { get; set; }

        public string CurrentUserSign { get; set; }

        public string UserToken { get; set; }

        /// <summary>
        /// 加密登录串（保持会话用）
        /// </summary>
        public string EncryptedString { get; set; }

        /// <summary>
        /// 服务器设置的IM通道（"tigase"为XMPP）
        /// </summary>
        public string gardaviaPassway { get; set; }

        /// <summary>
        /// 可撤回消息的时限（分钟）
        /// </summary>
        public int withDrawLimit { get; set; }

        #endregion

        #region 联系人

        /// <summary>
        /// 组织机构（我的同事）
        /// </summary>
        public List<NodeBase> Teachers { get; set; }

        /// <summary>
        /// 我的学生（按班级）
        /// </summary>
        public List<NodeBase> Students { get; set; }

        /// <summary>
        /// 学生家长（按班级）
        /// </summary>
        public List<NodeBase> Parents { get; set; }

        /// <summary>
        /// 好友
        /// </summary>
        public List<NodeBase> GardaViaFriends { get; set; }

        /// <summary>
        /// 群组
        /// </summary>
        public ObservableCollection<NodeBase> Groups { get; set; }

        /// <summary>
        /// 打开过的群（含临时群），按群ID
        /// </summary>
        public Dictionary<string, NodeBase> TempGroups { get; private set; }

        /// <summary>
        /// 组织机构中的全部人员，按用户ID
        /// </summary>
        public Dictionary<string, NodeBase> Users { get; private set; }

        /// <summary>
        /// 组织机构中的全部人员节点（同一人在多个部门时有多个）
        /// </summary>
        public List<NodeBase> Users1 { get; private set; }

        /// <summary>
        /// 组织机构最后同步时间
        /// </summary>
        public string LastSyncDateline { get; set; }

        /// <summary>
        /// 组织机构是否已加载
        /// </summary>
        public bool IsInitOrgSucces { get; set; }

        /// <summary>
        /// 是否显示部门人数
        /// </summary>
        public bool IsShowDeptHeadCount { get; set; }

        /// <summary>
        /// 是否有任教班级
        /// </summary>
        public bool ExcistClass { get; set; }

        #endregion

        #region 查找

        /// <summary>
        /// 按用户地址查找组织机构人员或好友
        /// </summary>
        /// <param name="userBare">用户地址</param>
        /// <param name="name">已知的姓名，节点没有姓名时补上</param>
        public UserNode GetUser(string userBare, string name = null)
        {
            if (string.IsNullOrWhiteSpace(userBare))
            {
                return null;
            }
            // The address is reduced by XFMainConfig.GetId to the id used as the key in Users and
            // in the friend list.
            string id = XFMainConfig.GetId(userBare);
            NodeBase node;
            // Organisation members are checked first, then friends. A Users entry that is not a
            // UserNode counts as not found and falls through to the friend search.
            UserNode user = Users.TryGetValue(id, out node) ? node as UserNode : null;
            if (user == null && GardaViaFriends != null)
            {
                user = GardaViaFriends.FirstOrDefault(item => item.Id == id) as UserNode;
            }
            // A known name is written only when the node has none. The node is shared, so later
            // lookups see the filled-in name too.
            if (user != null && string.IsNullOrWhiteSpace(user.Name) && !string.IsNullOrWhiteSpace(name))
            {
                user.Name = name;
            }
            return user;
        }

        /// <summary>
        /// 按IM地址查找人员
        /// </summary>
        /// <param name="imUserBare">IM用户地址</param>
        /// <param name="name">已知的姓名，节点没有姓名时补上</param>
        public UserNode GetImUser(string imUserBare, string name)
        {
            if (string.IsNullOrWhiteSpace(imUserBare))
            {
                return null;
            }
            // Unlike GetUser, this matches on ImUserId rather than Id.
            UserNode user = GetImUserById(XFMainConfig.GetId(imUserBare));
            if (user != null && string.IsNullOrWhiteSpace(user.Name) && !string.IsNullOrWhiteSpace(name))
            {
                user.Name = name;
            }
            return user;
        }

        /// <summary>
        /// 按IM用户ID查找人员
        /// </summary>
        public UserNode GetImUserById(string imUserId)
        {
            NodeBase node;
            // Users1 is scanned under the same lock that InitTeacher and InitStudentAndParent hold
            // while rebuilding it. The friend list is replaced as a whole rather than edited, and
            // is read here without the lock.
            lock (Users1)
            {
                node = Users1.FirstOrDefault(item => item.ImUserId == imUserId);
            }
            if (node == null && GardaViaFriends != null)
            {
                node = GardaViaFriends.FirstOrDefault(item => item.ImUserId == imUserId);
            }
            return node as UserNode;
        }

        /// <summary>
        /// 同一人员在各部门中的节点
        /// </summary>
        public UserNode[] GetUsers(string userBare)
        {
            string id = XFMainConfig.GetId(userBare);
            lock (Users1)
            {
                // The array is built inside the lock, so the caller gets a snapshot. An unknown id
                // gives an empty array.
                return Users1.Where(item => item.Id == id).OfType<UserNode>().ToArray();
            }
        }

        /// <summary>
        /// 按群地址查找群
        /// </summary>
        public GroupNode GetGroup(string groupBare)
        {
            if (string.IsNullOrWhiteSpace(groupBare))
            {
                return null;
            }
            string id = XFMainConfig.GetId(groupBare);
            // Joined groups are searched first. Groups opened in other ways are then looked up in
            // TempGroups by the same id.
            NodeBase group = Groups == null ? null : Groups.FirstOrDefault(item => item.Id == id);
            if (group == null)
            {
                TempGroups.TryGetValue(id, out group);
            }
            return group as GroupNode;
        }

        /// <summary>
        /// 取出节点及其下级中的全部人员（不重复）
        /// </summary>
        public void GetAllUser(List<NodeBase> nodes, ref List<NodeBase> allUsers)
        {
            if (nodes == null)
            {
                return;
            }
            if (allUsers == null)
            {
                allUsers = new List<NodeBase>();
            }
            foreach (NodeBase node in nodes)
            {
                if (node is UserNode)
                {
                    // Users are deduplicated by Id, so a person listed in two departments is
                    // returned once, along with the first node found.
                    if (!allUsers.Any(item => item.Id == node.Id))
                    {
                        allUsers.Add(node);
                    }
                }
                else if (node.Children != null)
                {
                    // Branch nodes are recursed into; user nodes are leaves, and their Children
                    // are not visited.
                    GetAllUser(node.Children.ToList(), ref allUsers);
                }
            }
        }

        /// <summary>
        /// 全局搜索：按姓名或拼音匹配组织机构人员、好友和群组，每类前面有标题行
        /// </summary>
        public List<SearchItemModel> GetMatchItems(string text)
        {
            List<SearchItemModel> items = new List<SearchItemModel>();
            if (string.IsNullOrWhiteSpace(text))
            {
                return items;
            }
            // The key is trimmed and lowercased once; each name is lowercased in GetMatchOrder
            // before comparison.
            string key = text.Trim().ToLower();
            // Sections come in the order organisation, friends, groups. Users.Values holds one
            // node per id, so a person in several departments appears only once.
            AddMatchItems(items, SearchItemItemType.Org, Users.Values, key);
            AddMatchItems(items, SearchItemItemType.Friend, GardaViaFriends, key);
            AddMatchItems(items, SearchItemItemType.Group, Groups, key);
            return items;
        }

        private void AddMatchItems(List<SearchItemModel> items, SearchItemItemType type, IEnumerable<NodeBase> nodes, string key)
        {
            if (nodes == null)
            {
                return;
            }
            List<SearchItemModel> matches = new List<SearchItemModel>();
            foreach (NodeBase node in nodes)
            {
                int order = GetMatchOrder(node.Name, key);
                if (order < 0)
                {
                    continue;
                }
                UserNode user = node as UserNode;
                // Only user nodes carry a header image. Groups get null.
                matches.Add(new SearchItemModel(node.Id, node.Name, type, node.ParentName, user == null ? null : user.HeaderURI, node.ImUserId, order));
            }
            if (matches.Count > 0)
            {
                // The title row, built from the type alone, is added only when that section has at
                // least one match.
                items.Add(new SearchItemModel(type));
                // OrderBy is stable, so items with the same match order keep their source order.
                // For example, with key "li", a name "Li" scores 0, "Li Ming" scores 1, and a name
                // that contains "li" only in its pinyin scores 2.
                items.AddRange(matches.OrderBy(item => item.Order));
            }
        }

        /// <summary>
        /// 匹配程度：0姓名相同，1姓名包含，2拼音包含，-1不匹配
        /// </summary>
        private int GetMatchOrder(string name, string key)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return -1;
            }
            string lowerName = name.ToLower();
            if (lowerName == key)
            {
                return 0;
            }
            if (lowerName.Contains(key))
            {
                return 1;
            }
            // Pinyin is computed only when the plain-name checks fail, so exact and substring
            // matches never touch the cache.
            string pinyin;
            lock (pinyinCache)
            {
                if (!pinyinCache.TryGetValue(name, out pinyin))
                {
                    // A null pinyin result becomes empty. An empty string can never contain the
                    // key, which GetMatchItems guarantees is non-empty, so such names score -1.
                    pinyin = (ChineseCharHelper.GetPinyin(name) ?? "").ToLower();
                    pinyinCache[name] = pinyin;
                }
            }
            return pinyin.Contains(key) ? 2 : -1;
        }

        #endregion

        #region 加载组织机构

        /// <summary>
        /// 从服务器获取组织机构、学生家长和好友
        /// </summary>
        public void SyncGetOrgList()
        {
            FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
            HttpResult result;
            GardaViaOrgChartList orgChartList;
            // GardaViaLoginInfo must already be set. The two server calls are independent: if this
            // one fails, Teachers and LastSyncDateline keep their old values while students,
            // parents and friends are still loaded.
            if (proxy.GetGardaViaOrgChartNew(GardaViaLoginInfo.schoolId, out result, out orgChartList) && orgChartList != null)
            {
                InitTeacher(orgChartList);
                LastSyncDateline = orgChartList.lastSyncDateline;
            }
            GardaViaOrgChartRecordMT orgInfo;
            if (proxy.GetGardaViaOrgChartMT(out result, out orgInfo) && orgInfo != null)
            {
                InitStudentAndParent(orgInfo);
                InitFriendTreeMT(orgInfo.friend);
            }
            // The flag is set once both calls have run, whether or not either returned data.
            IsInitOrgSucces = true;
        }

        /// <summary>
        /// 由部门列表生成组织机构树
        /// </summary>
        public void InitTeacher(GardaViaOrgChartList orgChartList)
        {
            List<NodeBase> teachers = new List<NodeBase>();
            if (orgChartList.list != null)
            {
                foreach (GardaViaOrgNodel org in orgChartList.list)
                {
                    teachers.Add(CreateOrgNode(org, null));
                }
            }
            // Teachers who are not in any department are grouped under one extra node named after
            // the login school.
            if (orgChartList.teacher != null && orgChartList.teacher.Length > 0)
            {
                TreeNode school = new TreeNode(GardaViaLoginInfo.schoolId, GardaViaLoginInfo.schoolName);
                school.Children = new ObservableCollection<NodeBase>();
                foreach (GardaViaUser user in orgChartList.teacher)
                {
                    AddChild(school, CreateUserNode(user, school.Name));
                }
                school.SetChildrenCount();
                teachers.Add(school);
            }
            lock (Users1)
            {
                // Only teacher nodes are replaced in Users1, so student and parent nodes loaded by
                // InitStudentAndParent remain.
                Users1.RemoveAll(item => item.NodeType == "teacher");
                foreach (NodeBase node in teachers)
                {
                    RegisterUsers(node);
                }
            }
            // Teachers is assigned only after the indexes are rebuilt, so readers of Teachers find
            // matching Users entries.
            Teachers = teachers;
        }

        /// <summary>
        /// 由教联体接口的好友列表生成好友
        /// </summary>
        public void InitFriendTreeMT(GardaViaFriend_MT[] friends)
        {
            List<NodeBase> list = new List<NodeBase>();
            if (friends != null)
            {
                foreach (GardaViaFriend_MT friend in friends)
                {
                    // A friend's role is passed in both type-like positions of the node. The
                    // friend has no parent path, so ParentName is set empty.
                    UserNode user = new UserNode(friend.userId, friend.name, "", friend.role, null, friend.role, friend.imUserId);
                    user.ParentName = "";
                    list.Add(user);
                }
            }
            GardaViaFriends = list;
        }

        private void InitStudentAndParent(GardaViaOrgChartRecordMT orgInfo)
        {
            List<NodeBase> students = new List<NodeBase>();
            List<NodeBase> parents = new List<NodeBase>();
            // Regular and fcb lists are appended to the same section. The prefixes keep a student
            // class node and a parent class node with the same classId from sharing an id.
            AddClasses(students, "class:std:", orgInfo.student, c => c.student);
            AddClasses(students, "class:std:", orgInfo.fcbStudent, c => c.student);
            AddClasses(parents, "class:parent:", orgInfo.parent, c => c.parent);
            AddClasses(parents, "class:parent:", orgInfo.fcbparent, c => c.parent);
            lock (Users1)
            {
                // Every node that is not a teacher is removed, which clears students and parents
                // before they are re-registered.
                Users1.RemoveAll(item => item.NodeType != "teacher");
                foreach (NodeBase node in students.Concat(parents))
                {
                    RegisterUsers(node);
                }
            }
            Students = students;
            Parents = parents;
            // Only student classes count towards having a taught class. Parent classes are ignored
            // here.
            ExcistClass = students.Count > 0;
        }

        private void AddClasses<T>(List<NodeBase> list, string idPrefix, T[] classes, Func<T, GardaViaStudent_MT[]> members) where T : CommonClass
        {
            if (classes == null)
            {
                return;
            }
            foreach (T c in classes)
            {
                TreeNode classNode = new TreeNode(idPrefix + c.classId, c.className);
                classNode.Children = new ObservableCollection<NodeBase>();
                if (members(c) != null)
                {
                    foreach (GardaViaStudent_MT member in members(c))
                    {
                        UserNode user = new UserNode(member.userId, member.name, "", member.role, null, member.role, member.imUserId);
                        user.ParentName = c.className;
                        AddChild(classNode, user);
                    }
                }
                classNode.SetChildrenCount();
                list.Add(classNode);
            }
        }

        private TreeNode CreateOrgNode(GardaViaOrgNodel org, TreeNode parent)
        {
            TreeNode node = new TreeNode(org.id.ToString(), org.name);
            // ParentName is the path of ancestors above this node. A top-level department has
            // null; a child of "School" gets "School"; a grandchild under "School\Math" gets
            // "School\Math".
            node.ParentName = parent == null ? null : (parent.ParentName == null ? parent.Name : parent.ParentName + "\\" + parent.Name);
            node.Children = new ObservableCollection<NodeBase>();
            if (org.childs != null)
            {
                foreach (GardaViaOrgNodel child in org.childs)
                {
                    AddChild(node, CreateOrgNode(child, node));
                }
            }
            if (org.list != null)
            {
                // A user's ParentName is the path including this department itself, so users
                // directly in "Math" under "School" get "School\Math".
                string path = node.ParentName == null ? node.Name : node.ParentName + "\\" + node.Name;
                foreach (GardaViaUser user in org.list)
                {
                    AddChild(node, CreateUserNode(user, path));
                }
            }
            node.SetChildrenCount();
            return node;
        }

        private static UserNode CreateUserNode(GardaViaUser user, string parentName)
        {
            // Every organisation user is typed "teacher". InitTeacher relies on this when it
            // removes only teacher nodes from Users1.
            UserNode node = new UserNode(user.userId.ToString(), user.name, "", "teacher", user.platuserid, user.roles, user.imUserId);
            node.ParentName = parentName;
            return node;
        }

        private static void AddChild(TreeNode parent, NodeBase child)
        {
            // The parent subscribes to the child's checked-state event before the child is added,
            // so it is notified whenever the child's checked state changes.
            child.IsCheckedChanged += parent.TreeitemIsCheckedChanged;
            parent.Children.Add(child);
        }

        private void RegisterUsers(NodeBase node)
        {
            if (node is UserNode)
            {
                // A person in several departments overwrites their Users entry each time, so the
                // last node wins there, while Users1 keeps every node.
                Users[node.Id] = node;
                Users1.Add(node);
                return;
            }
            if (node.Children != null)
            {
                foreach (NodeBase child in node.Children)
                {
                    RegisterUsers(child);
                }
            }
        }

        #endregion

        #region 清除

        /// <summary>
        /// 清除联系人（切换身份后重新加载）
        /// </summary>
        public void ClearData()
        {
            // The lists are set to null rather than cleared, so callers still holding the old
            // lists keep their contents.
            Teachers = null;
            Students = null;
            Parents = null;
            GardaViaFriends = null;
            Groups = null;
            TempGroups.Clear();
            // Users is cleared inside the Users1 lock so that both indexes empty together.
            lock (Users1)
            {
                Users.Clear();
                Users1.Clear();
            }
            LastSyncDateline = null;
            ExcistClass = false;
            IsInitOrgSucces = false;
        }

        /// <summary>
        /// 切换用户时清除联系人和身份信息
        /// </summary>
        public void ClearDataWhenChangeUser()
        {
            // Contacts are cleared first, and then the identity list, current identity and school
            // list are dropped as well.
            ClearData();
            IdentifyDataList.Clear();
            CurrentIdentity = null;
            GardaViaDepartment = null;
        }

        #endregion
    }
}
