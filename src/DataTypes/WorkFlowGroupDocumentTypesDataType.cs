using System;
using System.Linq;

namespace ExtendedWorkFlow.DataTypes
{
	/// <summary>
	/// Stores the chosen document type Ids on a group as the comma-separated string produced by
	/// WorkFlowGroupDocumentTypes.Selected.
	/// </summary>
	public class WorkFlowGroupDocumentTypesDataType : umbraco.cms.businesslogic.datatype.AbstractDataEditor
	{
        private WorkFlowGroupDocumentTypes _WorkFlowGroupDocumentTypes = new WorkFlowGroupDocumentTypes();

		public WorkFlowGroupDocumentTypesDataType() 
		{
			// set the control to render
			base.RenderControl = _WorkFlowGroupDocumentTypes;

            // Populate the control with the existing data, if any
            _WorkFlowGroupDocumentTypes.Init += new EventHandler(WorkFlowGroupDocumentTypes_Initalised);

            //And attach to the save event, neccessary as we cannot inherit from UserControl or the DataEditorControl cannot attach to save event
            base.DataEditorControl.OnSave += new umbraco.cms.businesslogic.datatype.AbstractDataEditorControl.SaveEventHandler(this.WorkFlowGroupDocumentTypes_Saving);
		}

        private void WorkFlowGroupDocumentTypes_Initalised(object sender, EventArgs e)
        {
            if (base.Data.Value != null)
                _WorkFlowGroupDocumentTypes.Selected = base.Data.Value.ToString();
        }

        private void WorkFlowGroupDocumentTypes_Saving(EventArgs e)
        {
            // Saves the whole destination list, so removals made in the editor are persisted.
            base.Data.Value = _WorkFlowGroupDocumentTypes.Selected;
        }

		public override Guid Id 
		{
            // Identifies this data type to Umbraco; changing it detaches properties already using
            // it.
            get { return new Guid("44FB9079-E28B-4F68-B9EF-0EFAB694A4E3"); }
		}

		public override string DataTypeName 
		{
			get { return "WorkFlow - DocumentTypes"; }
		}
	}
}
