/*
 * XML-serializable wrapper holding an array of FileInfoRecord entries.
 */
using System;
using System.Xml.Serialization;


namespace DrariBex.Core.Data
{
    [Serializable] 
    [XmlInclude(typeof(FileInfoRecord))]
    public class FileListInfo
    {
        public FileInfoRecord[] list;
    }
}
