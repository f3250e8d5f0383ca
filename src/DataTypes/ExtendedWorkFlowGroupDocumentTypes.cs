using System;
using System.Collections.Generic;
using System.Linq;
using umbraco.cms.businesslogic.web;
using umbraco.cms.businesslogic.datatype.controls;
using System.Web.UI.WebControls;
using System.Web.UI;


namespace ExtendedWorkFlow.DataTypes
{
	[ToolboxData("<{0}:ExtendedWorkFlowGroupDocumentTypes runat=server></{0}:ExtendedWorkFlowGroupDocumentTypes>")]
    public class ExtendedWorkFlowGroupDocumentTypes : ListBoxMoveBase
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Child controls must exist before the add and remove handlers are attached and before
			// Source or Destination are used.
			EnsureChildControls();
			
			this.AddClicked += new EventHandler(this._Add_Click);
			this.RemoveClicked += new EventHandler(this._Remove_Click);
		}


		public string Selected
		{
			get
			{
				EnsureChildControls();
				List<string> Selected = new List<string>();
				foreach (ListItem cItem in Destination.Items)
					Selected.Add(cItem.Value);
				// Gives the chosen ids as one comma-joined string, for example "1051,1062"; empty
				// when nothing is chosen.
				return string.Join(",", Selected.ToArray());
			}
			set
			{
				EnsureChildControls();
				// Parts that are not numeric, including empties from ",,", are skipped, and ids
				// already listed are not added twice.
				string[] DocTypes = value.Split(",".ToCharArray());
                foreach (string Id in DocTypes)
                {
                    //only do this if the Id was numeric... which means its valid and its a connvert safe zone.)
                    if (umbraco.helper.IsNumeric(Id))
                        AddDocumentTypeToDestination(Convert.ToInt32(Id));
                }
			}
		}

		/// <summary>
		/// Sort of the start of the child controls.  Here we will insert the sources.
		/// </summary>
		protected override void ChildControlsCreated()
		{
			// Only on first load, since on postback the source list comes back from view state;
			// refilling it would list every type twice.
			if (!Page.IsPostBack)
			{
				SetInitalSources();
			}
		}

		/// <summary>
		/// Here we bind the inital sources upon loading the control.
		/// </summary>
		private void SetInitalSources()
		{
			foreach (DocumentType aDocType in DocumentType.GetAllAsList())
				if (!aDocType.Text.StartsWith("ExtendedWorkFlow"))
					Source.Items.Add(new ListItem(aDocType.Text, aDocType.Id.ToString()));
		}

		/// <summary>
		/// Adds a workflow document taht doesn't exist yet int the destination
		/// </summary>
		/// <param name="DocumentTypeId">The document type id</param>
		private void AddDocumentTypeToDestination(int DocumentTypeId)
		{
			try
			{
				DocumentType aDocType = new DocumentType(DocumentTypeId);
                // Id 0 marks a document type that did not load; such ids and any exception are
                // dropped silently.
                if (aDocType != null && aDocType.Id != 0)
                {
                    if (Destination.Items.FindByValue(DocumentTypeId.ToString()) == null)
                        Destination.Items.Add(new ListItem(aDocType.Text, aDocType.Id.ToString()));
                }
			}
			catch{}
		}

		#region Events
		/// <summary>
		/// See the definations for below, the remove click removes elemnts from
		/// the destination control
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _Remove_Click(object sender, EventArgs e)
		{
			List<ListItem> found = new List<ListItem>();
			// Selected items are gathered first and removed after, since removing while looping
			// over Items would change the collection mid-loop.
			if (Destination.SelectedItem != null)
			{
				foreach (ListItem cItem in Destination.Items)
					if (cItem.Selected)
						found.Add(cItem);
				foreach (ListItem cItem in found)
					Destination.Items.Remove(cItem);
			}

		}

		/// <summary>
		/// Handles th add click from the source container, asigns to the destination container
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _Add_Click(object sender, EventArgs e)
		{
			//check to see if the item is in the Destination already
			if (Source.SelectedItem != null)
			{
				foreach (ListItem cItem in Source.Items)
					//the cItem has been selected to be put into destiantion
					if (cItem.Selected)
						AddDocumentTypeToDestination(Convert.ToInt32(cItem.Value));
			}
		}

		#endregion

	}
}
