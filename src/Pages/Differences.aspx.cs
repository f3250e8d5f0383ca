/*
 * Back-office page that lists, for one document, each generic property's published value beside
 * its value in the latest saved version. Page_Load reads the document id from the query string and
 * loads both the Document and the Node for that id. Each property pair is wrapped in a
 * PropertyDifference, and the list is bound to the rptProperties repeater.
 */
namespace ExtendedWorkFlow.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using umbraco;
    using umbraco.cms.businesslogic.property;
    using umbraco.cms.businesslogic.propertytype;
    using umbraco.cms.businesslogic.web;
    using umbraco.NodeFactory;

    public partial class Differences : umbraco.BasePages.UmbracoEnsuredPage
    {
        protected Repeater rptProperties;

        private int _Id = 1050;
        
        protected void Page_Load(object sender, EventArgs e)
        {
            // ToInt gives 0 for a missing or non-numeric id, and this replaces the initial value
            // on every load.
            _Id = Functions.ToInt(Page.Request.QueryString["id"]);

            List<PropertyDifference> _PropertyDifferenceCollection = new List<PropertyDifference>();

            Document _Document = new Document(_Id);
            Node _Node = new Node(_Id);

            foreach (Property _Property in _Document.GenericProperties)
            {
                // A property the Node lacks shows an empty Published value. A null Design value
                // also becomes empty through Convert.ToString.
                _PropertyDifferenceCollection.Add(new PropertyDifference(_Property, _Node.Properties[_Property.PropertyType.Alias] != null ? _Node.Properties[_Property.PropertyType.Alias].Value.ToString() : string.Empty, Convert.ToString(_Property.Value)));
            }

            rptProperties.DataSource = _PropertyDifferenceCollection;
            rptProperties.DataBind();
        }

        /// <summary>
        /// Read-only holder for one row of the repeater; its values are fixed by the constructor.
        /// </summary>
        public class PropertyDifference
        {

            public PropertyDifference(Property Property, string Published, string Design)
            {
                _Property = Property;
                _Design = Design;
                _Published = Published;
            }

            #region Public Properties
            public Property Property
            {
                get { return _Property; }
            }
            public string Published
            {
                get { return _Published; }
            }
            public string Design
            {
                get { return _Design; }
            }
            #endregion

            #region Private Members
            private Property _Property;
            private string _Published;
            private string _Design;
            #endregion
        }
    }
}
