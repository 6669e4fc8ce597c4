/*
 * A single shared instance, reached through Proxy, deletes a contact's xml chat history folder
 * under both the current and the old message roots.
 */
using System.IO;
using DrariBex.Core;

namespace DrariBex.History
{
    /// <summary>
    /// 联系人（人或群）的本地 xml 历史记录
    /// </summary>
    public class ContactHistory
    {
        public static readonly ContactHistory Proxy = new ContactHistory();

        private ContactHistory()
        {
        }

        /// <summary>
        /// 删除与该联系人的全部 xml 历史记录（当前与旧的消息目录）
        /// </summary>
        public void DeleteCurrentContactContent(string strContactBare)
        {
            // Each root is checked on its own, so a folder that exists in only one of them is
            // still removed.
            foreach (string root in new string[] { ApplicationDataCacheDir.CurUserMessageDir, ApplicationDataCacheDir.OldCurUserMessageDir })
            {
                string dir = Path.Combine(root, strContactBare);
                if (Directory.Exists(dir))
                {
                    // The recursive delete removes everything below the folder; an error such as a
                    // locked file goes up to the caller.
                    Directory.Delete(dir, true);
                }
            }
        }
    }
}
