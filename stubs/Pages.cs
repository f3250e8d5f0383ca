// Stand-in for the host CMS's back-office pages and controls: umbraco.BasePages (page base
// classes, speech bubbles), umbraco.uicontrols (tabs), umbraco.controls (the content editor's
// property list) and the two host pages, the back-office shell (umbraco/default.aspx) and the
// content editor (umbraco/editContent.aspx).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using umbraco.BusinessLogic;
using umbraco.BusinessLogic.Actions;
using umbraco.cms.businesslogic.datatype;
using umbraco.cms.businesslogic.property;
using umbraco.cms.businesslogic.web;
using umbraco.cms.presentation.Trees;
using umbraco.DataLayer;

namespace umbraco.BasePages
{
    /// <summary>
    /// Shows speech bubbles through the master page's UmbSpeechBubble script.
    /// </summary>
    public class ClientTools
    {
        private readonly Page _Page;

        public ClientTools(Page Page)
        {
            _Page = Page;
        }

        public void ShowSpeechBubble(BasePage.speechBubbleIcon Icon, string Header, string Body)
        {
            string _Script = "UmbSpeechBubble.ShowMessage('" + Icon + "', '" + HttpUtility.JavaScriptStringEncode(Header) + "', '" + HttpUtility.JavaScriptStringEncode(Body) + "');";
            ScriptManager.RegisterStartupScript(_Page, typeof(ClientTools), "speechBubble", _Script, true);
        }
    }

    public class BasePage : Page
    {
        public enum speechBubbleIcon
        {
            save,
            info,
            error,
            success,
            warning
        }

        private ClientTools _ClientTools;

        public ClientTools ClientTools
        {
            get
            {
                if (_ClientTools == null)
                    _ClientTools = new ClientTools(this);
                return _ClientTools;
            }
        }
    }

    /// <summary>
    /// A back-office page; the signed-in user is the one picked in the shell.
    /// </summary>
    public class UmbracoEnsuredPage : BasePage
    {
    }
}

namespace umbraco.uicontrols
{
    public class TabPage : Panel
    {
        public string Text { get; set; }
    }

    /// <summary>
    /// Tabs: each TabPage's caption in a row above its contents.
    /// </summary>
    public class TabView : WebControl
    {
        public TabPage NewTabPage(string Text)
        {
            TabPage _TabPage = new TabPage { Text = Text, CssClass = "tabpage" };
            Controls.Add(_TabPage);
            return _TabPage;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div class=\"tabview\"><div class=\"tabs\">");
            foreach (TabPage _TabPage in Controls.OfType<TabPage>())
                writer.Write("<span class=\"tab\">" + HttpUtility.HtmlEncode(_TabPage.Text) + "</span>");
            writer.Write("</div>");
            RenderChildren(writer);
            writer.Write("</div>");
        }
    }
}

namespace umbraco.controls
{
    /// <summary>
    /// The content editor's properties: each with the data editor its property type names, else a
    /// text box.
    /// </summary>
    public class ContentControl : PlaceHolder
    {
        private readonly Document _Document;
        private readonly Dictionary<Property, AbstractDataEditor> _Editors = new Dictionary<Property, AbstractDataEditor>();
        private readonly Dictionary<Property, TextBox> _TextBoxes = new Dictionary<Property, TextBox>();

        public ContentControl(Document Document)
        {
            _Document = Document;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            foreach (Property _Property in _Document.GenericProperties)
            {
                Controls.Add(new LiteralControl("<div class=\"property\"><label>" + HttpUtility.HtmlEncode(_Property.PropertyType.Name) + "</label> "));
                AbstractDataEditor _Editor = cms.businesslogic.datatype.controls.Factory.DataType(_Property.PropertyType.Editor);
                if (_Editor != null)
                {
                    _Editor.Data.Value = _Property.Value;
                    _Editors.Add(_Property, _Editor);
                    Controls.Add(_Editor.DataEditorControl);
                }
                else
                {
                    TextBox _TextBox = new TextBox { ID = "prop_" + _Property.PropertyType.Alias, Text = Convert.ToString(_Property.Value) };
                    _TextBoxes.Add(_Property, _TextBox);
                    Controls.Add(_TextBox);
                }
                Controls.Add(new LiteralControl("</div>"));
            }
        }

        /// <summary>
        /// Each data editor saves first, then every value is stored.
        /// </summary>
        public void Save()
        {
            foreach (KeyValuePair<Property, AbstractDataEditor> _Editor in _Editors)
            {
                _Editor.Value.DataEditorControl.Save();
                if (_Editor.Value.Data.Value != null)
                    _Editor.Key.Value = _Editor.Value.Data.Value;
            }
            foreach (KeyValuePair<Property, TextBox> _TextBox in _TextBoxes)
                _TextBox.Key.Value = _TextBox.Value.Text;
        }
    }
}

namespace umbraco.cms.presentation
{
    /// <summary>
    /// The content editor, editContent.aspx?id=N: the document's properties, Save (ActionUpdate),
    /// Send to publish (ActionToPublish), Publish (then ActionPublish) and the audit trail.
    /// </summary>
    public class editContent : BasePages.UmbracoEnsuredPage
    {
        protected Literal litName;
        protected PlaceHolder plcProperties;
        protected Literal litAudit;
        private Document _Document;
        private controls.ContentControl _ContentControl;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            int _Id;
            int.TryParse(Request.QueryString["id"], out _Id);
            _Document = new Document(_Id);
            _ContentControl = new controls.ContentControl(_Document);
            plcProperties.Controls.Add(_ContentControl);
        }

        protected void Save_Click(object sender, EventArgs e)
        {
            _ContentControl.Save();
            Log.Add(LogTypes.Save, BusinessLogic.User.GetCurrent(), _Document.Id, "Save");
            BusinessLogic.Actions.Action.RunActionHandlers(_Document, ActionUpdate.Instance);
            ClientTools.ShowSpeechBubble(BasePages.BasePage.speechBubbleIcon.save, "Saved", "The document was saved.");
        }

        protected void SendToPublish_Click(object sender, EventArgs e)
        {
            _ContentControl.Save();
            Log.Add(LogTypes.SendToPublish, BusinessLogic.User.GetCurrent(), _Document.Id, "Send to publish");
            BusinessLogic.Actions.Action.RunActionHandlers(_Document, ActionToPublish.Instance);
            ClientTools.ShowSpeechBubble(BasePages.BasePage.speechBubbleIcon.info, "Sent to publish", "The document was sent to publish.");
        }

        protected void Publish_Click(object sender, EventArgs e)
        {
            _ContentControl.Save();
            if (_Document.PublishWithResult(BusinessLogic.User.GetCurrent()))
            {
                Log.Add(LogTypes.Publish, BusinessLogic.User.GetCurrent(), _Document.Id, "Publish");
                BusinessLogic.Actions.Action.RunActionHandlers(_Document, ActionPublish.Instance);
                ClientTools.ShowSpeechBubble(BasePages.BasePage.speechBubbleIcon.success, "Published", "The document was published.");
            }
            else
                ClientTools.ShowSpeechBubble(BasePages.BasePage.speechBubbleIcon.error, "Not published", "The parent is not published.");
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            litName.Text = HttpUtility.HtmlEncode(_Document.Text);
            StringBuilder _Audit = new StringBuilder("<table class=\"audit\">");
            ISqlHelper _SqlHelper = BusinessLogic.Application.SqlHelper;
            using (IRecordsReader _Reader = _SqlHelper.ExecuteReader("select l.Datestamp, u.userName, l.logHeader, l.logComment from umbracoLog l left join umbracoUser u on u.id = l.userId where l.NodeId = @id order by l.id", _SqlHelper.CreateParameter("@id", _Document.Id)))
                while (_Reader.Read())
                    _Audit.Append("<tr><td>" + _Reader.GetDateTime("Datestamp").ToString("yyyy-MM-dd HH:mm:ss") + "</td><td>" + HttpUtility.HtmlEncode(_Reader.GetString("userName")) + "</td><td>" + _Reader.GetString("logHeader") + "</td><td>" + HttpUtility.HtmlEncode(_Reader.GetString("logComment")) + "</td></tr>");
            litAudit.Text = _Audit.Append("</table>").ToString();
        }
    }

    /// <summary>
    /// The back-office shell, default.aspx: the user picker (the sign-in stand-in), the documents,
    /// each tree of the site's assemblies, and the frame named right.
    /// </summary>
    public class Default : Page
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Request.HttpMethod == "POST" && Request.Form["user"] != null)
            {
                Response.Cookies.Add(new HttpCookie(BusinessLogic.User.COOKIE, Request.Form["user"]) { Path = "/" });
                Response.Redirect(Request.Path);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            int _Current = BusinessLogic.User.GetCurrent().Id;
            StringBuilder _Html = new StringBuilder("<!DOCTYPE html><html><head><title>Back office</title></head><body style=\"display:flex;margin:0\"><div style=\"width:260px;padding:8px\">");
            _Html.Append("<form method=\"post\"><select name=\"user\" onchange=\"this.form.submit()\">");
            using (IRecordsReader _Reader = BusinessLogic.Application.SqlHelper.ExecuteReader("select id, userName from umbracoUser order by id"))
                while (_Reader.Read())
                    _Html.Append("<option value=\"" + _Reader.GetInt("id") + "\"" + (_Reader.GetInt("id") == _Current ? " selected" : "") + ">" + HttpUtility.HtmlEncode(_Reader.GetString("userName")) + "</option>");
            _Html.Append("</select></form><h4>Content</h4><ul>");
            using (IRecordsReader _Reader = BusinessLogic.Application.SqlHelper.ExecuteReader("select n.id, n.text from umbracoNode n inner join cmsContent c on c.nodeId = n.id order by n.id"))
                while (_Reader.Read())
                    _Html.Append("<li><a href=\"editContent.aspx?id=" + _Reader.GetInt("id") + "\" target=\"right\">" + HttpUtility.HtmlEncode(_Reader.GetString("text")) + "</a></li>");
            _Html.Append("</ul>");
            StringBuilder _Script = new StringBuilder();
            foreach (Type _Type in TypeFinder.FindClassesOfType<BaseTree>())
            {
                BaseTree _Tree = (BaseTree)Activator.CreateInstance(_Type, _Type.Name);
                XmlTree _XmlTree = new XmlTree();
                _Tree.Render(ref _XmlTree);
                _Tree.RenderJS(ref _Script);
                _Html.Append("<h4>" + HttpUtility.HtmlEncode(_Tree.RootNode.Text) + "</h4><ul>");
                foreach (XmlTreeNode _Node in _XmlTree)
                    _Html.Append("<li><a href=\"" + HttpUtility.HtmlAttributeEncode(_Node.Action) + "\">" + HttpUtility.HtmlEncode(_Node.Text) + "</a></li>");
                _Html.Append("</ul>");
            }
            _Html.Append("<script>" + _Script + "</script></div><iframe name=\"right\" src=\"about:blank\" style=\"flex:1;height:100vh;border:0;border-left:1px solid #ccc\"></iframe></body></html>");
            writer.Write(_Html.ToString());
        }
    }
}
