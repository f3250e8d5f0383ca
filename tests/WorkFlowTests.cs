/*
 * Tests the workflow's action handlers by running the host's action dispatch for a document with
 * the send-to-publish, update and publish actions, then reading the document's open workflows, the
 * mail folder and the audit trail. After the reset, About us has a type the example group names,
 * so sending it to publish starts the group's workflow in Review; later calls move it on through
 * Approval to Published. Other tests call WorkFlow.MakeNew and NextState directly to check the
 * restart flag and the role check.
 */
using System.IO;
using System.Linq;
using System.Xml;
using umbraco.BusinessLogic.Actions;
using umbraco.cms.businesslogic.web;
using Xunit;

namespace ExtendedWorkFlow.Tests
{
    /// <summary>
    /// The action handlers as the host's dispatch calls them, and the workflow rules they rest on.
    /// </summary>
    public class WorkFlowTests
    {
        public WorkFlowTests()
        {
            Example.Reset();
        }

        private static WorkFlow SendToPublish(int DocumentId)
        {
            // The document's single open workflow is returned, or null when no workflow was
            // started; SingleOrDefault throws if more than one is open.
            Action.RunActionHandlers(new Document(DocumentId), ActionToPublish.Instance);
            return WorkFlow.GetWorkFlows(DocumentId).SingleOrDefault();
        }

        [Fact]
        public void SendToPublishStartsTheWorkFlowOfAGroupNamingTheMasterType()
        {
            WorkFlow _WorkFlow = SendToPublish(Example.ABOUT);

            Assert.Equal(Example.GROUP, _WorkFlow.Group.Id);
            Assert.Equal(Example.REVIEW, _WorkFlow.State.Id);
            // Starting the workflow runs Review's command, so the emptied mail folder holds
            // exactly one mail, the review notice.
            Assert.Contains("Subject: Page to review", File.ReadAllText(Directory.GetFiles(Example.MailFolder).Single()));
            Assert.Equal(1, Example.Logged("ExtendedWorkFlow started [Page approval]"));
        }

        [Fact]
        public void SendToPublishStartsNothingForATypeNoGroupNames()
        {
            // The Review node is no document of a type the group names, so sending it to publish
            // starts nothing.
            Assert.Null(SendToPublish(Example.REVIEW));

            // Type 1000 is no entry of "11000".
            Example.EditContent(_Xml => _Xml.SelectSingleNode("//documentTypes").InnerText = "11000");
            Assert.Null(SendToPublish(Example.ABOUT));
        }

        [Fact]
        public void SendToPublishAndSaveMoveAnOpenWorkFlowToTheGroupsStates()
        {
            SendToPublish(Example.ABOUT);

            // A second send to publish moves the open workflow on to Approval and runs that
            // state's Notify approvers command.
            Assert.Equal(Example.APPROVAL, SendToPublish(Example.ABOUT).State.Id);
            Assert.Equal(1, Example.Logged("Command Actioned [Notify approvers] successfully"));
            // An update on the document is then expected to move the workflow back to Review.
            Action.RunActionHandlers(new Document(Example.ABOUT), ActionUpdate.Instance);
            Assert.Equal(Example.REVIEW, WorkFlow.GetWorkFlows(Example.ABOUT).Single().State.Id);
        }

        [Fact]
        public void PublishCompletesEveryOpenWorkFlow()
        {
            SendToPublish(Example.ABOUT);
            // A second open workflow for the same page shows that publishing completes both, not
            // just one: none stay open and two rows have status 1.
            WorkFlow.MakeNew(new Document(Example.ABOUT), new umbraco.NodeFactory.Node(Example.GROUP));

            Action.RunActionHandlers(new Document(Example.ABOUT), ActionPublish.Instance);

            Assert.Empty(WorkFlow.GetWorkFlows(Example.ABOUT));
            Assert.Equal(2, Example.Scalar("select count(*) from cmsWorkFlow where status = 1"));
        }

        [Fact]
        public void TheOlderHandlerStartsAWorkFlowUnderAGroupsNode()
        {
            // The group container is rebuilt as a Groups element with id 1100 and the same
            // children, and the group's document types are set so that the page's type is not
            // named.
            Example.EditContent(delegate (XmlDocument _Xml)
            {
                XmlNode _WorkFlowGroups = _Xml.SelectSingleNode("/root/WorkFlowGroups");
                XmlElement _Groups = _Xml.CreateElement("Groups");
                _Groups.SetAttribute("id", "1100");
                _Groups.SetAttribute("nodeName", "WorkFlow");
                _Groups.InnerXml = _WorkFlowGroups.InnerXml;
                _Xml.DocumentElement.ReplaceChild(_Groups, _WorkFlowGroups);
                _Xml.SelectSingleNode("//documentTypes").InnerText = "11000";
            });
            // With the page's type not named, no workflow starts.
            Assert.Null(SendToPublish(Example.ABOUT));

            // Adding 1000 as a second comma-separated entry makes the page's type match.
            Example.EditContent(_Xml => _Xml.SelectSingleNode("//documentTypes").InnerText = "11000,1000");

            // The newer handler then moves the open workflow on to toPublishState.
            Assert.Equal(Example.GROUP, SendToPublish(Example.ABOUT).Group.Id);
        }

        [Fact]
        public void MakeNewClosesTheGroupsOpenWorkFlowOnlyWhenTheGroupRestarts()
        {
            SendToPublish(Example.ABOUT);
            // While restartWorkFlow is unset, a second MakeNew for the same group leaves the first
            // workflow open, giving two.
            WorkFlow.MakeNew(new Document(Example.ABOUT), new umbraco.NodeFactory.Node(Example.GROUP));
            Assert.Equal(2, WorkFlow.GetWorkFlows(Example.ABOUT).Length);

            Example.EditContent(_Xml => _Xml.SelectSingleNode("//restartWorkFlow").InnerText = "1");
            // With restartWorkFlow set to 1, the next MakeNew closes the open workflows and leaves
            // only the new one.
            WorkFlow.MakeNew(new Document(Example.ABOUT), new umbraco.NodeFactory.Node(Example.GROUP));
            Assert.Single(WorkFlow.GetWorkFlows(Example.ABOUT));
        }

        [Fact]
        public void NextStateChecksTheRoleOnTheCurrentStateAndCompletesOnTheLastState()
        {
            WorkFlow _WorkFlow = SendToPublish(Example.ABOUT);

            // The admin user (0) has a role on Approval through its type, none on Review.
            Assert.False(_WorkFlow.NextState());
            // The overload taking a state and false moves the workflow straight to Approval,
            // although the admin user has no role on Review.
            Assert.True(_WorkFlow.NextState(new State(Example.APPROVAL), false));
            Assert.True(_WorkFlow.NextState());

            // Published is the last state, so reaching it completes the workflow and removes it
            // from the open list.
            Assert.Equal(Example.PUBLISHED, _WorkFlow.State.Id);
            Assert.Empty(WorkFlow.GetWorkFlows(Example.ABOUT));
            // Once the workflow is complete, NextState returns false, even when a state is given
            // directly.
            Assert.False(_WorkFlow.NextState(new State(Example.APPROVE), false));
        }
    }
}
