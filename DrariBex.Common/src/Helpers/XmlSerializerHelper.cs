/*
 * Saves an object of type T to an XML file and reads it back with XmlSerializer, creating a new
 * serializer on each call.
 */
using System.IO;
using System.Xml.Serialization;

namespace DrariBex.Common.Helpers
{
    /// <summary>
    /// 把对象保存为XML文件，或从XML文件读出对象
    /// </summary>
    public static class XmlSerializerHelper<T>
    {
        /// <summary>
        /// 把对象写入文件（文件夹不存在时创建）
        /// </summary>
        public static void Serialize(string filePath, T obj)
        {
            string dir = Path.GetDirectoryName(filePath);
            // A bare file name has no directory part, so nothing is created and the file goes to
            // the current directory.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // FileMode.Create overwrites an existing file from the start.
            using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, obj);
            }
        }

        /// <summary>
        /// 从文件读出对象（文件不存在时为 null）
        /// </summary>
        public static void DeSerialize(string filePath, out T obj)
        {
            obj = default(T);
            // A missing file leaves obj as default(T); a file that exists but holds bad XML makes
            // Deserialize throw.
            if (!File.Exists(filePath))
            {
                return;
            }
            using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                obj = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
