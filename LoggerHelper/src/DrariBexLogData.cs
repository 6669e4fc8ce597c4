/*
 * Holds one log event as ten public string fields, each mapped by XmlElement to a lower-case
 * element of the same name so the object can be written to and read from XML. LoggerWriter writes
 * one instance per file.
 */
using System;
using System.Xml.Serialization;

namespace LoggerHelper
{
    [Serializable]
    public class DrariBexLogData
    {
        /// <summary>
        /// The CheckIfNeedLog methods compare this value against their fixed list of IDs.
        /// </summary>
        [XmlElement("eventId")]
        public String eventId;
        [XmlElement("extensions")]
        public String extensions;
        [XmlElement("inputData")]
        public String inputData;
        [XmlElement("moduleId")]
        public String moduleId;
        [XmlElement("objectId")]
        public String objectId;
        [XmlElement("objectType")]
        public String objectType;
        /// <summary>
        /// This must be non-null because LoggerWriter builds the file name from it.
        /// </summary>
        [XmlElement("timeStamp")]
        public String timeStamp;
        [XmlElement("userId")]
        public String userId;
        [XmlElement("mac")]
        public String mac;
        [XmlElement("ip")]
        public String ip;
    }
}
