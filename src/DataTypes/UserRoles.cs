/*
 * Specializes the picker to choose users and user types for the node named by the "id" query
 * string. On the first load the source list gets every user type and user, and the destination
 * gets those stored for the node. Add copies selected source entries that are not already in the
 * destination, and Remove drops selected destination entries. Item values take the form "id:t" or
 * "id:u" from WorkFlowHelper's queries. Save splits them back into id and type and rewrites the
 * node's stored rows.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using umbraco.DataLayer;
using ExtendedWorkFlow.Helpers;

namespace ExtendedWorkFlow.DataTypes
{
    [ToolboxData("<{0}:UserRoles runat=server></{0}:UserRoles>")]
    public class UserRoles : ListBoxMoveBase
    {
        /// <summary>
        /// Zero means no node id was given; with it, nothing is loaded into the destination and
        /// Save writes nothing.
        /// </summary>
        private int _Id;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Handlers are attached after base.OnInit has built the children and run
            // ChildControlsCreated; clicks are raised later in the postback, so they still reach
            // these handlers.
            EnsureChildControls();
            this.AddClicked += new EventHandler(_Add_Click);
            this.RemoveClicked += new EventHandler(_Remove_Click);
        }

        protected override void ChildControlsCreated()
        {
            // Runs on every request, postbacks included, so _Id is known when Save runs. A
            // non-numeric id makes Convert.ToInt32 throw.
            if (Page.Request.QueryString["id"] != null)
                _Id = Convert.ToInt32(Page.Request.QueryString["id"]);

            // Lists are bound only on the first load; rebinding on a postback would discard the
            // items the user has moved, which the lists carry in view state.
            if (!Page.IsPostBack)
            {
                SetInitalUserRoles();
                SetupNodeUserRoles();
            }
        }
        private void SetInitalUserRoles()
        {
            // DataBind reads the whole reader, so it can be disposed right after.
            using (IRecordsReader rr = WorkFlowHelper.GetUserRoles())
            {
                Source.DataSource = rr;
                Source.DataTextField = "name";
                Source.DataValueField = "uid";
                Source.DataBind();
            }
        }
        private void SetupNodeUserRoles()
        {
            if (_Id != 0)
            {
                using (IRecordsReader rr = WorkFlowHelper.GetUserRoles(_Id))
                {
                    Destination.DataSource = rr;
                    Destination.DataTextField = "name";
                    Destination.DataValueField = "uid";
                    Destination.DataBind();
                }
            }
        }

        private void _Remove_Click(object sender, EventArgs e)
        {
            // Selected items are gathered first and removed afterwards, because removing from
            // Items while enumerating it would throw.
            List<ListItem> Remove = new List<ListItem>();

            // SelectedItem is null when nothing is selected, and then the click does nothing.
            if (Destination.SelectedItem != null)
            {
                foreach (ListItem li in Destination.Items)
                    if (li.Selected)
                        Remove.Add(li);

                foreach (ListItem li in Remove)
                    Destination.Items.Remove(li);
            }
        }
        private void _Add_Click(object sender, EventArgs e)
        {
            if (Source.SelectedItem != null)
            {
                foreach (ListItem li in Source.Items)
                    if (li.Selected)
                        if (Destination.Items.FindByValue(li.Value) == null)
                            Destination.Items.Add(new ListItem(li.Text, li.Value));
            }
        }

        /// <summary>
        /// Replaces every role row for the node: all are deleted first, then one row is inserted
        /// per entry of the Destination list, whatever is selected.
        /// </summary>
        public void Save()
        {
            // With no node id, nothing is deleted or inserted.
            if (_Id != 0)
            {
                if (Destination != null)
                {
                    WorkFlowHelper.RemoveUserRolesFromNode(_Id);

                    string[] Values;

                    foreach (ListItem li in Destination.Items)
                    {
                        Values = li.Value.Split(":".ToCharArray());
                        // For the value "5:t", Values[0] is "5" and Values[1] is "t", so the row
                        // stored is id 5, type "t".
                        WorkFlowHelper.AddUserRoleToNode(_Id, Convert.ToInt32(Values[0]), Values[1]);
                    }
                }
            }
        }
    }
}
