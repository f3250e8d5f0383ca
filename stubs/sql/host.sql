-- Stand-in for the host CMS's tables: only the columns that the plug-in's SQL and the stand-in
-- read. cmsPropertyType.editor is the full type name of the property's data editor (empty: a
-- text box); cmsDocument.newest = 1 marks a document's current version.
create table umbracoUserType (id int not null primary key, userTypeAlias varchar(50) not null);
create table umbracoUser (id int not null primary key, userName varchar(100) not null, userType int not null);
create table umbracoNode (id int not null primary key, parentID int not null, sortOrder int not null, text varchar(255) not null);
create table cmsContentType (nodeId int not null primary key, alias varchar(100) not null, masterContentType int not null default 0);
create table cmsPropertyType (id int not null primary key, contentTypeId int not null, alias varchar(100) not null, name varchar(255) not null, editor varchar(255) not null default '');
create table cmsContent (nodeId int not null primary key, contentType int not null);
create table cmsDocument (nodeId int not null, versionId char(36) not null, text varchar(255) not null, newest int not null, published int not null, primary key (nodeId, versionId));
create table cmsPropertyData (contentNodeId int not null, versionId char(36) not null, propertytypeid int not null, value text);
create table umbracoLog (id int not null auto_increment primary key, userId int not null, NodeId int not null, Datestamp datetime not null, logHeader varchar(50) not null, logComment text);
