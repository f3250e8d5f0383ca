using System.Linq;
using umbraco.BusinessLogic.Actions;
using umbraco.cms.businesslogic.web;
using Xunit;

namespace ExtendedWorkFlow.Tests
{
    public class WorkFlowTests
    {
        public WorkFlowTests()
        {
            Example.Reset();
        }

        [Fact]
        public void SendToPublishStartsTheWorkFlowOfAGroupNamingTheMasterType()
        {
            Action.RunActionHandlers(new Document(Example.ABOUT), ActionToPublish.Instance);

            WorkFlow _WorkFlow = WorkFlow.GetWorkFlows(Example.ABOUT).Single();
            Assert.Equal(Example.GROUP, _WorkFlow.Group.Id);
            Assert.Equal(Example.REVIEW, _WorkFlow.State.Id);
            Assert.Single(System.IO.Directory.GetFiles(Example.MailFolder));
            Assert.Equal(1, Example.Scalar("select count(*) from umbracoLog where NodeId = 1201 and logComment = 'ExtendedWorkFlow started [Page approval]'"));
        }
    }
}
