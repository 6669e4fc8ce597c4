/*
 * Wraps one XML file that is loaded once and queried by XPath. The read methods look values up in
 * the in-memory document, while each write method changes it and then saves the whole document
 * back to the same file. An empty attribute name has a set meaning in each method: Read and Update
 * use the element's inner text, and Delete removes the whole node. Every failure is rethrown as a
 * plain Exception carrying only a formatted message, whether from a bad XPath, a node that is not
 * found or a missing attribute.
 */
using System;
using System.Xml;
using System.IO;

namespace DrariBex.Contacts.VideoPlayer
{
    public class CXpathXml
    {
        /// <summary>
        /// In-memory copy of the file that every method reads and changes. Another instance over
        /// the same file holds its own copy and does not see these edits.
        /// </summary>
        private XmlDocument mXmlDoc;
        private String path;
        public CXpathXml(String path)
        {
            mXmlDoc = new XmlDocument();
            // With no resolver set, the document does not fetch external resources such as DTDs or
            // entities that the file refers to.
            mXmlDoc.XmlResolver = null;
            try
            {
                // A relative path is resolved against the process's current directory. A missing
                // file throws here, so no instance exists without a loaded document.
                if (File.Exists(path))
                {
                    this.path = path;
                    mXmlDoc.Load(path);
                }
                else
                {
                    throw new Exception(String.Format("文件{0}不存在!", path));
                }
            }
            catch (Exception e)
            {
                // Any load error, including malformed XML, is rethrown with only its message kept.
                throw new Exception(e.Message);
            }
        }
        /// <summary>
        /// 读取属性
        /// </summary>
        /// <param name="node">节点</param>
        /// <param name="attribute">属性</param>
        public String Read(String node, String attribute)
        {
            String value = "";
            try
            {
                XmlNode extractNode = mXmlDoc.SelectSingleNode(node);
                // If the node is not found or the attribute is absent, this line hits a null
                // reference, which the catch turns into the configuration error.
                value = attribute.Equals("") ? extractNode.InnerText : extractNode.Attributes[attribute].Value;
                return value;
            }
            catch
            {
                throw new Exception(String.Format("节点{0}或属性{1}配置错误!", node, attribute));
            }
        }
        /// <summary>
        /// 插入节点
        /// </summary>
        /// <param name="node">结点</param>
        /// <param name="element">元素</param>
        /// <param name="attribute">属性</param>
        /// <param name="value">插入的属性值</param>
        public void Insert(String node, String element, String attribute, String value)
        {
            try
            {
                XmlNode extractNode = mXmlDoc.SelectSingleNode(node);
                // If both element and attribute are empty, nothing is changed, but the document is
                // still saved. If only element is empty, the selected node must be an element or
                // the cast fails.
                if (element.Equals(""))
                {
                    if (!attribute.Equals(""))
                        ((XmlElement)extractNode).SetAttribute(attribute, value);
                }
                else
                {
                    XmlElement insertElement = mXmlDoc.CreateElement(element);
                    if (attribute.Equals(""))
                        insertElement.InnerText = value;
                    else
                        insertElement.SetAttribute(attribute, value);
                    // The new element is placed after the node's existing children.
                    extractNode.AppendChild(insertElement);
                }
                // Rewrites the whole file at the path given to the constructor.
                mXmlDoc.Save(path);
            }
            catch
            {
                throw new Exception(String.Format("节点{0}或属性{1}配置错误!", node, attribute));
            }
        }
        /// <summary>
        ///更新属性值
        /// </summary>
        /// <param name="node">节点</param>
        /// <param name="attribute">属性</param>
        /// <param name="value">更新的值</param>
        public void Update(String node, String attribute, String value)
        {
            try
            {
                XmlElement updateElement = (XmlElement)mXmlDoc.SelectSingleNode(node);
                if (attribute.Equals(""))
                    updateElement.InnerText = value;
                else
                    updateElement.SetAttribute(attribute, value);
                mXmlDoc.Save(path);
            }
            catch
            {
                throw new Exception(String.Format("节点{0}或属性{1}配置错误!", node, attribute));
            }
        }
        /// <summary>
        /// 删除属性
        /// </summary>
        /// <param name="node">节点</param>
        /// <param name="attribute">属性</param>
        public void Delete(String node, String attribute)
        {
            try
            {
                XmlNode deleteNode = mXmlDoc.SelectSingleNode(node);
                XmlElement deleteElement = (XmlElement)deleteNode;
                // With an empty attribute, the selected node and all its children are removed from
                // the parent.
                if (attribute.Equals(""))
                    deleteNode.ParentNode.RemoveChild(deleteNode);
                else
                    deleteElement.RemoveAttribute(attribute);
                mXmlDoc.Save(path);
            }
            catch
            {
                throw new Exception(String.Format("节点{0}或属性{1}配置错误!", node, attribute));
            }
        }
        /// <summary>
        /// 统计节点出现次数
        /// </summary>
        /// <param name="node">节点</param>
        /// <returns>次数</returns>
        public int NodeCount(String node)
        {
            try
            {
                // An XPath that matches nothing returns 0 instead of throwing; only an invalid
                // expression reaches the catch.
                return mXmlDoc.SelectNodes(node).Count;
            }
            catch
            {
                throw new Exception(String.Format("节点{0}配置错误!", node));
            }
        }
        /// <summary>
        /// 统计子节点出现次数
        /// </summary>
        public int ChildCount(String node)
        {
            try
            {
                // Counts every child node, including text and comment nodes, so an element holding
                // only text counts 1. A missing node throws.
                return mXmlDoc.SelectSingleNode(node).ChildNodes.Count;
            }
            catch
            {
                throw new Exception(String.Format("节点{0}配置错误!", node));
            }
        }
    }
}
