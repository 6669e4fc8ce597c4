/*
 * Plain data classes for people and organisations in user selection and search.
 * School_Org_UserRecord forms a tree of nodes, and UserRecord holds one flat user entry.
 */
using System.Collections.Generic;

namespace DrariBex.Core.SelectAndSearchUser
{
    public class School_Org_UserRecord
    {
        /// <summary>
        /// attributes is loosely typed, so readers must cast each value they take out.
        /// </summary>
        public Dictionary<string, object> attributes;

        /// <summary>
        /// children holds records of the same class, so one root can carry a whole nested tree.
        /// </summary>
        public School_Org_UserRecord[] children;

        public bool disabled;

        public string fatherId;

        public string icon;

        public string id;

        public bool leaf;

        public int orderNum;

        public string state;

        public string text;

        public string type;

        public string username;
    }
    public class UserRecord
    {

        public string gwfl;
        public string gwflf;
        public string id;

        public string name;
        public string no;

        public string schoolid;
        public string schoolname;
        public string ssbm;
        public string ssbmmc;
        public string userId;
        public string username;

    }

    public class Attributes
    {
        public string no;
        public string schoolid;
        public string schoolname;
        public string userid;
    }
}
