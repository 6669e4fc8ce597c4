// Stands in for the agsXMPP library (ag-software), which no registry serves.
// Does the real work: an XML element tree with attributes, text and children, written out as XML text.
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace agsXMPP.Xml.Dom
{
    /// <summary>
    /// XML元素
    /// </summary>
    public class Element
    {
        private readonly List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();
        private readonly List<Element> children = new List<Element>();

        public Element()
        {
        }

        public Element(string tagName)
        {
            TagName = tagName;
        }

        public Element(string tagName, string tagText)
            : this(tagName)
        {
            Value = tagText;
        }

        /// <summary>
        /// 标签名
        /// </summary>
        public string TagName { get; set; }

        /// <summary>
        /// 命名空间（xmlns属性）
        /// </summary>
        public string Namespace
        {
            get { return GetAttribute("xmlns"); }
            set { SetAttribute("xmlns", value); }
        }

        /// <summary>
        /// 元素文本
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 第一个子元素
        /// </summary>
        public Element FirstChild
        {
            get { return children.Count == 0 ? null : children[0]; }
        }

        /// <summary>
        /// 设置属性，值为null时移除
        /// </summary>
        public void SetAttribute(string name, string value)
        {
            int index = attributes.FindIndex(a => a.Key == name);
            if (value == null)
            {
                if (index >= 0)
                {
                    attributes.RemoveAt(index);
                }
                return;
            }
            if (index >= 0)
            {
                attributes[index] = new KeyValuePair<string, string>(name, value);
            }
            else
            {
                attributes.Add(new KeyValuePair<string, string>(name, value));
            }
        }

        /// <summary>
        /// 读取属性，没有时返回null
        /// </summary>
        public string GetAttribute(string name)
        {
            int index = attributes.FindIndex(a => a.Key == name);
            return index >= 0 ? attributes[index].Value : null;
        }

        public void AddChild(Element e)
        {
            children.Add(e);
        }

        /// <summary>
        /// 移除所有该标签名的子元素
        /// </summary>
        public void RemoveTag(string tagName)
        {
            children.RemoveAll(c => c.TagName == tagName);
        }

        /// <summary>
        /// 是否含有该标签名的元素（含下级）
        /// </summary>
        public bool HasTag(string tagName)
        {
            return SelectSingleElement(tagName) != null;
        }

        /// <summary>
        /// 按标签名查找第一个元素（深度优先，含下级）
        /// </summary>
        public Element SelectSingleElement(string tagName)
        {
            foreach (Element child in children)
            {
                if (child.TagName == tagName)
                {
                    return child;
                }
                Element found = child.SelectSingleElement(tagName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// 子元素文本
        /// </summary>
        public string GetTag(string tagName)
        {
            Element e = SelectSingleElement(tagName);
            return e == null ? null : e.Value;
        }

        /// <summary>
        /// 设置子元素文本，没有该子元素时添加
        /// </summary>
        public void SetTag(string tagName, string text)
        {
            Element e = children.Find(c => c.TagName == tagName);
            if (e == null)
            {
                AddChild(new Element(tagName, text));
            }
            else
            {
                e.Value = text;
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        private void WriteTo(StringBuilder sb)
        {
            sb.Append('<').Append(TagName);
            foreach (KeyValuePair<string, string> a in attributes)
            {
                sb.Append(' ').Append(a.Key).Append("=\"").Append(SecurityElement.Escape(a.Value)).Append('"');
            }
            if (string.IsNullOrEmpty(Value) && children.Count == 0)
            {
                sb.Append("/>");
                return;
            }
            sb.Append('>');
            if (!string.IsNullOrEmpty(Value))
            {
                sb.Append(SecurityElement.Escape(Value));
            }
            foreach (Element child in children)
            {
                child.WriteTo(sb);
            }
            sb.Append("</").Append(TagName).Append('>');
        }
    }
}
