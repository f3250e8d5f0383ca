/*
 * Restores and queries the example site every test starts from. Reset copies the published-content
 * file back into the run folder, empties the mail folder and rebuilds the database from three SQL
 * scripts; EditContent, Scalar and Logged then let tests change the published content and read
 * values from the database. Test parallelization is turned off for the whole assembly because all
 * tests share this one database, content file and mail folder.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExtendedWorkFlow.Tests
{
    /// <summary>
    /// The example site (stubs/sql, stubs/site) that every test starts from.
    /// </summary>
    public static class Example
    {
        public const int GROUP = 1101, REVIEW = 1110, SEND_FOR_APPROVAL = 1111, APPROVAL = 1120, APPROVE = 1121, PUBLISHED = 1130;
        /// <summary>
        /// ADMIN, ALICE and BOB are user ids, which BackOffice sends as the umbracoUser cookie
        /// value.
        /// </summary>
        public const int HOME = 1200, ABOUT = 1201, ADMIN = 0, ALICE = 1, BOB = 2;

        /// <summary>
        /// The base directory's fourth parent is the root that stubs, src and .run are resolved
        /// against.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        public static readonly string MailFolder = Path.Combine(Root, ".run/mail");

        /// <summary>
        /// Puts back the example tables, published content and an empty mail folder.
        /// </summary>
        public static void Reset()
        {
            string _Xml = Path.Combine(Root, ".run/site/App_Data/umbraco.config");
            Directory.CreateDirectory(Path.GetDirectoryName(_Xml));
            // Overwriting the running site's umbraco.config with the saved copy undoes any
            // EditContent changes made by an earlier test.
            File.Copy(Path.Combine(Root, "stubs/site/App_Data/umbraco.config"), _Xml, true);
            Directory.CreateDirectory(MailFolder);
            // Old mails are deleted so tests can pick out single mails from the folder.
            foreach (string _Mail in Directory.GetFiles(MailFolder))
                File.Delete(_Mail);

            using (MySqlConnection _Connection = new MySqlConnection(ConfigurationManager.AppSettings["umbracoDbDSN"]))
            {
                _Connection.Open();
                // group_concat gives all tables of the current schema as one comma-separated list,
                // or null for an empty schema, which Convert.ToString turns into an empty string.
                string _Tables = Convert.ToString(new MySqlCommand("select group_concat(table_name) from information_schema.tables where table_schema = database()", _Connection).ExecuteScalar());
                // On an empty database the drop statement is left out; the host schema, the
                // workflow schema and the example data follow in that order and go to the server
                // as one batch.
                string _Sql = (_Tables.Length == 0 ? "" : "drop table " + _Tables + ";\n")
                    + string.Concat(new[] { "stubs/sql/host.sql", "src/ExtendedWorkFlow.sql", "stubs/sql/example.sql" }.Select(_File => File.ReadAllText(Path.Combine(Root, _File))));
                new MySqlCommand(_Sql, _Connection).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Changes the published content as a test needs it.
        /// </summary>
        public static void EditContent(Action<XmlDocument> Change)
        {
            umbraco.content.Instance.Update(Change);
        }

        public static int Scalar(string Sql, params umbraco.DataLayer.IParameter[] Parameters)
        {
            return umbraco.BusinessLogic.Application.SqlHelper.ExecuteScalar<int>(Sql, Parameters);
        }

        /// <summary>
        /// How many times the audit trail of the page About us holds Comment.
        /// </summary>
        public static int Logged(string Comment)
        {
            // The node id is fixed at Example.ABOUT's value, so entries logged against other pages
            // are not counted.
            return Scalar("select count(*) from umbracoLog where NodeId = 1201 and logComment = @comment", umbraco.BusinessLogic.Application.SqlHelper.CreateParameter("@comment", Comment));
        }
    }
}
