// Stand-in for the host CMS's data type editors (umbraco.cms.businesslogic.datatype): an editor
// control with a stored value, saved by the content editor, and the factory that creates the
// editor a property type names.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace umbraco.cms.businesslogic.datatype
{
    /// <summary>
    /// The value stored for a property.
    /// </summary>
    public class DefaultData
    {
        public object Value { get; set; }
    }

    /// <summary>
    /// The control that the content editor adds to its page; it holds the editor's RenderControl
    /// and raises OnSave when the document is saved.
    /// </summary>
    public class AbstractDataEditorControl : PlaceHolder
    {
        public delegate void SaveEventHandler(EventArgs e);
        public event SaveEventHandler OnSave;

        public void Save()
        {
            if (OnSave != null)
                OnSave(EventArgs.Empty);
        }
    }

    public abstract class AbstractDataEditor
    {
        private readonly AbstractDataEditorControl _DataEditorControl = new AbstractDataEditorControl();
        private readonly DefaultData _Data = new DefaultData();

        public abstract Guid Id { get; }
        public abstract string DataTypeName { get; }

        public Control RenderControl
        {
            get { return _DataEditorControl.Controls.Count == 0 ? null : _DataEditorControl.Controls[0]; }
            set
            {
                _DataEditorControl.Controls.Clear();
                _DataEditorControl.Controls.Add(value);
            }
        }
        public AbstractDataEditorControl DataEditorControl
        {
            get { return _DataEditorControl; }
        }
        public DefaultData Data
        {
            get { return _Data; }
        }
    }
}

namespace umbraco.cms.businesslogic.datatype.controls
{
    public class Factory
    {
        /// <summary>
        /// The editor named by a property type ("Full.Type.Name, Assembly"), or null for none.
        /// </summary>
        public static AbstractDataEditor DataType(string Editor)
        {
            Type _Type = string.IsNullOrEmpty(Editor) ? null : Type.GetType(Editor);
            return _Type == null ? null : (AbstractDataEditor)Activator.CreateInstance(_Type);
        }
    }
}
