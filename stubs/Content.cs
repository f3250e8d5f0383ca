// Stand-in for the host CMS's published content: umbraco.content (the published-content XML file
// named by the appSetting umbracoContentXML), umbraco.NodeFactory.Node that reads it, and
// umbraco.helper.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;
using umbraco.interfaces;

namespace umbraco.interfaces
{
    public interface INode
    {
        int Id { get; }
        string Name { get; }
    }

    public interface IProperty
    {
        string Alias { get; }
        string Value { get; }
    }
}

namespace umbraco
{
    /// <summary>
    /// The published content: &lt;root id="-1"&gt;, each node an element named by its document type
    /// alias with id, parentID, nodeName and sortOrder attributes, each property a child element
    /// named by its alias.
    /// </summary>
    public class content
    {
        private static readonly content _Instance = new content();
        private static readonly object _Lock = new object();

        public static content Instance
        {
            get { return _Instance; }
        }

        /// <summary>
        /// Read from the file on each call, so every publish is seen at once.
        /// </summary>
        public XmlDocument XmlContent
        {
            get
            {
                XmlDocument _Xml = new XmlDocument();
                lock (_Lock)
                    _Xml.Load(FilePath);
                return _Xml;
            }
        }

        /// <summary>
        /// Loads the file, lets Change alter it and writes it back, under one lock.
        /// </summary>
        public void Update(Action<XmlDocument> Change)
        {
            lock (_Lock)
            {
                XmlDocument _Xml = new XmlDocument();
                _Xml.Load(FilePath);
                Change(_Xml);
                _Xml.Save(FilePath);
            }
        }

        private static string FilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["umbracoContentXML"]); }
        }
    }

    public class helper
    {
        public static bool IsNumeric(string Number)
        {
            int _Value;
            return int.TryParse(Number, out _Value);
        }

        public static BusinessLogic.User GetCurrentUmbracoUser()
        {
            return BusinessLogic.User.GetCurrent();
        }
    }
}

namespace umbraco.NodeFactory
{
    /// <summary>
    /// A node's properties; the alias indexer gives null for a property the node lacks.
    /// </summary>
    public class Properties : List<IProperty>
    {
        public IProperty this[string Alias]
        {
            get { return Find(_Property => _Property.Alias == Alias); }
        }

        internal void Add(string Alias, string Value)
        {
            Add(new Property { Alias = Alias, Value = Value });
        }

        private class Property : IProperty
        {
            public string Alias { get; set; }
            public string Value { get; set; }
        }
    }

    /// <summary>
    /// A published node. Id is 0 when the published content holds no such node, -1 for the root.
    /// </summary>
    public class Node : INode
    {
        private readonly XmlElement _Element;
        private readonly Properties _Properties = new Properties();

        public Node(int NodeId) : this(content.Instance.XmlContent.SelectSingleNode("//*[@id='" + NodeId + "']") as XmlElement)
        {
        }

        private Node(XmlElement Element)
        {
            _Element = Element;
            if (_Element != null)
                foreach (XmlElement _Child in _Element.ChildNodes.OfType<XmlElement>().Where(_Child => !_Child.HasAttribute("id")))
                    _Properties.Add(_Child.Name, _Child.InnerText);
        }

        public int Id
        {
            get { return _Element == null ? 0 : int.Parse(_Element.GetAttribute("id")); }
        }
        public string Name
        {
            get { return _Element == null ? null : _Element.GetAttribute("nodeName"); }
        }
        public string NodeTypeAlias
        {
            get { return _Element == null ? null : _Element.Name; }
        }
        public Properties Properties
        {
            get { return _Properties; }
        }
        /// <summary>
        /// The child nodes in document order.
        /// </summary>
        public List<Node> Children
        {
            get
            {
                if (_Element == null)
                    return new List<Node>();
                return _Element.ChildNodes.OfType<XmlElement>().Where(_Child => _Child.HasAttribute("id")).Select(_Child => new Node(_Child)).ToList();
            }
        }
        public List<INode> ChildrenAsList
        {
            get { return Children.Cast<INode>().ToList(); }
        }

        public IProperty GetProperty(string Alias)
        {
            return _Properties[Alias];
        }
    }
}
