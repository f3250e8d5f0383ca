-- The package's own tables: the workflows (status 0 active, 1 completed) and the users (type 'u')
-- and user types (type 't') allowed on each state and action node.
create table cmsWorkFlow (
    id int not null auto_increment primary key,
    uid char(36) not null,
    documentid int not null,
    version char(36) not null,
    groupid int not null,
    stateid int not null,
    createDate datetime not null,
    updateDate datetime not null,
    userid int not null,
    status int not null
);

create table cmsWorkFlowUserRoles (
    id int not null,
    nodeId int not null,
    type char(1) not null
);
