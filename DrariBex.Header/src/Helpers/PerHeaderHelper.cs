/*
 * Builds two fixed lookup tables once, in the static constructor, before either is first used.
 * PerHeaderDic maps each of twelve identifier strings to a PNG in the Headers folder beside the
 * executable, and PerHeaderDic1 holds the same twelve pairs reversed, from path to identifier.
 * Both use the default case-sensitive string comparison, so keys must match exactly, including the
 * case of the upper-case entries.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace DrariBex.Helpers
{
    public class PerHeaderHelper
    {
        /// <summary>
        /// readonly stops the field from being reassigned, but any caller can still change the
        /// dictionary itself. The indexer throws KeyNotFoundException for an unknown key, while
        /// TryGetValue does not.
        /// </summary>
        public  static readonly Dictionary<string, string> PerHeaderDic;
        public static readonly Dictionary<string, string> PerHeaderDic1;
        static PerHeaderHelper()
        {
            PerHeaderDic = new Dictionary<string, string>();
            PerHeaderDic1 = new Dictionary<string, string>();
            // Every path in both tables starts with this prefix, so reverse lookups in
            // PerHeaderDic1 need a path built exactly the same way.
            string folderpath = Application.StartupPath + "\\Headers\\";
            PerHeaderDic.Add("807d096946ca83b9fa12f4c0ff0540e73a344815", folderpath + "1.png");
            PerHeaderDic.Add("28cdaa7f08e1a2ae0ac9a17825a1d34dcea694a8", folderpath + "2.png");
            PerHeaderDic.Add("3e7536b65e0834b2e0c564a5fd73c915aa926ec6", folderpath + "3.png");
            PerHeaderDic.Add("25667874ffee1b7dff67b10b4f0a091cbfcc2a82", folderpath + "4.png");
            PerHeaderDic.Add("f19868245b576971968d76297a5f9b16a88b9f3a", folderpath + "5.png");
            PerHeaderDic.Add("915c38b2986994c74c6a2cbcb9a4de00c04edf71", folderpath + "6.png");
            PerHeaderDic.Add("cb0cbf07a38178f76d2f706cad8d2dbc150b1571", folderpath + "7.png");
            PerHeaderDic.Add("eae394ff36d2b85109b7edf6cfc9978653d0178f", folderpath + "8.png");
            PerHeaderDic.Add("DD867FE1-1F84-4F79-A8A7-411A9FA02149", folderpath + "9.png");
            PerHeaderDic.Add("64FD57FB-7657-4AB0-B003-67EE7D419296", folderpath + "10.png");
            PerHeaderDic.Add("0F8129D7-53C8-45C7-B4D7-A0280DCD1FB3", folderpath + "11.png");
            PerHeaderDic.Add("DF4E1FDC-CC11-46AF-BBE7-730AC3918E73", folderpath + "12.png");
            // Each entry here mirrors one above, so the two tables stay inverses; adding an image
            // means adding to both. A duplicate key in either makes the static constructor throw,
            // which surfaces as a TypeInitializationException on first use.
            PerHeaderDic1.Add(folderpath + "1.png", "807d096946ca83b9fa12f4c0ff0540e73a344815");
            PerHeaderDic1.Add(folderpath + "2.png", "28cdaa7f08e1a2ae0ac9a17825a1d34dcea694a8");
            PerHeaderDic1.Add(folderpath + "3.png", "3e7536b65e0834b2e0c564a5fd73c915aa926ec6");
            PerHeaderDic1.Add(folderpath + "4.png", "25667874ffee1b7dff67b10b4f0a091cbfcc2a82");
            PerHeaderDic1.Add(folderpath + "5.png", "f19868245b576971968d76297a5f9b16a88b9f3a");
            PerHeaderDic1.Add(folderpath + "6.png", "915c38b2986994c74c6a2cbcb9a4de00c04edf71");
            PerHeaderDic1.Add(folderpath + "7.png", "cb0cbf07a38178f76d2f706cad8d2dbc150b1571");
            PerHeaderDic1.Add(folderpath + "8.png", "eae394ff36d2b85109b7edf6cfc9978653d0178f");
            PerHeaderDic1.Add(folderpath + "9.png", "DD867FE1-1F84-4F79-A8A7-411A9FA02149");
            PerHeaderDic1.Add(folderpath + "10.png", "64FD57FB-7657-4AB0-B003-67EE7D419296");
            PerHeaderDic1.Add(folderpath + "11.png", "0F8129D7-53C8-45C7-B4D7-A0280DCD1FB3");
            PerHeaderDic1.Add(folderpath + "12.png", "DF4E1FDC-CC11-46AF-BBE7-730AC3918E73");
        }


    }
}
