/*
 * Reads and edits one XML file of cached drive entries per user and server, kept as Item elements
 * under a Root element with ParId, Id, Name, IsFolder, Size and Time attributes. The constructor
 * builds the path and loads the document once; adding, deleting and updating change only that
 * in-memory copy, so Save must be called to write them. Lookups scan every Item by Id or ParId,
 * and LocalFileRecordManager creates a new instance for each operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DrariBex.Core;
using System.IO;

namespace DrariBex.SkyDrive.Core
{
    public class XmlLocalCache
    {
        public string LocalFileXmlConfigPath { get; private set; }//本地记录缓存文件Path
        private XDocument xdoc;      //本地缓存文件数据
        /// <summary>
        /// XmlLocalCache构造函数
        /// </summary>
        /// <param name="user">当前登录用户名</param>
        /// <param name="server">远程服务器名</param>
        public XmlLocalCache(string user, string server)
        {
            LocalFileXmlConfigPath = ApplicationDataCacheDir.AppDataCacheDir + "\\LocalFileXmlDir"; 
            // A failure to create the directory is logged and construction continues.
            try
            {
                if (!System.IO.Directory.Exists(LocalFileXmlConfigPath))
                {
                    System.IO.Directory.CreateDirectory(LocalFileXmlConfigPath);
                }
            }
            catch (Exception exp)
            {
                DrariBex_Core_Log.WriteLog(exp, "", "",true);
           }
            Init(user, server);
        }
        private void Init(string user, string server)
        {
            // The final path is the cache directory plus user_server.xml, so each user and server
            // pair gets its own file; e.g. user a on server s uses a_s.xml.
            LocalFileXmlConfigPath = LocalFileXmlConfigPath + "\\" + user + "_" + server + ".xml";
            this.xdoc = Load();
        }

       /// <summary>
        /// 加载xml文件
       /// </summary>
       /// <returns>加载成功，返回XDocument；失败null</returns>
        private XDocument Load()
        {
            XDocument doc = null;
            if (System.IO.File.Exists(LocalFileXmlConfigPath))
            {
                doc = XDocument.Load(LocalFileXmlConfigPath);
            }
            else    ///如果路径不存在，创建文件
            {
                // A missing file yields an empty document holding just Root, which reaches disk
                // only when Save runs.
                doc = new XDocument();
                XElement rootElement = new XElement("Root");
                doc.Add(rootElement);
            }
            //加载本地缓存数据文件
            return doc;
        }
        /// <summary>
        /// 获取Root节点
        /// </summary>
        /// <returns></returns>
        private XElement GetRoot()
        {
            XDocument xdoc = Load();
            if (xdoc != null)
            {
                return (xdoc.Element("Root"));
            }
            return null;
        }
        /// <summary>
        /// 向缓存中添加数据项
        /// </summary>
        /// <param name="record">要添加的记录数据</param>
        /// <returns></returns>
        public bool AddItem(ItemRecord record)
        {
            // Returns false without change for a null record or id, a missing parent id, no
            // document or Root, or an id already stored.
            if (record == null||record.id == null)
            {
                return false;
            }
            //根文件夹document例外
            if (record.id !="document" && record.parentId == null)
            {
                return false;
            }
            if (this.xdoc == null)
            {
                return false;
            }

            XElement root = this.xdoc.Element("Root");
            if (root == null)
            {
                return false;
            }
            //查看Id存在不存在
            if (!IsExistItem(record.id))
            {
                //不存在添加进去
                XElement item = new XElement("Item");
                // SetAttributeValue with a null value writes no attribute, so the document entry
                // has no ParId and no GetItems query ever returns it.
                item.SetAttributeValue("ParId", record.parentId);
                item.SetAttributeValue("Id", record.id);
                item.SetAttributeValue("Name", record.name);
                item.SetAttributeValue("IsFolder", record.isfolder);
                item.SetAttributeValue("Size", record.size);
                item.SetAttributeValue("Time", record.time);
                root.Add(item);
            }
            //存在了，就不能添加进去,避免添加相同的两个项
            else
            {
                return false;
            }
            return true; 
        }

        /// <summary>
        /// 判断所标识项是否本地存储
        /// </summary>
        /// <param name="id">项标识Id</param>
        /// <returns></returns>
        public bool IsExistItem(string id)
        {
            // Blank ids are never treated as present.
            if (string.IsNullOrWhiteSpace(id))
            {
                return false;
            }
            // Linear scan over all Item elements, wherever they sit in the document.
            IEnumerable<XElement> items = from item in xdoc.Descendants("Item")
                                          where item.Attribute("Id") != null && item.Attribute("Id").Value == id
                                          select item;
            if (items != null && items.Count() != 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 删除指定项及以其为父项的直接子项
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool DeleteItem(string id)
        {
            if (IsExistItem(id))
            {
                // Collected into a list before removal so that removing elements does not disturb
                // the query being enumerated. Only the entry and its direct children go; records
                // further down keep a ParId naming a removed entry.
                List<XElement> items = new List<XElement>(from item in xdoc.Descendants("Item")
                                                          where (item.Attribute("Id") != null && item.Attribute("Id").Value == id) || (item.Attribute("ParId") != null && item.Attribute("ParId").Value == id)
                                                          select item); 
                if (items != null && items.Count != 0)
                {
                    foreach (XElement t in items)
                    {
                        //从记录里面删除
                        t.Remove();
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// 更新某文件或文件夹信息
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public bool UpdateItem(ItemRecord record)
        {
            // A null record or unknown id returns false; otherwise the first element with that Id
            // is updated.
            if (record == null || !IsExistItem(record.id))
            {
                return false;
            }
            XElement item = (from el in xdoc.Descendants("Item")
                             where el.Attribute("Id") != null && el.Attribute("Id").Value == record.id
                             select el).ElementAt(0);
            // Id is left as it is; all other attributes, including the parent, are overwritten.
            item.SetAttributeValue("ParId", record.parentId);
            item.SetAttributeValue("Name", record.name);
            item.SetAttributeValue("IsFolder", record.isfolder);
            item.SetAttributeValue("Size", record.size);
            item.SetAttributeValue("Time", record.time);
            return true;
        }
        /// <summary>
        /// 保存配置文件
        /// </summary>
        public void Save()
        {
            // Overwrites the file with the whole in-memory document.
            this.xdoc.Save(this.LocalFileXmlConfigPath);
        }
        /// <summary>
        /// 根据id获取数据记录
        /// </summary>
        /// <param name="id"></param>
        /// <param name="record"></param>
        /// <returns></returns>
        public bool GetItem(string id, out ItemRecord record)
        {
            record = null;
            IEnumerable<XElement> items = from item in xdoc.Descendants("Item")
                                          where item.Attribute("Id") != null && item.Attribute("Id").Value == id
                                          select item;
            if (items != null && items.Count() != 0)
            {
                XElement item = items.ElementAt(0);
                // A missing ParId reads as null; Id, Name, Size, Time and IsFolder must be present
                // and parse, or this throws.
                record = new ItemRecord(item.Attribute("ParId")==null?null:item.Attribute("ParId").Value.ToString(), item.Attribute("Id").Value.ToString(), item.Attribute("Name").Value.ToString(), double.Parse(item.Attribute("Size").Value), double.Parse(item.Attribute("Time").Value), bool.Parse(item.Attribute("IsFolder").Value));
            }
            return record != null;
        }
        /// <summary>
        /// 获取父项parentId下的直接子项
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="records"></param>
        /// <returns></returns>
        public bool GetItems(string parentId, out ItemRecord[] records)
        {
            // records stays null when nothing matches, and the method returns true either way, so
            // callers check records rather than the result.
            records = null;
            IEnumerable<XElement> items = from item in xdoc.Descendants("Item")
                                          where item.Attribute("ParId") != null && item.Attribute("ParId").Value == parentId
                                          select item;
            if (items != null && items.Count() != 0)
            {
                List<ItemRecord> records1 = new List<ItemRecord>(); ;
                foreach (var item in items)
                {
                    records1.Add(new ItemRecord(item.Attribute("ParId") == null ? null : item.Attribute("ParId").Value.ToString(), item.Attribute("Id").Value.ToString(), item.Attribute("Name").Value.ToString(), double.Parse(item.Attribute("Size").Value), double.Parse(item.Attribute("Time").Value), bool.Parse(item.Attribute("IsFolder").Value)));
                }
                records = records1.ToArray();
            }
            return true;
        }
    }
}
