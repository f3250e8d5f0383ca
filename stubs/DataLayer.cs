// Stand-in for the host CMS's data layer (umbraco.DataLayer and Application.SqlHelper): runs the
// plug-in's SQL Server SQL on MariaDB (started with --sql-mode=MSSQL) through MySqlConnector,
// rewriting only what MariaDB still refuses.
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace umbraco.DataLayer
{
    /// <summary>
    /// A named value for a command.
    /// </summary>
    public interface IParameter
    {
        string ParameterName { get; }
        object Value { get; }
    }

    public interface ISqlHelper
    {
        IParameter CreateParameter(string ParameterName, object Value);
        int ExecuteNonQuery(string CommandText, params IParameter[] Parameters);
        IRecordsReader ExecuteReader(string CommandText, params IParameter[] Parameters);
        T ExecuteScalar<T>(string CommandText, params IParameter[] Parameters);
    }

    /// <summary>
    /// Forward-only rows; enumerable so that a list control can bind to it.
    /// </summary>
    public interface IRecordsReader : IDisposable, IEnumerable
    {
        bool Read();
        int GetInt(string Name);
        string GetString(string Name);
        Guid GetGuid(string Name);
        DateTime GetDateTime(string Name);
    }

    public class Parameter : IParameter
    {
        public Parameter(string ParameterName, object Value)
        {
            this.ParameterName = ParameterName;
            this.Value = Value;
        }
        public string ParameterName { get; private set; }
        public object Value { get; private set; }
    }

    /// <summary>
    /// ISqlHelper on MariaDB. Each command opens its own pooled connection; a reader closes it
    /// when disposed.
    /// </summary>
    public class MySqlHelper : ISqlHelper
    {
        private readonly string _ConnectionString;

        public MySqlHelper(string ConnectionString)
        {
            _ConnectionString = ConnectionString;
        }

        /// <summary>
        /// A bool goes in as 1 or 0.
        /// </summary>
        public IParameter CreateParameter(string ParameterName, object Value)
        {
            return new Parameter(ParameterName, Value is bool ? (object)((bool)Value ? 1 : 0) : Value);
        }

        public int ExecuteNonQuery(string CommandText, params IParameter[] Parameters)
        {
            using (MySqlCommand _Command = CreateCommand(CommandText, Parameters))
            using (_Command.Connection)
                return _Command.ExecuteNonQuery();
        }

        public IRecordsReader ExecuteReader(string CommandText, params IParameter[] Parameters)
        {
            MySqlCommand _Command = CreateCommand(CommandText, Parameters);
            try
            {
                return new RecordsReader(_Command.ExecuteReader(CommandBehavior.CloseConnection));
            }
            catch
            {
                _Command.Connection.Dispose();
                throw;
            }
        }

        /// <summary>
        /// The first column of the first row converted to T (COUNT(*) comes back as a long);
        /// default(T) when there is no row.
        /// </summary>
        public T ExecuteScalar<T>(string CommandText, params IParameter[] Parameters)
        {
            using (MySqlCommand _Command = CreateCommand(CommandText, Parameters))
            using (_Command.Connection)
            {
                object _Value = _Command.ExecuteScalar();
                if (_Value == null || _Value is DBNull)
                    return default(T);
                return (T)Convert.ChangeType(_Value, typeof(T));
            }
        }

        private MySqlCommand CreateCommand(string CommandText, IParameter[] Parameters)
        {
            MySqlConnection _Connection = new MySqlConnection(_ConnectionString);
            _Connection.Open();
            MySqlCommand _Command = new MySqlCommand(Rewrite(CommandText), _Connection);
            foreach (IParameter _Parameter in Parameters)
                _Command.Parameters.AddWithValue(_Parameter.ParameterName, _Parameter.Value);
            return _Command;
        }

        /// <summary>
        /// What MariaDB refuses even in MSSQL mode: convert(varchar(N), x) becomes
        /// cast(x as char(N)), and a + that joins a string literal becomes ||.
        /// </summary>
        private static string Rewrite(string CommandText)
        {
            string _Sql = Regex.Replace(CommandText, @"convert\(\s*varchar\((\d+)\)\s*,\s*([^)]+)\)", "cast($2 as char($1))", RegexOptions.IgnoreCase);
            return Regex.Replace(_Sql, @"\+(?=\s*')", "||");
        }
    }

    public class RecordsReader : IRecordsReader
    {
        private readonly DbDataReader _Reader;

        public RecordsReader(DbDataReader Reader)
        {
            _Reader = Reader;
        }

        public bool Read()
        {
            return _Reader.Read();
        }
        public int GetInt(string Name)
        {
            return Convert.ToInt32(_Reader[Name]);
        }
        public string GetString(string Name)
        {
            return _Reader[Name] is DBNull ? null : Convert.ToString(_Reader[Name]);
        }
        public Guid GetGuid(string Name)
        {
            object _Value = _Reader[Name];
            return _Value is Guid ? (Guid)_Value : new Guid(Convert.ToString(_Value));
        }
        public DateTime GetDateTime(string Name)
        {
            return Convert.ToDateTime(_Reader[Name]);
        }
        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable)_Reader).GetEnumerator();
        }
        public void Dispose()
        {
            _Reader.Dispose();
        }
    }
}

namespace umbraco.BusinessLogic
{
    /// <summary>
    /// Gives the data layer on the connection string of the appSetting umbracoDbDSN.
    /// </summary>
    public class Application
    {
        private static DataLayer.ISqlHelper _SqlHelper;

        public static DataLayer.ISqlHelper SqlHelper
        {
            get
            {
                if (_SqlHelper == null)
                    _SqlHelper = new DataLayer.MySqlHelper(ConfigurationManager.AppSettings["umbracoDbDSN"]);
                return _SqlHelper;
            }
        }
    }
}
