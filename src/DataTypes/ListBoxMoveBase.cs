/*
 * Builds a two-list picker inside an UpdatePanel: a source list box, Add and Remove buttons, and a
 * destination list box, laid out in a one-row, three-cell table. OnInit forces the children to be
 * built early, so the lists exist before postback data and events are handled. CreateChildControls
 * wires each button's click to raise AddClicked or RemoveClicked, with this control as the sender,
 * and then calls the ChildControlsCreated hook. The base class moves no items itself: subclasses
 * fill the lists in the hook and move items in their event handlers.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using uControls = umbraco.uicontrols;

namespace ExtendedWorkFlow.DataTypes
{
    public class ListBoxMoveBase : UpdatePanel
    {
        /// <summary>
        /// One Unit instance is assigned to both buttons, so they always share a width.
        /// </summary>
        private Unit _ButtonWidth = new Unit("60px");
        private ListBox _Source;
        private ListBox _Destination;
        private Button _Add;
        private Button _Remove;
        /// <summary>
        /// Raised with this control as the sender, not the inner button, so handlers reach Source
        /// and Destination through the picker.
        /// </summary>
        public event EventHandler AddClicked;
        public event EventHandler RemoveClicked;

        public ListBox Source { get { return _Source; } }
        public ListBox Destination { get { return _Destination; } }
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
            // Postbacks from the Add and Remove buttons inside the panel refresh it asynchronously
            // instead of reloading the whole page.
            ChildrenAsTriggers = true;
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Panel panel = new Panel();
            Table table = new Table();
            TableRow row = new TableRow();
            TableCell cell1 = new TableCell();
            TableCell cell2 = new TableCell();
            TableCell cell3 = new TableCell();

            cell2.Style.Add("text-align", "center");
            cell2.Width = new Unit("75px");

            _Source = new ListBox();
            // Fixed IDs as for the buttons below: a list box without an ID renders no name under
            // Mono, so its selection would not post back.
            _Source.ID = "source";
            _Source.Width = new Unit("300px");
            _Source.Height = new Unit("150px");
            // Both lists allow multiple selection, which is why subclass handlers loop over every
            // selected item instead of using only SelectedItem.
            _Source.SelectionMode = ListSelectionMode.Multiple;

            _Destination = new ListBox();
            _Destination.ID = "destination";
            _Destination.Width = new Unit("300px");
            _Destination.Height = new Unit("150px");
            _Destination.SelectionMode = ListSelectionMode.Multiple;

            _Add = new Button();
            _Add.ID = "add";
            _Add.Text = "Add";
            _Add.Width = _ButtonWidth;

            _Remove = new Button();
            _Remove.ID = "remove";
            _Remove.Text = "Remove";
            _Remove.Width = _ButtonWidth;

            cell1.Controls.Add(_Source);
            cell2.Controls.Add(_Add);
            cell2.Controls.Add(_Remove);
            cell3.Controls.Add(_Destination);

            row.Cells.Add(cell1);
            row.Cells.Add(cell2);
            row.Cells.Add(cell3);

            table.Rows.Add(row);

            panel.Controls.Add(table);
            this.ContentTemplateContainer.Controls.Add(panel);

            _Add.Click += new EventHandler(Add_Click);
            _Remove.Click += new EventHandler(Remove_Click);
            // Called last, after the lists exist and the clicks are wired, so an override can bind
            // data to Source and Destination.
            ChildControlsCreated();
        }

        protected virtual void ChildControlsCreated()
        {
        }

        private void Remove_Click(object sender, EventArgs e)
        {
            // No handler may be attached; then the click is ignored.
            if (RemoveClicked != null)
                RemoveClicked(this, new EventArgs());
        }

        private void Add_Click(object sender, EventArgs e)
        {
            if (AddClicked != null)
                AddClicked(this, new EventArgs());
        }
    }
}
