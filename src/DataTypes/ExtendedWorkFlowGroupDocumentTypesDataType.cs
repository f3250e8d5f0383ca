/*
 * Registers a back-office data type, identified by a fixed Guid, whose editor is the
 * ExtendedWorkFlowGroupDocumentTypes control. The constructor makes that control the rendered
 * editor and wires two events. When the control initialises, the stored value is copied into its
 * Selected property. When the editor saves, Selected is written back to the stored value.
 */
namespace ExtendedWorkFlow.DataTypes
{
    using System;
    using umbraco.cms.businesslogic.datatype;
    using umbraco.controls;
    using umbraco.cms.presentation.Trees;
    using umbraco.BusinessLogic;
    using umbraco;
    using umbraco.cms.businesslogic.datatype.controls;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class ExtendedWorkFlowGroupDocumentTypesDataType : AbstractDataEditor
    {
        public override Guid Id
        {
            get { return new Guid("44FB9079-E28B-4F68-B9EF-0EFAB694A4E3"); }
        }

        public override string DataTypeName
        {
            get { return "ExtendedWorkFlow DocumentTypes"; }
        }

        private ExtendedWorkFlowGroupDocumentTypes _ExtendedWorkFlowGroupDocumentTypes = new ExtendedWorkFlowGroupDocumentTypes();

        public ExtendedWorkFlowGroupDocumentTypesDataType()
        {
            RenderControl = _ExtendedWorkFlowGroupDocumentTypes;
            _ExtendedWorkFlowGroupDocumentTypes.Init += new EventHandler(ExtendedWorkFlowGroupDocumentTypes_Initalised);
            DataEditorControl.OnSave += new AbstractDataEditorControl.SaveEventHandler(ExtendedWorkFlowGroupDocumentTypes_Saving);
        }

        void ExtendedWorkFlowGroupDocumentTypes_Initalised(object sender, EventArgs e)
        {
            // When nothing is stored, Selected is left as the control set it.
            if(Data.Value != null)
                _ExtendedWorkFlowGroupDocumentTypes.Selected = Data.Value.ToString();
        }

        void ExtendedWorkFlowGroupDocumentTypes_Saving(EventArgs e)
        {
            Data.Value = _ExtendedWorkFlowGroupDocumentTypes.Selected;
        }
    }
}
