/*
 * Tests the commands a workflow state runs on entry. Each test adds one more WorkFlowCommand node
 * under the Review state in the published content, then starts a workflow for the About us page,
 * and expects starting it to run Review's commands. Results are read from the audit-trail counts
 * that Example.Logged gives, from the mail files in the mail folder and from the published node
 * values.
 */
using System.IO;
using System.Linq;
using System.Xml;
using ExtendedWorkFlow.Commands;
using umbraco.cms.businesslogic.web;
using umbraco.NodeFactory;
using Xunit;

namespace ExtendedWorkFlow.Tests
{
    /// <summary>
    /// The commands a state runs on entry, loaded from its WorkFlowCommand nodes.
    /// </summary>
    public class CommandTests
    {
        public CommandTests()
        {
            // xUnit builds a new instance of the class for each test, so resetting here gives
            // every test a fresh site; without it, the audit-log counts asserted as exactly 1
            // would add up across tests.
            Example.Reset();
        }

        /// <summary>
        /// Gives the Review state one more command node, then starts a workflow for the page.
        /// </summary>
        private static WorkFlow StartWithCommand(string Type, string Parameters)
        {
            Example.EditContent(delegate (XmlDocument _Xml)
            {
                XmlElement _Command = _Xml.CreateElement(WorkFlow.WORKFLOW_TYPE_COMMAND);
                // Id 1119 is new to the content, so a test can later load the same command node
                // with new Node(1119).
                _Command.SetAttribute("id", "1119");
                _Command.SetAttribute("nodeName", "Test command");
                // Type and Parameters go in as raw XML, so callers must write ampersands as &amp;
                // themselves, as the Notification test does.
                _Command.InnerXml = "<type>" + Type + "</type><parameters>" + Parameters + "</parameters>";
                // Node 1110 is Example.REVIEW; the command becomes that state's last child, after
                // its own Notify reviewers command.
                _Xml.SelectSingleNode("//*[@id='1110']").AppendChild(_Command);
            });
            // The asserts that follow read the log and the mail folder straight away, so MakeNew
            // is expected to have run the first state's commands by the time it returns.
            return WorkFlow.MakeNew(new Document(Example.ABOUT), new Node(Example.GROUP));
        }

        [Fact]
        public void NotificationMailsFromItsParametersAndFailsWithoutThem()
        {
            // Pairs are split on &, %20 is decoded to a space, and the to field holds two
            // addresses separated by a semicolon.
            WorkFlow _WorkFlow = StartWithCommand("ExtendedWorkFlow.Commands.Notification, ExtendedWorkFlow", "subject=Ready&amp;to=a@example.org;b@example.org&amp;from=wf@example.org&amp;body=See%20it");

            Assert.Equal(1, Example.Logged("Command Actioned [Test command] successfully"));
            // Single picks the one mail with this subject and fails the test if none, or more than
            // one, was written.
            string _Mail = Directory.GetFiles(Example.MailFolder).Select(File.ReadAllText).Single(_Text => _Text.Contains("Subject: Ready"));
            Assert.Contains("To: a@example.org, b@example.org", _Mail);
            Assert.Contains("From: wf@example.org", _Mail);
            Assert.Contains("Document [About us]", _Mail);
            Assert.Contains("See it", _Mail);
            // With only a body given, RunCommand is expected to report failure by returning false
            // rather than by throwing.
            Assert.False(new Notification().RunCommand("body=text", new Node(1119), _WorkFlow));
        }

        [Fact]
        public void PublishPutsTheDocumentIntoThePublishedContent()
        {
            new Document(Example.HOME).GenericProperties.Single().Value = "Changed home";
            new Document(Example.ABOUT).GenericProperties.Single().Value = "Changed about";
            // With deep=0, only About us is expected to have its saved value published.
            WorkFlow _WorkFlow = StartWithCommand("ExtendedWorkFlow.Commands.Publish, ExtendedWorkFlow", "deep=0");
            Assert.Equal(1, Example.Logged("Command Actioned [Test command] successfully"));
            Assert.Equal("Changed about", new Node(Example.ABOUT).GetProperty("bodyText").Value);

            WorkFlow _Home = WorkFlow.MakeNew(new Document(Example.HOME), new Node(Example.GROUP));
            // Run directly on a workflow for Home, Publish with deep=1 is expected to publish Home
            // and keep About us as its only published child.
            Assert.True(new Publish().RunCommand("deep=1", new Node(1119), _Home));
            Assert.Equal("Changed home", new Node(Example.HOME).GetProperty("bodyText").Value);
            Assert.Equal(Example.ABOUT, new Node(Example.HOME).Children.Single().Id);
        }

        [Fact]
        public void EmailReportsFailureInTheAuditLog()
        {
            // An empty parameter string leaves the Email command without the fields it needs.
            StartWithCommand("ExtendedWorkFlow.Commands.Email, ExtendedWorkFlow", "");

            // The command is still actioned but logs the failure line instead of the success line.
            Assert.Equal(1, Example.Logged("Command Actioned [Test command] but failed"));
        }

        [Fact]
        public void ATypeThatDoesNotLoadIsLoggedAndTheOtherCommandsStillRun()
        {
            StartWithCommand("ExtendedWorkFlow.Commands.Missing, ExtendedWorkFlow", "");

            // A type that does not load logs its own failure line, and the state's other command,
            // Notify reviewers, is still actioned.
            Assert.Equal(1, Example.Logged("Command failed to load assembly [Test command]"));
            Assert.Equal(1, Example.Logged("Command Actioned [Notify reviewers] successfully"));
        }
    }
}
