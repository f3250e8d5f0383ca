// Stand-in for the host CMS's users, audit log and action dispatch (umbraco.BusinessLogic,
// umbraco.BusinessLogic.Actions, umbraco.interfaces.IAction). Sign-in is a stand-in too: the
// back-office shell stores the picked user's id in a cookie.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Compilation;
using umbraco.cms.businesslogic.web;
using umbraco.DataLayer;

namespace umbraco.interfaces
{
    public interface IAction
    {
    }
}

namespace umbraco.BusinessLogic
{
    public class User
    {
        /// <summary>
        /// The cookie that holds the id of the user picked in the back-office shell.
        /// </summary>
        public const string COOKIE = "umbracoUser";

        public User(int Id)
        {
            this.Id = Id;
        }

        public int Id { get; private set; }

        /// <summary>
        /// In a request the user picked in the back-office shell, elsewhere the admin user 0.
        /// </summary>
        public static User GetCurrent()
        {
            HttpCookie _Cookie = HttpContext.Current == null ? null : HttpContext.Current.Request.Cookies[COOKIE];
            int _Id;
            return new User(_Cookie != null && int.TryParse(_Cookie.Value, out _Id) ? _Id : 0);
        }
    }

    public enum LogTypes
    {
        Custom,
        Save,
        SendToPublish,
        Publish
    }

    /// <summary>
    /// The audit trail in umbracoLog.
    /// </summary>
    public class Log
    {
        public static void Add(LogTypes Type, User User, int NodeId, string Comment)
        {
            ISqlHelper _SqlHelper = Application.SqlHelper;
            _SqlHelper.ExecuteNonQuery("insert into umbracoLog (userId, NodeId, Datestamp, logHeader, logComment) values (@user, @node, @date, @header, @comment)",
                _SqlHelper.CreateParameter("@user", User == null ? 0 : User.Id), _SqlHelper.CreateParameter("@node", NodeId),
                _SqlHelper.CreateParameter("@date", DateTime.Now), _SqlHelper.CreateParameter("@header", Type.ToString()),
                _SqlHelper.CreateParameter("@comment", Comment));
        }
    }

    /// <summary>
    /// Finds the classes of the site's assemblies: those of the web application when in a
    /// request, else those loaded into the process.
    /// </summary>
    public class TypeFinder
    {
        public static IEnumerable<Type> FindClassesOfType<T>()
        {
            IEnumerable<Assembly> _Assemblies = HttpContext.Current != null ? BuildManager.GetReferencedAssemblies().Cast<Assembly>() : AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly _Assembly in _Assemblies.Distinct())
            {
                Type[] _Types;
                try
                {
                    _Types = _Assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    _Types = ex.Types.Where(_Type => _Type != null).ToArray();
                }
                foreach (Type _Type in _Types)
                    if (typeof(T).IsAssignableFrom(_Type) && _Type.IsClass && !_Type.IsAbstract)
                        yield return _Type;
            }
        }
    }
}

namespace umbraco.BusinessLogic.Actions
{
    using umbraco.interfaces;

    public interface IActionHandler
    {
        string HandlerName();
        IAction[] ReturnActions();
        bool Execute(Document documentObject, IAction action);
    }

    public class ActionToPublish : IAction
    {
        public static readonly ActionToPublish Instance = new ActionToPublish();
    }

    public class ActionPublish : IAction
    {
        public static readonly ActionPublish Instance = new ActionPublish();
    }

    public class ActionUpdate : IAction
    {
        public static readonly ActionUpdate Instance = new ActionUpdate();
    }

    /// <summary>
    /// The host's dispatch: every action handler of the site whose ReturnActions hold the action
    /// is executed for the document.
    /// </summary>
    public class Action
    {
        public static void RunActionHandlers(Document Document, IAction Action)
        {
            foreach (Type _Type in TypeFinder.FindClassesOfType<IActionHandler>())
            {
                IActionHandler _Handler = (IActionHandler)Activator.CreateInstance(_Type);
                if (_Handler.ReturnActions().Contains(Action))
                    _Handler.Execute(Document, Action);
            }
        }
    }
}
