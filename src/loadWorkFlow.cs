/*
 * Umbraco tree for the workflow section. The root uses folder icons and the id "init". Rendering
 * the root's children adds a single WorkBox node; clicking it calls the openWorkBox script emitted
 * by RenderJS, which loads workbox.aspx into the right-hand frame.
 */
using System;
using System.Linq;
using System.Text;
using umbraco.cms.presentation.Trees;
using ExtendedWorkFlow;

namespace ExtendedWorkFlow
{
    public class loadWorkFlow : BaseTree
    {
        public loadWorkFlow(string application) : base(application) { }

        protected override void CreateRootNode(ref XmlTreeNode rootNode)
        {
            rootNode.Icon = ".sprTreeFolder";
            rootNode.OpenIcon = ".sprTreeFolder_o";
            rootNode.NodeType = "init" + TreeAlias;
            rootNode.NodeID = "init";
        }

        public override void Render(ref XmlTree Tree)
        {
            // An empty NodeKey means the root is being expanded; any other node renders no
            // children.
            if (NodeKey == string.Empty)
            {
                XmlTreeNode optionNode = XmlTreeNode.Create(this);
                optionNode.NodeID = "1";
                optionNode.Text = "WorkBox";
                optionNode.Icon = "folder.gif";
                // The function name must match the one written by RenderJS.
                optionNode.Action = "javascript:openWorkBox()";
                Tree.Add(optionNode);
            }
        }

		public override void RenderJS(ref System.Text.StringBuilder Javascript)
		{
			Javascript.Append(@"
                function openWorkBox() {
                    parent.right.document.location.href = 'WorkFlow/workbox.aspx';
                }
			");
		}
    }
}
