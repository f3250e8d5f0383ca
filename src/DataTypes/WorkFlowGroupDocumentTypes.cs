/*
 * An ASP.NET UpdatePanel control for picking document types into a right-hand list, which the
 * Selected property exposes as a comma-separated string of Ids. CreateChildControls lays out a
 * source list, Add and Remove buttons and a destination list in one table row, and fills the
 * source list only on first load. Add and the Selected setter both go through
 * AddDocumentTypeToDestination, which drops unknown or repeated Ids. Remove deletes the selected
 * destination item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using umbraco.cms.businesslogic.web;

namespace ExtendedWorkFlow.DataTypes
{
    [System.Web.UI.ToolboxData("<{0}:WorkFlowGroupDocumentTypes runat=server></{0}:WorkFlowGroupDocumentTypes>")]
    public class WorkFlowGroupDocumentTypes : System.Web.UI.UpdatePanel
    {
        /// <summary>
        /// Both buttons use this width, so they render the same size inside the 75px middle cell.
        /// </summary>
        private System.Web.UI.WebControls.Unit _ButtonWidth = new System.Web.UI.WebControls.Unit("60px");
        private ListBox _SourceDocumentTypes;
        private ListBox _DestinationDocumentTypes;
        private System.Web.UI.WebControls.Button _Add;
        private System.Web.UI.WebControls.Button _Remove;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Builds the list boxes early, and Selected calls EnsureChildControls too, so reading
            // or setting it before this point still works.
            EnsureChildControls();
        }

        public string Selected
        {
            get
            {
                EnsureChildControls();
                List<string> Result = new List<string>();
                // Reads only the destination list, in display order, so an empty list gives an
                // empty string.
                foreach (System.Web.UI.WebControls.ListItem DocumentType in _DestinationDocumentTypes.Items)
                    Result.Add(DocumentType.Value);
                return string.Join(",", Result.ToArray());
            }
            set
            {
                EnsureChildControls();
                // Entries are added to what the destination already holds. For "12,x,12", "x" is
                // skipped and 12 is added once, because AddDocumentTypeToDestination ignores Ids
                // already listed.
                string[] DocumentTypes = value.Split(",".ToCharArray());
                foreach (string DocumentTypeString in DocumentTypes)
                {
                    if (umbraco.helper.IsNumeric(DocumentTypeString))
                        AddDocumentTypeToDestination(Convert.ToInt32(DocumentTypeString));
                }
            }
        }


        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Added via source its a little tidier
            System.Web.UI.WebControls.Table Layout = new System.Web.UI.WebControls.Table();
            System.Web.UI.WebControls.TableRow Row = new System.Web.UI.WebControls.TableRow();
            System.Web.UI.WebControls.TableCell LeftSide = new System.Web.UI.WebControls.TableCell();
            System.Web.UI.WebControls.TableCell Middle = new System.Web.UI.WebControls.TableCell();
            System.Web.UI.WebControls.TableCell RightSide = new System.Web.UI.WebControls.TableCell();
            Middle.Style.Add("text-align", "center");
            Middle.Width = new System.Web.UI.WebControls.Unit("75px");

            _SourceDocumentTypes = new ListBox();
            _SourceDocumentTypes.Width = new System.Web.UI.WebControls.Unit("300px");
            _SourceDocumentTypes.Height = new System.Web.UI.WebControls.Unit("150px");
            _DestinationDocumentTypes = new ListBox();
            _DestinationDocumentTypes.Width = new System.Web.UI.WebControls.Unit("300px"); ;
            _DestinationDocumentTypes.Height = new System.Web.UI.WebControls.Unit("150px");

            _Add = new System.Web.UI.WebControls.Button();
            _Add.Text = "Add"; _Add.Width = _ButtonWidth;
            _Remove = new System.Web.UI.WebControls.Button();
            _Remove.Text = "Remove"; _Remove.Width = _ButtonWidth;

            LeftSide.Controls.Add(_SourceDocumentTypes);
            Middle.Controls.Add(_Add);
            Middle.Controls.Add(_Remove);
            RightSide.Controls.Add(_DestinationDocumentTypes);
            Row.Cells.Add(LeftSide);
            Row.Cells.Add(Middle);
            Row.Cells.Add(RightSide);
            Layout.Rows.Add(Row);
            this.ContentTemplateContainer.Controls.Add(Layout);

            _Add.Click += new EventHandler(_Add_Click);
            _Remove.Click += new EventHandler(_Remove_Click);

            // On a postback the list items come back from view state, so filling the source list
            // again would show every type twice.
            if (!this.Page.IsPostBack)
            {
                SetInitalSources();
            }
        }

        private void SetInitalSources()
        {
            // Each item uses the type's text as its label and its Id as its value, which is the
            // value the Add handler parses back.
            foreach (DocumentType DocType in DocumentType.GetAllAsList())
                if (DocType.MasterContentType == 0) // We dont want to do others, because thats what document type inheritance is for
                    this._SourceDocumentTypes.Items.Add(new System.Web.UI.WebControls.ListItem(DocType.Text, DocType.Id.ToString()));
        }

        private void AddDocumentTypeToDestination(int DocumentTypeId)
        {
            DocumentType DocType = new DocumentType(DocumentTypeId);
            // A type is added only if its loaded Id is nonzero, and FindByValue keeps each Id in
            // the destination list once.
            if (DocType != null && DocType.Id != 0)
            {
                if (this._DestinationDocumentTypes.Items.FindByValue(DocumentTypeId.ToString()) == null)
                    this._DestinationDocumentTypes.Items.Add(new System.Web.UI.WebControls.ListItem(DocType.Text, DocType.Id.ToString()));
            }
        }

        private void _Remove_Click(object sender, EventArgs e)
        {
            if (this._DestinationDocumentTypes.SelectedItem != null)
            {
                // Removes only the selected item and does nothing when no destination item is
                // selected.
                int SelectedIndex = this._DestinationDocumentTypes.SelectedIndex;
                this._DestinationDocumentTypes.Items.RemoveAt(SelectedIndex);
            }
        }

        private void _Add_Click(object sender, EventArgs e)
        {
            // The source list is left unchanged, so the same type can be added again after it has
            // been removed.
            if (this._SourceDocumentTypes.SelectedItem != null)
                AddDocumentTypeToDestination(Convert.ToInt32(this._SourceDocumentTypes.SelectedValue));
        }        
    }
}
