/*
 * A recursive tree-node record. children defaults to null, not an empty array, and attributes
 * carries only an openId.
 */
using DrariBex.Core;
using DrariBex.CustomizationReourses;

namespace DrariBex.Core.Data
{
	public class TeacherAndFriendRecord
	{
		public TeacherAndFriendAttributes attributes;
		public TeacherAndFriendRecord[] children = null;
		public bool disabled;
		public string fatherId;
		public string icon;
		public string id;
		public bool leaf;
		public int orderNum;
		public string state;
		public string text;
		public string type;
	}
	
	public class TeacherAndFriendAttributes
	{
		public string openId;
	}
}
