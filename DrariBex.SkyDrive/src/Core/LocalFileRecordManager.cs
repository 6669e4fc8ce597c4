/*
 * Process-wide gateway to the per-user local record cache: one instance, guarded by one lock,
 * turns ItemModel entries into ItemRecords and back. InitUser must run first because user and
 * server name the XML file. Each public operation opens a fresh XmlLocalCache, which rereads that
 * file, applies its change and saves before the lock is released. Folders are flattened into
 * records for themselves and every nested entry, while reading returns only the direct children of
 * one parent as new models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrariBex.Core;

namespace DrariBex.SkyDrive.Core
{
    public class LocalFileRecordManager
    {

        /// <summary>
        /// The only instance; the constructor is private.
        /// </summary>
        static public readonly LocalFileRecordManager Manager = new LocalFileRecordManager();
        private string user;     //当前登录用户
        private string server;   //服务器Server
        /// <summary>
        /// Serializes whole read-modify-save cycles on the cache file within this process.
        /// </summary>
        private object mutex = new object();    //访问共享数据的同步约束变量
        private LocalFileRecordManager()
        {

        }
        /// <summary>
        /// Both values must be non-blank, or an exception is thrown and the previous values stay.
        /// </summary>
        public void InitUser(string user,string server)
        {
            if (string.IsNullOrWhiteSpace(user) || string.IsNullOrWhiteSpace(server))
            {
                throw new Exception("初始化本地文件记录缓存失败！");
            }
            this.user = user;
            this.server = server;
        }
        /// <summary>
        /// Depth-first flattening: a folder adds itself under parentId, then adds each file child
        /// directly and each folder child by recursion with its own id as parent, so parents always
        /// precede their contents. A non-folder model passed at the top adds nothing.
        /// </summary>
        private void GetAllTreeItem(string parentId,ItemModel model,ref List<ItemRecord> alllist)
        {
            if (model == null)
            {
                return;
            }
            //处理文件夹
            if (model.FileOrFolderType == FileOrFolderType.Folder)
            {
                ///自己要添加到列表里面
                alllist.Add(new ItemRecord(parentId, model.Id, model.Name, model.Size, model.ModifyTime, model.FileOrFolderType == FileOrFolderType.Folder ? true : false));
                if (model.Children != null && model.Children.Count != 0)
                {
                    foreach (var child in model.Children)
                    {
                        if (child.FileOrFolderType == FileOrFolderType.Folder)
                        {
                            // Each subfolder is gathered into its own list and then appended,
                            // giving the same order as adding in place.
                            List<ItemRecord> chlidlist = new List<ItemRecord>();
                            GetAllTreeItem(model.Id, child,ref chlidlist);
                            if (chlidlist != null && chlidlist.Count != 0)
                            {
                                alllist.AddRange(chlidlist);
                            }
                        }else
                        {
                            alllist.Add(new ItemRecord(model.Id, child.Id, child.Name, child.Size, child.ModifyTime, child.FileOrFolderType == FileOrFolderType.Folder ? true : false));
                        }
                    }
                }
            }
        
        }
        //向缓存中添加数据(添加文件夹相当于重新添加其下所有子项)
        /// <summary>
        /// 添加文件或者文件夹
        /// </summary>
        /// <param name="parentId">所添项的父id</param>
        /// <param name="model">所添项的具体内容</param>
        public void AddItem(string parentId, ItemModel model)
        {
            lock (mutex)
            {
                XmlLocalCache xmllocal = new XmlLocalCache(user, server);
                ///文件直接添加到本地缓存中
                if (model.FileOrFolderType == FileOrFolderType.File)
                {
                    xmllocal.AddItem(new ItemRecord(parentId, model.Id, model.Name, model.Size, model.ModifyTime, model.FileOrFolderType == FileOrFolderType.Folder ? true : false));
                }
                else ///文件夹添加，需要添加自己及其下面所有子内容
                {
                    List<ItemRecord> alllist = new List<ItemRecord>();
                    // XmlLocalCache.AddItem skips ids already stored, so re-adding a folder adds
                    // only new entries and leaves existing records unchanged.
                    GetAllTreeItem(parentId, model, ref alllist);
                    if (alllist != null && alllist.Count != 0)
                    {
                        foreach (ItemRecord t in alllist)
                        {
                            xmllocal.AddItem(t);
                        }
                    }
                }
                // Written even when no record was accepted.
                xmllocal.Save();
            }
        }
        //从缓存中删除
        /// <summary>
        /// 从本地缓存记录中删除项
        /// </summary>
        /// <param name="id">所删除项的Id，如果为文件夹类型，则删除所其下的所有子项</param>
        public void RemoveItem(string id)
        {
            // A null id does nothing; XmlLocalCache.DeleteItem removes the entry and the records
            // whose parent is this id.
            if (id == null)
            {
                return ;
            } 
            lock (mutex)
            {
                XmlLocalCache xmllocal = new XmlLocalCache(user, server);
                xmllocal.DeleteItem(id);
                xmllocal.Save();
            }
        }
        //更新缓存中数据
        /// <summary>
        /// 更新项的内容
        /// </summary>
        /// <param name="parentId">所更改项的父Id</param>
        /// <param name="model">所更改项的具体内容</param>
        public void UpdateItem(string parentId, ItemModel model)
        {
            lock (mutex)
            {
                XmlLocalCache xmllocal = new XmlLocalCache(user, server);
                // If the id is not cached, the cache update returns false and the file is saved
                // unchanged; the model's children are not touched.
                xmllocal.UpdateItem(new ItemRecord(parentId, model.Id, model.Name, model.Size, model.ModifyTime, model.FileOrFolderType == FileOrFolderType.Folder ? true : false));
                xmllocal.Save();
            }
            
        }
        /// <summary>
        /// 根据父项获取本地缓存在配置文件中的项
        /// </summary>
        /// <param name="parid">父项Id</param>
        /// <param name="models">返回所有在该父项下的所有子项</param>
        public void GetItems(string parid, out ItemModel[] models)
        {
            // Stays null when the parent has no cached children.
            models = null;
            lock (mutex)
            {
                XmlLocalCache xmllocal = new XmlLocalCache(user, server);
                ItemRecord[] outitems = null;
                xmllocal.GetItems(parid, out outitems);
                if (outitems != null && outitems.Length != 0)
                {
                    List<ItemModel> models1 = new List<ItemModel>();
                    foreach (ItemRecord t in outitems)
                    {
                        if (t.isfolder)
                        {
                            // A null date makes the folder constructor use the current time, so
                            // the stored time is assigned right after.
                            ItemModel folder = ItemModelFactory.GetFolderModel(t.id, t.name, null);
                            folder.ModifyTime = t.time;
                            models1.Add(folder);
                        }
                        else
                        {
                            // Files are rebuilt with the fixed type png, since records do not
                            // store a type.
                            models1.Add(ItemModelFactory.GetFileModel(t.id, t.name, t.size, "png", t.time));
                        }
                    }
                    models = models1.ToArray();
                }
            }
        }
        
    }
}
