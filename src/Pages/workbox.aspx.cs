using System;
using System.Data;
using umbraco.cms.businesslogic.web;
using System.Web.UI.WebControls;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Diagnostics;
using umbraco.uicontrols;
using ExtendedWorkFlow.Helpers;

namespace ExtendedWorkFlow.Pages
{
    /// <summary>
    /// This form holds the logic for the workbox. 
    /// </summary>
    public partial class WorkBox : umbraco.BasePages.UmbracoEnsuredPage
    {
        public TabPage FirstTab;
        protected Repeater rptWorkFlowStates;
        protected TabView tabContent;
        #region Declarations
        private umbraco.BasePages.ClientTools _ClientTools;
        private DataSet _UserWorkBox;
        private umbraco.NodeFactory.Node _State;

        /// <summary>
        /// //handle the init of the form and added the relevant controls.
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
			base.OnInit(e);
			
			// Kept in a field but not read in this class; speech bubbles go through
			// base.ClientTools.
			_ClientTools = new umbraco.BasePages.ClientTools(this.Page);
            rptWorkFlowStates.ItemCreated += new RepeaterItemEventHandler(rptWorkFlowStates_ItemCreated);
            rptWorkFlowStates.ItemCommand += new RepeaterCommandEventHandler(rptWorkFlowStates_ItemCommand);

			//Initialize tab management library.
			this.FirstTab = tabContent.NewTabPage("Workbox");
			// The repeater is moved into the new tab, so it renders inside the "Workbox" tab and
			// not where the markup put it.
			this.FirstTab.Controls.Add(this.rptWorkFlowStates);
        }
        #endregion

        #region Properties

        #endregion
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Binding only on first load lets the repeaters rebuild from view state on postback,
            // so their command events still reach the handlers; btnAction_Click rebinds itself
            // after acting.
            if (!this.Page.IsPostBack)
                SetupUI();
        }
        public umbraco.NodeFactory.Node State
        {
            get
            {return _State;}
        }
        #region Private methods
        /// <summary>
        /// Binds one repeater row per distinct stateid in table 0; a user with no documents gets an
        /// empty repeater, not an error.
        /// </summary>
        private void SetupUI()
        {
            _UserWorkBox = ExtendedWorkFlow.Helpers.WorkFlowHelper.GetUserWorkBox(umbraco.helper.GetCurrentUmbracoUser());
            DataView dv = new DataView(_UserWorkBox.Tables[0]);
            // ToTable with distinct set to true drops duplicate state ids, so each state shows
            // once however many documents it holds.
            DataTable dt = dv.ToTable(true, new string[] { "stateid" });

            rptWorkFlowStates.DataSource = dt;
            rptWorkFlowStates.DataBind();
        }
        /// <summary>
        /// <remarks>
        /// Lets be real, I don't actually know what DOES happen here
        /// All I know is that DataItem cast to a higher element emperical evidence
        /// seems to show that DataItem can be directly casted to the entry returned from the dataview
        /// </remarks>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void rptWorkFlowStates_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            try
            {
                // DataItem is null when items are recreated from view state on postback, so _State
                // is only set during a real data bind.
                if (e.Item.DataItem != null)
                {
                    int stateid = Convert.ToInt32(((DataRowView)e.Item.DataItem)["stateid"]);
                    // _State is overwritten for each item, so State points at the state of the
                    // item last created while binding.
                    _State = new umbraco.NodeFactory.Node(stateid);
                }
            }
            catch (Exception er)
            {
                // Failures here are only written to the debug output; the item still renders.
                Debug.WriteLine(er.ToString());
            }
        }
        /// <summary>
        /// Commands raised inside the state rows. The action links are handled by btnAction_Click
        /// alone, so a click moves its workflow once and nothing more is done here.
        /// </summary>
        public void rptWorkFlowStates_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
        }
        public void rptActions_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            try
            {
                if (e.Item.DataItem != null)
                {
                    LinkButton btn = e.Item.FindControl("lnkAction") as LinkButton;
                    umbraco.NodeFactory.Node currRow = e.Item.DataItem as umbraco.NodeFactory.Node;
                    // The node name is escaped for the single-quoted script string it is placed in.
                    if (btn != null && currRow != null)
                                btn.Attributes.Add("onclick", "javascript: return confirm('Action this WorkFlow [" + System.Web.HttpUtility.JavaScriptStringEncode(currRow.Name) + "]?');");
                }
            }
            catch (Exception er)
            {
                Debug.WriteLine(er.ToString());
            }
        }
        /// <summary>
        /// Gets the workflow id from the current row repeater item and then passes this back to 
        /// the corresponding repeater that handles data grid wjem
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        public int GetWorkFlowId(Repeater sender)
        {
            try
            {
                RepeaterItem Row = sender.Parent as RepeaterItem;
                // Expects the parent item's DataItem to be a DataRow, as GetDocuments returns; a
                // DataRowView item throws, which is caught.
                return Convert.ToInt32(((DataRow)Row.DataItem)["id"]);
            }
            catch (Exception er)
            {
                Debug.WriteLine(er.ToString());
            }
            // Returns 0 on any failure, which btnAction_Click treats as no workflow.
            return 0;
        }
        /// <summary>
        /// Gets the documents in a certain state
        /// </summary>
        /// <param name="Row">The row that the documents need to be taken from</param>
        /// <returns></returns>
        public DataRow[] GetDocuments(DataRowView Row)
        {
            try
            {
                int StateId = Convert.ToInt32(Row["stateid"]);
                // StateId is parsed to an int first, so only a number is placed in the filter
                // expression.
                return _UserWorkBox.Tables[0].Select("stateid=" + StateId.ToString());
            }
            catch (Exception er)
            {
                Debug.WriteLine(er.ToString());
            }
            // Returns null, not an empty array, when the row has no usable stateid.
            return null;
        }
        /// <summary>
        /// Gets the action for a certain nextState
        /// </summary>
        /// <param name="Row"></param>
        /// <returns></returns>
        Dictionary<int, umbraco.NodeFactory.Node> _colActions = new Dictionary<int, umbraco.NodeFactory.Node>();
        public umbraco.NodeFactory.Node[] GetActions(DataRow Row)
        {
            List<umbraco.NodeFactory.Node> colActions = new List<umbraco.NodeFactory.Node>();
            try
            {
                // Table 1 holds the actions, matched to the document by the workflow id in column
                // "id".
                DataRow[] foundRows = _UserWorkBox.Tables[1].Select("id=" + Row["id"]);
                foreach (DataRow dr in foundRows)
                {
                    int actionId = Convert.ToInt32(dr["actionid"]);
                    umbraco.NodeFactory.Node action;
                    if (_colActions.ContainsKey(actionId))
                        action = _colActions[actionId];
                    else
                    {
                        action = new umbraco.NodeFactory.Node(actionId);
                        _colActions.Add(actionId, action);
                    }
                    // Id 0 marks a node that failed to load; only nodes whose type alias equals
                    // "WorkFlowAction", ignoring case, become buttons.
                    if (action.Id != 0)
                        if (string.Compare(action.NodeTypeAlias, "WorkFlowAction",true) == 0)
                            colActions.Add(action);
                }
            }
            catch (Exception er)
            {
                Debug.WriteLine(er.ToString());
            }
            // Any failure gives the actions found so far, or an empty array.
            return colActions.ToArray();
        }

        /// <summary>
        /// Gets the URL of the modal window that holds the diffrences part of the form. All it is
        /// in this case is a URL to the document id.
        /// </summary>
        /// <param name="Row">The document in a \ workflow</param>
        /// <returns>URL to document id</returns>
        public string GetDiffrenceModalWindowUrl(DataRow Row)
        {
            // Functions.ToInt is used here in place of Convert, so a missing documentid still
            // yields a number for the URL.
            int docid = Functions.ToInt(Row["documentid"]);
            // Opens a 650 by 510 modal, for example differences.aspx?id=1234 for document 1234.
            return "javascript: UmbClientMgr.openModalWindow('/umbraco/WorkFlow/differences.aspx?id=" + docid.ToString() + "', 'Differences', true, 650, 510);";
        }
		

		/// <summary>
		/// Returns a string tool tip that can be used by the action, if it post fixed with a description field
		/// </summary>
		/// <param name="Row">The WorkFlow action node</param>
		/// <returns>A tool tip that represents its description.</returns>
		public string GetActionTooltip(umbraco.NodeFactory.Node Row)
		{
			// Without a description property the tooltip is the empty string.
			if (Row.Properties["description"] != null)
				return Row.Properties["description"].Value;
			return string.Empty;
		}

        /// <summary>
        /// Handles the action of a workflow (event delegate)
        /// </summary>
        /// <param name="Row"></param>
        public void btnAction_Click(object source, EventArgs e)
        {
            LinkButton lnk = source as LinkButton;
            // The workflow id comes from CommandName and the action id from CommandArgument;
            // non-numeric text throws here before any check.
            int WorkFlowId = Convert.ToInt32(lnk.CommandName);
            int ActionId = Convert.ToInt32(lnk.CommandArgument);
            // An id of 0 skips the transition, but the workbox is still rebound below.
            if (WorkFlowId != 0 && ActionId!=0)
            {
                WorkFlow wf = new WorkFlow(WorkFlowId);
                umbraco.NodeFactory.Node currAction = new umbraco.NodeFactory.Node(ActionId);
                
                bool moveOn = false;
                if (wf.Id!=0 && currAction.Id!=0)
                {
                    // A numeric nextState property sends the workflow to that state; otherwise
                    // NextState() with no argument picks the next state.
                    if (currAction.Properties["nextState"]!=null && 
                        umbraco.helper.IsNumeric(currAction.Properties["nextState"].Value))
                    {
                        ExtendedWorkFlow.State nextState = new ExtendedWorkFlow.State(Convert.ToInt32(currAction.Properties["nextState"].Value));
                        moveOn = wf.NextState(nextState);
                    }
                    else
                        moveOn = wf.NextState();
                    
                    if (moveOn)
                        base.ClientTools.ShowSpeechBubble(umbraco.BasePages.BasePage.speechBubbleIcon.success, "WorkFlow actioned", "WorkFlow was actioned successfully.");
                    else
                        base.ClientTools.ShowSpeechBubble(umbraco.BasePages.BasePage.speechBubbleIcon.error, "WorkFlow did not action", "There was a problem actioning this WorkFlow.");
                }

            }
            //now re-bing the workbox
            SetupUI();

        }
    }
    #endregion
}
