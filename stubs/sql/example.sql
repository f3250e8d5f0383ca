-- Stand-in host's example site: an admin and two editors, a Page document type under a master
-- type, the package's document types, /WorkFlow with one group of three states, and two pages.
-- The same published nodes stand in stubs/site/App_Data/umbraco.config.
insert into umbracoUserType (id, userTypeAlias) values (1, 'admin'), (2, 'editor');
insert into umbracoUser (id, userName, userType) values (0, 'admin', 1), (1, 'alice', 2), (2, 'bob', 2);

insert into umbracoNode (id, parentID, sortOrder, text) values
    (1000, -1, 0, 'Base Page'), (1001, 1000, 0, 'Page'),
    (1002, -1, 1, 'ExtendedWorkFlow Groups'), (1003, -1, 2, 'ExtendedWorkFlow Group'), (1004, -1, 3, 'ExtendedWorkFlow State'),
    (1005, -1, 4, 'ExtendedWorkFlow Action'), (1006, -1, 5, 'ExtendedWorkFlow Command'),
    (1100, -1, 0, 'WorkFlow'), (1101, 1100, 0, 'Page approval'),
    (1110, 1101, 0, 'Review'), (1111, 1110, 0, 'Send for approval'), (1112, 1110, 1, 'Notify reviewers'),
    (1120, 1101, 1, 'Approval'), (1121, 1120, 0, 'Approve'), (1122, 1120, 1, 'Reject'), (1123, 1120, 2, 'Notify approvers'),
    (1130, 1101, 2, 'Published'), (1131, 1130, 0, 'Publish page'),
    (1200, -1, 1, 'Home'), (1201, 1200, 0, 'About us');

insert into cmsContentType (nodeId, alias, masterContentType) values
    (1000, 'BasePage', 0), (1001, 'Page', 1000), (1002, 'WorkFlowGroups', 0), (1003, 'WorkFlowGroup', 0),
    (1004, 'WorkFlowState', 0), (1005, 'WorkFlowAction', 0), (1006, 'WorkFlowCommand', 0);

insert into cmsPropertyType (id, contentTypeId, alias, name, editor) values
    (1, 1000, 'bodyText', 'Body text', ''),
    (2, 1003, 'documentTypes', 'Document types', 'ExtendedWorkFlow.DataTypes.ExtendedWorkFlowGroupDocumentTypesDataType, ExtendedWorkFlow'),
    (3, 1003, 'toPublishState', 'To publish state', ''),
    (4, 1003, 'saveState', 'Save state', ''),
    (5, 1003, 'restartWorkFlow', 'Restart workflow', ''),
    (6, 1004, 'roles', 'Users and roles', 'ExtendedWorkFlow.DataTypes.UserRolesDataType, ExtendedWorkFlow'),
    (7, 1004, 'isCompleted', 'Completes the workflow', ''),
    (8, 1005, 'roles', 'Users and roles', 'ExtendedWorkFlow.DataTypes.UserRolesDataType, ExtendedWorkFlow'),
    (9, 1005, 'nextState', 'Next state', ''),
    (10, 1005, 'description', 'Description', ''),
    (11, 1006, 'type', 'Type', ''),
    (12, 1006, 'parameters', 'Parameters', '');

insert into cmsContent (nodeId, contentType) values
    (1100, 1002), (1101, 1003), (1110, 1004), (1111, 1005), (1112, 1006), (1120, 1004), (1121, 1005), (1122, 1005),
    (1123, 1006), (1130, 1004), (1131, 1006), (1200, 1001), (1201, 1001);

insert into cmsDocument (nodeId, versionId, text, newest, published)
    select n.id, concat('00000000-0000-0000-0000-00000000', n.id), n.text, 1, 1 from umbracoNode n inner join cmsContent c on c.nodeId = n.id;

insert into cmsPropertyData (contentNodeId, versionId, propertytypeid, value)
    select v.nodeId, concat('00000000-0000-0000-0000-00000000', v.nodeId), v.typeId, v.value from (
        select 1101 as nodeId, 2 as typeId, '1000' as value union all select 1101, 3, '1120' union all select 1101, 4, '1110'
        union all select 1101, 5, '0'
        union all select 1110, 6, '' union all select 1110, 7, '0'
        union all select 1111, 8, '' union all select 1111, 9, '1120' union all select 1111, 10, 'Pass the page on for approval'
        union all select 1112, 11, 'ExtendedWorkFlow.Commands.Notification, ExtendedWorkFlow'
        union all select 1112, 12, 'subject=Page to review&to=reviewers@example.org&from=workflow@example.org'
        union all select 1120, 6, '' union all select 1120, 7, '0'
        union all select 1121, 8, '' union all select 1121, 9, '' union all select 1121, 10, 'Approve the page for publishing'
        union all select 1122, 8, '' union all select 1122, 9, '1110' union all select 1122, 10, 'Send the page back for review'
        union all select 1123, 11, 'ExtendedWorkFlow.Commands.Notification, ExtendedWorkFlow'
        union all select 1123, 12, 'subject=Page to approve&to=approvers@example.org&from=workflow@example.org&body=Please approve or reject it.'
        union all select 1130, 6, '' union all select 1130, 7, '1'
        union all select 1131, 11, 'ExtendedWorkFlow.Commands.Publish, ExtendedWorkFlow' union all select 1131, 12, 'deep=0'
        union all select 1200, 1, 'Welcome' union all select 1201, 1, 'About us'
    ) v;

-- bob reviews; the admin user type approves.
insert into cmsWorkFlowUserRoles (id, nodeId, type) values
    (2, 1110, 'u'), (2, 1111, 'u'), (1, 1120, 't'), (1, 1121, 't'), (1, 1122, 't'), (1, 1130, 't');
