// Stand-in for the host CMS's documents and document types (umbraco.cms.businesslogic.*), read
// from the host tables umbracoNode, cmsContentType, cmsPropertyType, cmsContent, cmsDocument and
// cmsPropertyData; publishing writes the document into the published-content XML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using umbraco.BusinessLogic;
using umbraco.DataLayer;
using umbraco.cms.businesslogic.property;
using umbraco.cms.businesslogic.propertytype;

namespace umbraco.cms.businesslogic
{
    public class ContentType
    {
        public int Id { get; protected set; }
    }
}

namespace umbraco.cms.businesslogic.propertytype
{
    /// <summary>
    /// Editor is the full type name of the data editor that the property uses; empty for a text box.
    /// </summary>
    public class PropertyType
    {
        public int Id { get; internal set; }
        public string Alias { get; internal set; }
        public string Name { get; internal set; }
        public string Editor { get; internal set; }
    }
}

namespace umbraco.cms.businesslogic.property
{
    /// <summary>
    /// One property value of a document version; setting Value stores it.
    /// </summary>
    public class Property
    {
        private readonly int _DocumentId;
        private readonly Guid _Version;
        private object _Value;

        internal Property(int DocumentId, Guid Version, PropertyType PropertyType, object Value)
        {
            _DocumentId = DocumentId;
            _Version = Version;
            this.PropertyType = PropertyType;
            _Value = Value;
        }

        public PropertyType PropertyType { get; private set; }

        public object Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
                ISqlHelper _SqlHelper = Application.SqlHelper;
                // Every value is stored as a string in a single value column, whereas Umbraco's
                // cmsPropertyData keeps typed dataInt, dataDate, dataNvarchar and dataNtext
                // columns and picks the one that the data type's database type names.
                _SqlHelper.ExecuteNonQuery("update cmsPropertyData set value = @value where contentNodeId = @id and versionId = @version and propertytypeid = @type",
                    _SqlHelper.CreateParameter("@value", Convert.ToString(value)), _SqlHelper.CreateParameter("@id", _DocumentId),
                    _SqlHelper.CreateParameter("@version", _Version), _SqlHelper.CreateParameter("@type", PropertyType.Id));
            }
        }
    }
}

namespace umbraco.cms.businesslogic.web
{
    public class Content
    {
        public ContentType ContentType { get; protected set; }
    }

    /// <summary>
    /// A document type; MasterContentType is the id of the type it inherits from, 0 for none. Id
    /// is 0 when there is no such type.
    /// </summary>
    public class DocumentType : ContentType
    {
        public DocumentType(int Id)
        {
            ISqlHelper _SqlHelper = Application.SqlHelper;
            using (IRecordsReader _Reader = _SqlHelper.ExecuteReader("select n.text, t.alias, t.masterContentType from cmsContentType t inner join umbracoNode n on n.id = t.nodeId where t.nodeId = @id", _SqlHelper.CreateParameter("@id", Id)))
                if (_Reader.Read())
                {
                    this.Id = Id;
                    Text = _Reader.GetString("text");
                    Alias = _Reader.GetString("alias");
                    MasterContentType = _Reader.GetInt("masterContentType");
                }
        }

        public string Text { get; private set; }
        public string Alias { get; private set; }
        public int MasterContentType { get; private set; }

        public static List<DocumentType> GetAllAsList()
        {
            List<int> _Ids = new List<int>();
            using (IRecordsReader _Reader = Application.SqlHelper.ExecuteReader("select t.nodeId from cmsContentType t inner join umbracoNode n on n.id = t.nodeId order by n.text"))
                while (_Reader.Read())
                    _Ids.Add(_Reader.GetInt("nodeId"));
            return _Ids.ConvertAll(_Id => new DocumentType(_Id));
        }
    }

    /// <summary>
    /// A document as saved: its newest version, or the version asked for. Id is 0 when there is
    /// no such document.
    /// </summary>
    public class Document : Content
    {
        private int _ParentId;
        private int _SortOrder;

        /// <summary>
        /// An unknown id leaves every member at its default here, whereas Umbraco's CMSNode-based
        /// constructor throws an ArgumentException when no node has that id.
        /// </summary>
        public Document(int Id) : this(Id, "d.newest = 1", null)
        {
        }

        public Document(int Id, Guid Version) : this(Id, "d.versionId = @version", Version)
        {
        }

        private Document(int Id, string Where, object Version)
        {
            ISqlHelper _SqlHelper = Application.SqlHelper;
            string _Sql = "select d.versionId, d.text, c.contentType, n.parentID, n.sortOrder from cmsDocument d inner join cmsContent c on c.nodeId = d.nodeId inner join umbracoNode n on n.id = d.nodeId where d.nodeId = @id and " + Where;
            using (IRecordsReader _Reader = _SqlHelper.ExecuteReader(_Sql, _SqlHelper.CreateParameter("@id", Id), _SqlHelper.CreateParameter("@version", Version)))
                if (_Reader.Read())
                {
                    this.Id = Id;
                    this.Version = _Reader.GetGuid("versionId");
                    Text = _Reader.GetString("text");
                    ContentType = new DocumentType(_Reader.GetInt("contentType"));
                    _ParentId = _Reader.GetInt("parentID");
                    _SortOrder = _Reader.GetInt("sortOrder");
                }
        }

        public int Id { get; private set; }
        public string Text { get; private set; }
        public Guid Version { get; private set; }

        public Property[] GenericProperties
        {
            get
            {
                ISqlHelper _SqlHelper = Application.SqlHelper;
                List<Property> _Properties = new List<Property>();
                string _Sql = "select t.id, t.alias, t.name, t.editor, p.value from cmsPropertyData p inner join cmsPropertyType t on t.id = p.propertytypeid where p.contentNodeId = @id and p.versionId = @version order by t.id";
                using (IRecordsReader _Reader = _SqlHelper.ExecuteReader(_Sql, _SqlHelper.CreateParameter("@id", Id), _SqlHelper.CreateParameter("@version", Version)))
                    while (_Reader.Read())
                    {
                        PropertyType _Type = new PropertyType { Id = _Reader.GetInt("id"), Alias = _Reader.GetString("alias"), Name = _Reader.GetString("name"), Editor = _Reader.GetString("editor") };
                        _Properties.Add(new Property(Id, Version, _Type, _Reader.GetString("value")));
                    }
                return _Properties.ToArray();
            }
        }

        /// <summary>
        /// Writes the document into the published content under its parent, keeping the published
        /// children it already has there. False when the parent is not published.
        /// </summary>
        public bool PublishWithResult(User User)
        {
            bool _Published = false;
            Property[] _Properties = GenericProperties;
            // This stub writes the published XML file itself and raises no BeforePublish or
            // AfterPublish event, whereas Umbraco's Document raises both and leaves the XML cache
            // to a separate library.UpdateDocumentCache call.
            content.Instance.Update(delegate (XmlDocument _Xml)
            {
                XmlNode _Parent = _Xml.SelectSingleNode("//*[@id='" + _ParentId + "']");
                if (_Parent == null)
                    return;
                XmlElement _Element = _Xml.CreateElement(((DocumentType)ContentType).Alias);
                _Element.SetAttribute("id", Id.ToString());
                _Element.SetAttribute("parentID", _ParentId.ToString());
                _Element.SetAttribute("nodeName", Text);
                _Element.SetAttribute("sortOrder", _SortOrder.ToString());
                foreach (Property _Property in _Properties)
                    _Element.AppendChild(_Xml.CreateElement(_Property.PropertyType.Alias)).InnerText = Convert.ToString(_Property.Value);

                XmlElement _Old = _Xml.SelectSingleNode("//*[@id='" + Id + "']") as XmlElement;
                if (_Old == null)
                    _Parent.AppendChild(_Element);
                else
                {
                    foreach (XmlElement _Child in _Old.SelectNodes("*[@id]").Cast<XmlElement>().ToList())
                        _Element.AppendChild(_Child);
                    _Old.ParentNode.ReplaceChild(_Element, _Old);
                }
                _Published = true;
            });
            if (_Published)
                Application.SqlHelper.ExecuteNonQuery("update cmsDocument set published = 1 where nodeId = @id", Application.SqlHelper.CreateParameter("@id", Id));
            return _Published;
        }

        /// <summary>
        /// Publishes the document, then each child document in turn with its own children.
        /// </summary>
        public bool PublishWithChildrenWithResult(User User)
        {
            if (!PublishWithResult(User))
                return false;
            List<int> _Children = new List<int>();
            using (IRecordsReader _Reader = Application.SqlHelper.ExecuteReader("select n.id from umbracoNode n inner join cmsDocument d on d.nodeId = n.id and d.newest = 1 where n.parentID = @id order by n.sortOrder", Application.SqlHelper.CreateParameter("@id", Id)))
                while (_Reader.Read())
                    _Children.Add(_Reader.GetInt("id"));
            bool _Result = true;
            foreach (int _Child in _Children)
                _Result &= new Document(_Child).PublishWithChildrenWithResult(User);
            return _Result;
        }
    }
}
