/*
 * Exposes UserRoles as an Umbraco data editor under a fixed GUID and display name. The constructor
 * makes the control the rendered one and hooks the editor's save event, so saving the document
 * calls UserRoles.Save and rewrites the node's chosen users and user types.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using umbraco.cms.businesslogic.datatype;

namespace ExtendedWorkFlow.DataTypes
{
    public class UserRolesDataType : AbstractDataEditor
    {
        private UserRoles _UserRoles = new UserRoles();

        /// <summary>
        /// A new Guid is built on each call, but from the same literal, so the id is stable.
        /// </summary>
        public override Guid Id
        {
            //a data editor with a unique ID
            get { return new Guid("0100460B-2957-49AE-BE77-89A060B8740C"); }
        }

        public override string DataTypeName
        {
            //a nicename to display
            get { return "ExtendedWorkFlow Users and Roles"; }
        }

        public UserRolesDataType()
        {
            //add our control
            base.RenderControl = _UserRoles;
            // The control is created when the data editor is constructed, and these handlers are
            // attached then, before the control's own Init runs.
            _UserRoles.Init += new EventHandler(UserRoles_Initalised);
            base.DataEditorControl.OnSave += new umbraco.cms.businesslogic.datatype.AbstractDataEditorControl.SaveEventHandler(UserRoles_Saving);
        }

        private void UserRoles_Initalised(object sender, EventArgs e)
        { 
        }

        private void UserRoles_Saving(EventArgs e)
        { 
            this._UserRoles.Save();
        }
    }
}
