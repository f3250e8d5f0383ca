// Stand-in for the host CMS's back-office trees (umbraco.cms.presentation.Trees): a tree renders
// its nodes and its script, and the back-office shell shows them.
using System.Collections.Generic;
using System.Text;

namespace umbraco.cms.presentation.Trees
{
    public class XmlTreeNode
    {
        public string Icon { get; set; }
        public string OpenIcon { get; set; }
        public string NodeType { get; set; }
        public string NodeID { get; set; }
        public string Text { get; set; }
        public string Action { get; set; }

        public static XmlTreeNode Create(BaseTree Tree)
        {
            return new XmlTreeNode();
        }
    }

    public class XmlTree : List<XmlTreeNode>
    {
    }

    /// <summary>
    /// NodeKey is empty when the tree's root level is asked for.
    /// </summary>
    public abstract class BaseTree
    {
        protected BaseTree(string application)
        {
            TreeAlias = application;
            NodeKey = string.Empty;
        }

        public string TreeAlias { get; private set; }
        public string NodeKey { get; set; }

        public XmlTreeNode RootNode
        {
            get
            {
                XmlTreeNode _Node = XmlTreeNode.Create(this);
                _Node.Text = TreeAlias;
                CreateRootNode(ref _Node);
                return _Node;
            }
        }

        protected abstract void CreateRootNode(ref XmlTreeNode rootNode);
        public abstract void Render(ref XmlTree Tree);
        public abstract void RenderJS(ref StringBuilder Javascript);
    }
}
