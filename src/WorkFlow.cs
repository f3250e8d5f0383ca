/*
 * Tracks a document's progress through a workflow group as rows of cmsWorkFlow, where status 0
 * marks an active row and a closed row holds 1. MakeNew inserts an active row at the group's first
 * child state, reloads it through the constructor and runs that state's commands. NextState moves
 * a loaded workflow to another state, stores whether that state ends the workflow, and runs the
 * new state's commands through DoStateCommands. DoStateCommands wraps each command node in a
 * WorkFlowCommandBinding and calls DoAction. GetWorkFlows reloads every active row of a document,
 * and IsUserWorkFlow answers permission checks from cmsWorkFlowUserRoles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using umbraco.DataLayer;

namespace ExtendedWorkFlow
{
    public class WorkFlow
    {
        #region Constants
        /// <summary>
        /// These are compared with node type aliases. DoStateCommands matches command children
        /// against WORKFLOW_TYPE_COMMAND ignoring case, while NextState requires a target's alias
        /// to equal WORKFLOW_TYPE_STATE exactly.
        /// </summary>
        public const string WORKFLOW_TYPE_ACTION = "WorkFlowAction";
        public const string WORKFLOW_TYPE_COMMAND = "WorkFlowCommand";
        public const string WORKFLOW_TYPE_GROUP = "WorkFlowGroup";
        public const string WORKFLOW_TYPE_GROUPS = "WorkFlowGroups";
        public const string WORKFLOW_TYPE_STATE = "WorkFlowState";
        #endregion

        #region Constructors
        /// <summary>
        /// Loads an active (status 0) cmsWorkFlow row by id, and opens the document at the version
        /// stored on that row, which need not be its newest. If no active row matches or a read
        /// fails, Id stays 0 and Document, Group and State stay null.
        /// </summary>
        public WorkFlow(int Id)
        {
            _Id = 0;

            try
            {
                string _SqlRetrieve = "select [documentid], [version], [groupid], [stateid], [userid], [createDate], [updateDate] from cmsWorkFlow where [id] = @id and [status] = 0";

                using(IRecordsReader _IRecordsReader = SqlHelper.ExecuteReader(_SqlRetrieve, SqlHelper.CreateParameter("@id", Id)))
                {
                    if(_IRecordsReader.Read())
                    {
                        Guid _VersionId = _IRecordsReader.GetGuid("version");

                        _Document = new umbraco.cms.businesslogic.web.Document(_IRecordsReader.GetInt("documentid"), _VersionId);
                        _Group = new Group(_IRecordsReader.GetInt("groupid"));
                        _State = new State(_IRecordsReader.GetInt("stateid"));
                        _Created = _IRecordsReader.GetDateTime("createDate");
                        _Updated = _IRecordsReader.GetDateTime("updateDate");
                        _UserId = _IRecordsReader.GetInt("userid");
                        // Id is assigned last, so a read that throws part way leaves Id at 0 even
                        // if some fields were already filled.
                        _Id = Id;
                    }
                
                }
            }
            catch (Exception ex)
            {
                // Load errors are only written to debug output; callers detect them through Id.
                System.Diagnostics.Debug.Write(ex.ToString());
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Shared by the static and instance members; every query goes through the application's
        /// SQL helper.
        /// </summary>
        private static ISqlHelper SqlHelper
        {
            get { return umbraco.BusinessLogic.Application.SqlHelper; }
        }
        #endregion

        #region Private Members
        private int _Id;
        private int _UserId;
        private DateTime _Created;
        private DateTime _Updated;
        private umbraco.cms.businesslogic.web.Document _Document;
        private Group _Group;
        private State _State;
        #endregion

        #region Public Properties
        public int Id
        {
            get { return _Id; }
        }
        public int UserId
        {
            get { return _UserId; }
        }
        public DateTime Created
        {
            get { return _Created; }
        }
        public DateTime Updated
        {
            get { return _Updated; }
        }
        public umbraco.cms.businesslogic.web.Document Document
        {
            get { return _Document; }
        }
        public Group Group
        {
            get { return _Group; }
        }
        public State State
        {
            get { return _State; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Retrieves all workflows assigned to a particular document
        /// </summary>
        /// <param name="DocumentId">int - Document id</param>
        /// <returns>WorkFlow[] - Array of Assigned Workflows</returns>
        public static WorkFlow[] GetWorkFlows(int DocumentId)
        {
            // Builds one WorkFlow per active row of the document, each reloaded through the
            // constructor. If a failure happens part way, the workflows already collected are
            // returned; if there are no rows, an empty array is returned.
            List<WorkFlow> _WorkFlows = new List<WorkFlow>();

            try
            {
                string _SqlRetrieve = @"
                select	id
                from	cmsWorkFlow
                where	[documentid] = @documentid and [status] = 0";

                using (IRecordsReader _IRecordsReader = SqlHelper.ExecuteReader(_SqlRetrieve, SqlHelper.CreateParameter("@documentid", DocumentId)))
                {
                    while(_IRecordsReader.Read())
                    {
                        int _Id = _IRecordsReader.GetInt("id");
                        _WorkFlows.Add(new WorkFlow(_Id));
                    }
                }
            }
            catch(Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }

            return _WorkFlows.ToArray();
        }
        /// <summary>
        /// Creates a new WorkFlow for a document and group, the first WorkFlow State will be created.
        /// </summary>
        /// <param name="Document">umbraco.cms.businesslogic.web.Document - Document to create a WorkFlow for</param>
        /// <param name="Group">umbraco.NodeFactory.Node - WorkFlow Group</param>
        public static WorkFlow MakeNew(umbraco.cms.businesslogic.web.Document Document, umbraco.NodeFactory.Node Group)
        {
            // If the document already has an active row for this group and the group's
            // restartWorkFlow property reads true through ToBool ("1", "Yes" or "true"), those
            // rows are closed first. Otherwise the new row is added beside any existing active
            // rows.
            if(IsWorkFlowGroup(Group.Id, Document.Id))
            {
                if(Group.Properties["restartWorkFlow"] != null && Functions.ToBool(Group.Properties["restartWorkFlow"].Value))
                {
                    CompleteWorkFlow(Group, Document);
                }
            }

            // A fresh uid is written with the row so that its database-generated id can be read
            // back by uid after the insert.
            Guid _UniqueId = Guid.NewGuid();
            // The group's first child node is the starting state.
            int _StateId = Group.Children[0].Id;

            string _Sql = "insert into cmsWorkFlow ([uid], [documentid], [version], [groupid], [stateid], [createDate], [updateDate], [userid], [status]) VALUES (@uid, @documentid, @version, @groupid, @stateid, @createDate, @updateDate, @userid, 0)";
            // The row starts active (status 0), records the current user and stores the document's
            // current version, which the constructor later uses to open that exact version.
            SqlHelper.ExecuteNonQuery(_Sql, SqlHelper.CreateParameter("@uid", _UniqueId), SqlHelper.CreateParameter("@documentid", Document.Id), SqlHelper.CreateParameter("@version", Document.Version), SqlHelper.CreateParameter("@groupid", Group.Id), SqlHelper.CreateParameter("@createDate", DateTime.Now), SqlHelper.CreateParameter("@updateDate", DateTime.Now), SqlHelper.CreateParameter("@userid", Functions.ToInt(umbraco.BusinessLogic.User.GetCurrent().Id)), SqlHelper.CreateParameter("@stateid", _StateId));
            int _Id = SqlHelper.ExecuteScalar<int>("select [id] from cmsWorkFlow where [uid] = @uid", SqlHelper.CreateParameter("@uid", _UniqueId));

            // Reloading through the constructor fills Document, Group and State, which the log
            // entry and DoStateCommands need. The first state's commands run before the workflow
            // is returned.
            WorkFlow _WorkFlow = new WorkFlow(_Id);
            umbraco.BusinessLogic.Log.Add(umbraco.BusinessLogic.LogTypes.Custom, umbraco.helper.GetCurrentUmbracoUser(), _WorkFlow.Document.Id, "ExtendedWorkFlow started [" + _WorkFlow.Group.Name + "]");
            _WorkFlow.DoStateCommands();

            return _WorkFlow;
        }
        /// <summary>
        /// Closes this document's active rows for one group by setting status 1. ExecuteNonQuery
        /// returns the affected row count, and ToBool treats any non-zero int as true, so closing 2
        /// rows gives true and closing 0 rows gives false. The log entry is written only when
        /// something was closed.
        /// </summary>
        private static bool CompleteWorkFlow(umbraco.NodeFactory.Node Group, umbraco.cms.businesslogic.web.Document Document)
        {

            string _Sql = @"
                update cmsWorkFlow set
	                cmsWorkFlow.status = 1
                where
		                cmsWorkFlow.documentid = @documentid
	                and cmsWorkFlow.groupid = @groupid
	                and cmsWorkFlow.status = 0";

            bool _ReturnValue = Functions.ToBool(SqlHelper.ExecuteNonQuery(_Sql, SqlHelper.CreateParameter("@documentid", Document.Id), SqlHelper.CreateParameter("@groupid", Group.Id)));

            if(_ReturnValue)
            {
                umbraco.BusinessLogic.Log.Add(umbraco.BusinessLogic.LogTypes.Custom, umbraco.helper.GetCurrentUmbracoUser(), Document.Id, "WorkFlow restarted for group [" + Group.Name + "]");
            }

            return _ReturnValue;
        }
        /// <summary>
        /// Works like the group overload but closes every active row of the document, whatever its
        /// group.
        /// </summary>
        public static bool CompleteWorkFlow(umbraco.cms.businesslogic.web.Document Document)
        {

            string _Sql = @"
                update cmsWorkFlow set
	                cmsWorkFlow.status = 1
                where
		                cmsWorkFlow.documentid = @documentid
	                and cmsWorkFlow.status = 0";

            bool _ReturnValue = Functions.ToBool(SqlHelper.ExecuteNonQuery(_Sql, SqlHelper.CreateParameter("@documentid", Document.Id)));

            if (_ReturnValue)
            {
                umbraco.BusinessLogic.Log.Add(umbraco.BusinessLogic.LogTypes.Custom, umbraco.helper.GetCurrentUmbracoUser(), Document.Id, "All WorkFlow Complete");
            }

            return _ReturnValue;
        }
        /// <summary>
        /// Counts active rows for the document and group; ToBool turns a count of 1 or more into
        /// true.
        /// </summary>
        private static bool IsWorkFlowGroup(int GroupId, int DocumentId)
        {
            string _Sql = @"
                select
	                COUNT(*)
                from
	                cmsWorkFlow
                where
		                cmsWorkFlow.documentid = @documentid
	                and cmsWorkFlow.groupid = @groupid
	                and cmsWorkFlow.status = 0";

            return Functions.ToBool(SqlHelper.ExecuteScalar<int>(_Sql, SqlHelper.CreateParameter("@documentid", DocumentId), SqlHelper.CreateParameter("@groupid", GroupId)));
        }
        /// <summary>
        /// Executes all commands attached to the current WorkFlowState (Node)
        /// </summary>
        public void DoStateCommands()
        {
            // Works in two passes. First, every child of the current State whose alias matches
            // WorkFlowCommand, ignoring case, is resolved from its type property into an
            // implementation. Then the bindings run in child order. A command that fails to
            // resolve is logged and skipped, and a command that returns false is logged without
            // stopping later ones. State must be loaded, because its children are read.
            List<Commands.WorkFlowCommandBinding> _WorkFlowCommandsBindingCollection = new List<Commands.WorkFlowCommandBinding>();

            //Get our commands for the current workflow
            foreach(umbraco.NodeFactory.Node _Command in State.Children)
                if(string.Compare(_Command.NodeTypeAlias, WORKFLOW_TYPE_COMMAND, true) == 0)
                {
                    // Each command node needs a type property; its value selects the
                    // implementation.
                    Commands.IExtendedWorkFlowCommand _CommandInstance = Helpers.WorkFlowHelper.GetRunCommand(_Command.Properties["type"].Value);
                    if(_CommandInstance != null)
                    {
                        Commands.WorkFlowCommandBinding _CommandBinding = new Commands.WorkFlowCommandBinding(_CommandInstance, _Command, this);
                        _WorkFlowCommandsBindingCollection.Add(_CommandBinding);
                    }
                    else
                        umbraco.BusinessLogic.Log.Add(umbraco.BusinessLogic.LogTypes.Custom, umbraco.helper.GetCurrentUmbracoUser(), Document.Id, "Command failed to load assembly [" + _Command.Name + "]");
                }

            foreach(Commands.WorkFlowCommandBinding _WorkFlowCommandBinding in _WorkFlowCommandsBindingCollection)
            {
                bool _ActionResult = _WorkFlowCommandBinding.DoAction();
                umbraco.BusinessLogic.Log.Add(umbraco.BusinessLogic.LogTypes.Custom, umbraco.helper.GetCurrentUmbracoUser(), Document.Id, "Command Actioned [" + _WorkFlowCommandBinding.Command.Name + "] " + (_ActionResult ? "successfully" : "but failed"));
            }
        }
        /// <summary>
        /// Determines if the current user is assigned to this workflow
        /// </summary>
        /// <param name="DocumentId">int - Document Id</param>
        /// <returns>bool - true if user is assigned to current state as per settings, otherwise false</returns>
        public bool IsUserWorkFlow(int DocumentId)
        {
            return IsUserWorkFlow(DocumentId, umbraco.BusinessLogic.User.GetCurrent());
        }
        /// <summary>
        /// Determines if a particular user is assigned to this workflow
        /// </summary>
        /// <param name="DocumentId">int - Document Id</param>
        /// <param name="User">umbraco.BusinessLogic.User</param>
        /// <returns>bool - true if user is assigned to current state as per settings, otherwise false</returns>
        public bool IsUserWorkFlow(int DocumentId, umbraco.BusinessLogic.User User)
        {
            // Counts rows in cmsWorkFlowUserRoles for the given node that match the user by user
            // id (type 'u') or by user type (type 't'). Limiting the cmsDocument join to newest =
            // 1 keeps one row per node, so versions do not multiply the count. NextState passes
            // the current state's id here, so the roles are read from the state node.
            string _Sql = @"
                select   
                    Count(*)
                from
                    umbracoUser
                    CROSS JOIN
                    cmsDocument 
                    inner join cmsWorkFlowUserRoles StatePermissions on 
                            StatePermissions.nodeId = cmsDocument.nodeId
                        and	(
		                            StatePermissions.id = umbracoUser.id and StatePermissions.type = 'u'
	                            OR	StatePermissions.id = umbracoUser.userType and StatePermissions.type = 't'
                            )
                where
                        umbracouser.id = @id
                    and cmsDocument.newest = 1
                    and cmsDocument.nodeId = @documentid";

            return Functions.ToBool(SqlHelper.ExecuteScalar<int>(_Sql, SqlHelper.CreateParameter("@id", User.Id), SqlHelper.CreateParameter("@documentid", DocumentId)));
        }
        /// <summary>
        /// Moves the WorkFlow to the next State in the Group
        /// </summary>
        /// <returns>bool - true if the WorkFlow proceeded to the next state, otherwise false</returns>
        public bool NextState()
        {
            // Finds the current state among the group's children by name and moves to the child
            // after it. With children A, B, C and state B, the index is 1, so C is chosen. At C
            // the index is 2, which equals Count - 1, so false is returned. If no name matches,
            // the index stays 0 and the second child is chosen; with duplicate names, the last
            // match wins.
            if(State != null && State.Id != 0)
            {
                List<umbraco.interfaces.INode> _Nodes = Group.ChildrenAsList;
                int _NodeIndex = 0;
                
                for(int i=0;i < _Nodes.Count;i++)
                    if(_Nodes[i].Name == State.Name)
                        _NodeIndex = i;

                if(_NodeIndex < _Nodes.Count - 1)
                {
                    State _NewState = new State(_Nodes[_NodeIndex + 1].Id);
                    return NextState(_NewState);
                }
            }

            return false;
        }
        /// <summary>
        /// Determines if the specified State will mark this WorkFlow as complete
        /// </summary>
        /// <param name="State">State - WorkFlow State to investigate</param>
        /// <returns>bool - true if WorkFlow is at the end of its state and no more should be processed</returns>
        public bool IsStateEnd(State State)
        {
            // Returns true when the target is the group's last child or has its IsCompleted flag
            // set. Returns false, whatever the target, when this workflow has no loaded current
            // state.
            if(this.State != null && this.State.Id != 0)
            {
                List<umbraco.interfaces.INode> _Nodes = Group.ChildrenAsList;
                if (_Nodes[_Nodes.Count - 1].Id == State.Id || State.IsCompleted)
                    return true;
                else
                    return false;
            }

            return false;
        }
        /// <summary>
        /// Changes the WorkFlow State (Attempts to), it will check to see if the user have valid permissions to move to the specified state
        /// </summary>
        /// <param name="State">State - Next WorkFlow State</param>
        /// <returns>bool - true if WorkFlow State changed, otherwise false</returns>
        public bool NextState(State State)
        {
            return NextState(State, true);
        }
        /// <summary>
        /// Changes the WorkFlow State (Attempts to)
        /// </summary>
        /// <param name="State">State - Next WorkFlow State</param>
        /// <param name="CheckPermissions">bool - Should the User Permissions be checked against the specified state</param>
        /// <returns>bool - true if WorkFlow State changed, otherwise false</returns>
        public bool NextState(State State, bool CheckPermissions)
        {
            // The target must exist, have a non-zero id and carry the WorkFlowState alias, which
            // is matched case-sensitively here.
            if (State != null && State.Id != 0 && State.NodeTypeAlias == WORKFLOW_TYPE_STATE)
            {
                // Permission is checked against the current state, not the target. When
                // CheckPermissions is false, the move goes ahead whatever the check returns.
                if (IsUserWorkFlow(this.State.Id) || !CheckPermissions)
                {
                    string _SqlNextState = "update cmsWorkFlow set [stateid] = @stateid, [status] = @status, [updateDate] = @updateDate where id = @id";

                    // IsStateEnd decides the stored status. Reaching the last state or a completed
                    // one stores true, which no longer matches status = 0, so the constructor and
                    // GetWorkFlows stop loading the row.
                    SqlHelper.ExecuteNonQuery(_SqlNextState, SqlHelper.CreateParameter("@stateid", State.Id), SqlHelper.CreateParameter("@id", Id), SqlHelper.CreateParameter("@status", IsStateEnd(State)), SqlHelper.CreateParameter("@updateDate", DateTime.Now));
                    // _State is replaced before DoStateCommands because that method reads commands
                    // from State's children, so the new state's commands run rather than the old
                    // one's.
                    _State = State;

                    DoStateCommands();
                    umbraco.BusinessLogic.Log.Add(umbraco.BusinessLogic.LogTypes.Custom, umbraco.helper.GetCurrentUmbracoUser(), Document.Id, "WorkFlow state changed to [" + _State.Name + "]");
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}
