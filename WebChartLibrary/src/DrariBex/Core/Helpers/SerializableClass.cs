/*
 * Plain data holder with six public string fields, each starting empty rather than null.
 */
using System.Web;

namespace DrariBex.Core.Helpers
{
	public class SerializableClass
	{
		public string ClassType = "";
		public string ClassContent = "";
		public string Id = "";
		public string Source = "";
		public string Name = "";
		public string Thumb = "";
	}
}
