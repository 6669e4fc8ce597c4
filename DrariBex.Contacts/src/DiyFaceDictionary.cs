/*
 * Keeps a process-wide index from custom face image file names to their full paths. ChangeFaceDir
 * first moves images found under one cache directory into the IM face directory. It then rebuilds
 * the index from that directory under a lock on the dictionary. RefreshDicDiyFace runs it on a
 * background thread, so the index may still be empty or stale just after that call returns.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DrariBex.Core;

namespace DrariBex.Contacts
{
    public class DiyFaceDictionary
    {
        /// <summary>
        /// 【key是表情名称，value是路径】
        /// </summary>
        public static readonly Dictionary<string, string> DicDiyFace = new Dictionary<string, string>();
        public static void RefreshDicDiyFace()
        {
            Thread thread = new Thread(ChangeFaceDir);
            // A background thread does not keep the process alive on exit.
            thread.IsBackground = true;
            thread.Start();
        }
        public static void ChangeFaceDir()
        {
            //首先，把圈子缓存目录下面的表情迁移到IMCache中，再给IMCache中的表情生成快捷索引
            string mDiyFaceDir = ApplicationDataCacheDir.GetGardaViaFaceStoreDir();

            string mDiyFaceIMDir = ApplicationDataCacheDir.GetGardaViaIMFaceStoreDir();
            // Extensions are matched case-sensitively, so a file ending in ".PNG" is neither moved
            // nor indexed; subdirectories are searched too.
            var lstDiy = from s in Directory.GetFiles(mDiyFaceDir, "*.*", SearchOption.AllDirectories)
                         where s.EndsWith(".jpg") || s.EndsWith(".png") || s.EndsWith(".jpeg") ||
                         s.EndsWith(".bmp") || s.EndsWith(".gif")
                         select s;
            if (lstDiy.Count() > 0)
            {
                foreach (var item in lstDiy)
                {
                    #region 查找到表情,移动到IMCache
                    if (File.Exists(item))
                    {
                        string key = Path.GetFileName(item);
                        //iSourcePath 原来的路径；jiont 目标路径
                        string iSourcePath = item;
                        // Files are moved by name only, so images from subfolders land flat in the
                        // IM directory, and an image whose name is already taken there stays where
                        // it is.
                        string jiont = mDiyFaceIMDir + "\\" + key;
                        //目标文件夹已存在同名表情时不移动
                        if (!File.Exists(jiont))
                        {
                            try
                            {
                                File.Move(iSourcePath, jiont);
                            }
                            catch (IOException)
                            {
                                //文件被占用时跳过
                            }
                        }
                    }
                    #endregion
                }
            }

            var lstNeed = from s in Directory.GetFiles(mDiyFaceIMDir, "*.*", SearchOption.AllDirectories)
                          where s.EndsWith(".jpg") || s.EndsWith(".png") || s.EndsWith(".jpeg") ||
                          s.EndsWith(".bmp") || s.EndsWith(".gif")
                          select s;
            lock (DicDiyFace)
            {
                DicDiyFace.Clear();
                foreach (var item in lstNeed)
                {
                    // Keys are the text after the last backslash, so two files with the same name
                    // in different subfolders share one key, and the one listed later wins.
                    int count = item.LastIndexOf("\\") + 1;
                    string lKey = item.Substring(count, item.Length - count);
                    DicDiyFace[lKey] = item;
                }
            }
        }

        public static void DeleteDicDiyFace(string name)
        {
            // Removes only the index entry, not the file, and does nothing for an unknown name; it
            // takes the same lock used while rebuilding.
            lock (DicDiyFace)
            {
                DicDiyFace.Remove(name);
            }
        }

    }
}
