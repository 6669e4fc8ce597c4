/*
 * Flat public-field record of one cached entry: LocalFileRecordManager builds it from an
 * ItemModel, and XmlLocalCache stores it as the attributes of an Item element, with parentId
 * linking it to its folder.
 */
using System.Xml.Serialization;

namespace DrariBex.SkyDrive.Core
{
    public class ItemRecord
    {
        /// <summary>
        /// 父Id
        /// </summary>
        public string parentId;
        /// <summary>
        /// Id
        /// </summary>
        public string id;
        /// <summary>
        /// 名字
        /// </summary>
        public string name;
        /// <summary>
        /// 大小
        /// </summary>
        public double size;
        /// <summary>
        /// 修改时间
        /// </summary>
        public double time;
        /// <summary>
        /// 是否是文件夹
        /// </summary>
        public bool isfolder;
        public ItemRecord()
        {
        }
        /// <summary>
        /// Copies the values as given without checks; a null parentId is rejected later by
        /// XmlLocalCache.AddItem unless the id is document.
        /// </summary>
        public ItemRecord(string parentId, string id, string name, double size, double time, bool isfolder)
        {
            this.parentId = parentId;
            this.id = id;
            this.name = name;
            this.size = size;
            this.time = time;
            this.isfolder = isfolder;
        }
    }
}
