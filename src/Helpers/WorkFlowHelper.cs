/*
 * Static data access and type loading for the workflow package, with all SQL run through the
 * application's shared ISqlHelper. GetRunCommand turns a "TypeName, AssemblyName" string into an
 * instance of a class implementing IExtendedWorkFlowCommand. The user-roles methods read and
 * rewrite cmsWorkFlowUserRoles, whose rows link a node to a user ('u') or a user type ('t'); they
 * return uid values of the form "id:t" or "id:u" for the UserRoles list boxes. The WorkBox methods
 * build, for one user, a table of open workflows they may act on and a table of the actions they
 * may take on them.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using umbraco.DataLayer;
using System.Data;
using umbraco.BusinessLogic;

namespace ExtendedWorkFlow.Helpers
{
    public class WorkFlowHelper
    {
        #region General Methods
        /// <summary>
        /// Re-read from Application on every access; no helper is cached here.
        /// </summary>
        private static ISqlHelper SqlHelper {
            get
            {
                return umbraco.BusinessLogic.Application.SqlHelper;
            }
        }
        /// <summary>
        /// Returns the first type in the assembly whose full name equals the first part and that
        /// implements the command interface, or null. Any exception (assembly not found, type load
        /// failure, no public parameterless constructor) is written to debug output and also yields
        /// null.
        /// </summary>
        public static Commands.IExtendedWorkFlowCommand GetRunCommand(string Type)
        {
            try
            {
                string[] sType = Type.Split(",".ToCharArray());
                // Exactly two comma-separated parts are required. "My.Command, MyAssembly" passes,
                // but a string with version or culture parts has more commas and returns null.
                if (sType.GetUpperBound(0) == 1)
                {
                    Assembly Asm = Assembly.Load(sType[1].Trim());
                    if (Asm != null)
                    {
                        Type[] tTypes = Asm.GetTypes();
                        foreach (Type t in tTypes)
                            if ((t.FullName == sType[0]) && ImplementsInterfaceIExtendedWorkFlowCommand(t))
                            {
                                object o = Activator.CreateInstance(t);
                                return o as Commands.IExtendedWorkFlowCommand;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Tests each interface the type implements. An interface derived from
        /// IExtendedWorkFlowCommand also counts, because it is assignable to it.
        /// </summary>
        private static bool ImplementsInterfaceIExtendedWorkFlowCommand(Type Type)
        {
            foreach (Type t in Type.GetInterfaces())
            {
                if (typeof(Commands.IExtendedWorkFlowCommand).IsAssignableFrom(t))
                    return true;
            }

            return false;
        }
        #endregion

        #region Methods used by the WorkFlowHelper DataType
        public static IRecordsReader GetUserRoles()
        {
            // One result set of every user type and every user. Type rows get "(type)" appended to
            // their name so the two kinds can be told apart in one list.
            string strSql = @"
                select  convert(varchar(5), umbracoUserType.id) + ':t' as [uid], umbracoUserType.id, 't' as [type], umbracoUserType.userTypeAlias + '(type)' as [name]
                from    umbracoUserType
                UNION ALL
                select  convert(varchar(5), umbracoUser.id) + ':u' as [uid], umbracoUser.id, 'u', umbracoUser.userName
                from    umbracoUser";

            return SqlHelper.ExecuteReader(strSql);
        }

        public static IRecordsReader GetUserRoles(int NodeId)
        {
            // Same columns as the unfiltered query, but limited to rows stored for the node. The
            // join on type makes a 't' row match only a user type and a 'u' row only a user.
            string strSql = @"
                select	convert(varchar(5), umbracoUserType.id) + ':t' as [uid], umbracoUserType.id, 't' as [type], umbracoUserType.userTypeAlias + '(type)' as [name]
                from	cmsWorkFlowUserRoles
		                inner join umbracoUserType on umbracoUserType.id = cmsWorkFlowUserRoles.id and cmsWorkFlowUserRoles.type = 't'
                where	cmsWorkFlowUserRoles.nodeid = @nodeid
                UNION ALL
                select	convert(varchar(5), umbracoUser.id) + ':u' as [uid], umbracoUser.id, 'u', umbracoUser.userName
                from	cmsWorkFlowUserRoles
		                inner join umbracoUser on umbracoUser.id = cmsWorkFlowUserRoles.id and cmsWorkFlowUserRoles.type = 'u'
                where	cmsWorkFlowUserRoles.nodeid = @nodeid";

            return SqlHelper.ExecuteReader(strSql, SqlHelper.CreateParameter("@nodeid", NodeId));
        }
        /// <summary>
        /// Deletes every row for the node. UserRoles.Save calls it before inserting the current
        /// list.
        /// </summary>
        public static void RemoveUserRolesFromNode(int NodeId)
        {
            string strSql = @"delete from cmsWorkFlowUserRoles where nodeid = @nodeid";

            SqlHelper.ExecuteNonQuery(strSql, SqlHelper.CreateParameter("@nodeid", NodeId));
        }
        /// <summary>
        /// Inserts one row with no duplicate check; callers keep entries unique.
        /// </summary>
        public static void AddUserRoleToNode(int NodeId, int Id, string Type)
        {
            string strSql = @"insert into cmsWorkFlowUserRoles (id, nodeid, type) values (@id, @nodeid, @type)";

            SqlHelper.ExecuteNonQuery(strSql,   SqlHelper.CreateParameter("@id", Id),
                                                SqlHelper.CreateParameter("@nodeid", NodeId),
                                                SqlHelper.CreateParameter("@type", Type));
        }

        /// <summary>
        /// Deletes only the row matching all three of id, node and type.
        /// </summary>
        public static void RemoveUserRoleFromNode(int NodeId, int Id, string Type)
        {
            string strSql = @"delete from cmsWorkFlowUserRoles where [id] = @id and [nodeid] = @nodeid and [type] = @type";

            SqlHelper.ExecuteNonQuery(strSql,   SqlHelper.CreateParameter("@id", Id),
                                                SqlHelper.CreateParameter("@nodeid", NodeId),
                                                SqlHelper.CreateParameter("@type", Type));
        }
        #endregion

        #region WorkBox 
        /// <summary>
        /// States are added first and actions second, so they are Tables[0] and Tables[1].
        /// </summary>
        public static DataSet GetUserWorkBox(User User)
        {
            DataSet ds = new DataSet();

            ds.Tables.Add(GetUserWorkBoxStates(User));
            ds.Tables.Add(GetUserWorkBoxActions(User));

            return ds;
        }

        public static DataTable GetUserWorkBoxStates(User User)
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("id", typeof(int));
            dt.Columns.Add("documentid", typeof(int));
            dt.Columns.Add("groupid", typeof(int));
            dt.Columns.Add("stateid", typeof(int));
            dt.Columns.Add("name", typeof(string));
            dt.Columns.Add("createDate", typeof(DateTime));
            dt.Columns.Add("updateDate", typeof(DateTime));
            // userId and userName belong to the workflow's own user (the editor join), not to the
            // user the box is built for.
            dt.Columns.Add("userId", typeof(int));
            dt.Columns.Add("userName", typeof(string));

            // A workflow is listed when it is open (status 0) and the user may act on its current
            // state, either by name or by user type. Its newest document version gives the name.
            // distinct lists it once when both a user row and a type row match.
            string strSql = @"
            select distinct
                cmsWorkFlow.id,
                cmsWorkFlow.documentid,
                cmsWorkFlow.groupid,
                cmsWorkFlow.stateid,
                cmsDocument.text as [name],
                cmsWorkFlow.updateDate,
                cmsWorkFlow.createDate,
                editor.id as [userId],
                editor.userName
            from
                umbracoUser
                CROSS JOIN
                cmsWorkFlow cmsWorkFlow
                inner join cmsDocument on cmsDocument.nodeId = cmsWorkFlow.documentid and cmsDocument.newest = 1
                inner join cmsWorkFlowUserRoles StatePermissions on 
                        StatePermissions.nodeId = cmsWorkFlow.stateid
                    and	(
		                        StatePermissions.id = umbracoUser.id and StatePermissions.type = 'u'
	                        OR	StatePermissions.id = umbracoUser.userType and StatePermissions.type = 't'
                        )
                inner join umbracoUser editor on editor.id = cmsWorkFlow.userid
            where
                    umbracouser.id = @id
                and cmsWorkFlow.status = 0
            order by
                groupid,
                stateid";
            // The parameter is the viewing user's id. Columns are read by name, so their order in
            // the select does not matter.
            using (IRecordsReader rr = SqlHelper.ExecuteReader(strSql, SqlHelper.CreateParameter("@id", User.Id)))
            {
                while (rr.Read())
                {
                    DataRow row = dt.NewRow();

                    row["id"] = rr.GetInt("id");
                    row["documentid"] = rr.GetInt("documentid");
                    row["groupid"] = rr.GetInt("groupid");
                    row["stateid"] = rr.GetInt("stateid");
                    row["name"] = rr.GetString("name");
                    row["updateDate"] = rr.GetDateTime("updateDate");
                    row["createDate"] = rr.GetDateTime("createDate");
                    row["userId"] = rr.GetInt("userId");
                    row["userName"] = rr.GetString("userName");

                    dt.Rows.Add(row);
                }
            }
            return dt;
        }

        /// <summary>
        /// One row per open workflow and per child node of its current state that the user also has
        /// a role row for, by user or by user type. For example, with state 40 having children 41
        /// and 42, and rows for the user on 40 and 41, the result is a single row with actionid 41.
        /// The rows are unordered.
        /// </summary>
        public static DataTable GetUserWorkBoxActions(User User)
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("id", typeof(int));
            dt.Columns.Add("documentid", typeof(int));
            dt.Columns.Add("actionid", typeof(int));

            string strSql = @"
            select distinct
                cmsWorkFlow.id,
                cmsWorkFlow.documentid,    
                actionNodes.id as [actionid]
            from
	            umbracoUser
	            CROSS JOIN
                cmsWorkFlow cmsWorkFlow
                inner join cmsDocument on cmsDocument.nodeId = cmsWorkFlow.documentid and cmsDocument.newest = 1
                inner join cmsWorkFlowUserRoles StatePermissions on 
			            StatePermissions.nodeId = cmsWorkFlow.stateid
		            and	(
					            StatePermissions.id = umbracoUser.id and StatePermissions.type = 'u'
				            OR	StatePermissions.id = umbracoUser.userType and StatePermissions.type = 't'
			            )       
                inner join umbracoNode actionNodes on actionNodes.parentID = cmsWorkFlow.stateid
                inner join cmsWorkFlowUserRoles ActionPermissions on 
			            ActionPermissions.nodeId = actionNodes.id
		            and	(
					            ActionPermissions.id = umbracoUser.id and ActionPermissions.type = 'u'
				            OR	ActionPermissions.id = umbracoUser.userType and ActionPermissions.type = 't'
			            )
    
            where
		            umbracouser.id = @id
	            and cmsWorkFlow.status = 0";
            // distinct removes the duplicates produced when both a user row and a type row match.
            using (IRecordsReader rr = SqlHelper.ExecuteReader(strSql, SqlHelper.CreateParameter("@id", User.Id)))
            {
                while (rr.Read())
                {
                    DataRow row = dt.NewRow();

                    row["id"] = rr.GetInt("id");
                    row["documentid"] = rr.GetInt("documentid");
                    row["actionid"] = rr.GetInt("actionid");

                    dt.Rows.Add(row);
                }
            }
            return dt;
        }
        #endregion
    }
}
