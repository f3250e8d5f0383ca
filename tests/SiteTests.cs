/*
 * Drives the running site's back office over HTTP as Alice, Bob and the admin user, each a
 * BackOffice client that posts a page's hidden fields back as a browser would. After resetting the
 * example site, most tests have Alice send About us to publish from its edit page, act on the work
 * box as another user, and check the returned HTML, the workflow tables and the published nodes.
 * Together they cover the shell's WorkBox entry, the work box listing and its actions, the
 * differences page and the users and document-types editors of workflow nodes.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using umbraco.NodeFactory;
using Xunit;

namespace ExtendedWorkFlow.Tests
{
    /// <summary>
    /// The back office as its users meet it, over HTTP to the running site.
    /// </summary>
    public class SiteTests
    {
        private const string WORKBOX = "WorkFlow/workbox.aspx";
        /// <summary>
        /// Each client signs in through the umbracoUser cookie holding its user id.
        /// </summary>
        private readonly BackOffice _Alice = new BackOffice(Example.ALICE), _Bob = new BackOffice(Example.BOB), _Admin = new BackOffice(Example.ADMIN);

        public SiteTests()
        {
            Example.Reset();
        }

        private static string Edit(int Id)
        {
            return "editContent.aspx?id=" + Id;
        }

        private string AliceSendsAboutToPublish(string BodyText = "About us")
        {
            // The edit page is fetched first so its hidden fields go back with the post; the
            // button's name and value select the Send to publish click, as a browser would send
            // them.
            return _Alice.Post(Edit(Example.ABOUT), _Alice.Get(Edit(Example.ABOUT)), "ctl00$body$prop_bodyText", BodyText, "ctl00$body$btnSendToPublish", "Send to publish");
        }

        [Fact]
        public void TheShellShowsTheWorkBoxTreeEntryThatOpensInTheRightFrame()
        {
            string _Shell = _Admin.Get("default.aspx");

            Assert.Contains("<a href=\"javascript:openWorkBox()\">WorkBox</a>", _Shell);
            Assert.Contains("parent.right.document.location.href = 'WorkFlow/workbox.aspx'", _Shell);
            Assert.Contains("<iframe name=\"right\"", _Shell);
        }

        [Fact]
        public void TheWorkBoxListsTheDocumentsWaitingForTheUserWithTheirActions()
        {
            AliceSendsAboutToPublish();

            string _WorkBox = _Bob.Get(WORKBOX);
            // Bob sees About us under the Review heading with its sender, alice, and a time shown
            // as Today hh:mm.
            Assert.Matches("<h3>Review</h3>\\s*<table>.*\\s*<tr>\\s*<td>About us</td>\\s*<td>alice</td>\\s*<td>Today \\d\\d:\\d\\d</td>", _WorkBox);
            // Quotes inside attributes come back HTML-encoded as &#39;, so the expected strings
            // use that form.
            Assert.Contains("openModalWindow(&#39;/umbraco/WorkFlow/differences.aspx?id=1201&#39;", _WorkBox);
            Assert.Matches("title=\"Pass the page on for approval\" onclick=\"javascript: return confirm\\(&#39;Action this WorkFlow \\[Send for approval\\]\\?&#39;\\);\"", _WorkBox);
            // The admin user has no role on Review, so the page is missing from the admin's work
            // box.
            Assert.DoesNotContain("About us", _Admin.Get(WORKBOX));

            Example.EditContent(_Xml => ((XmlElement)_Xml.SelectSingleNode("//*[@id='1111']")).SetAttribute("nodeName", "Bob's"));
            Assert.Contains("confirm(&#39;Action this WorkFlow [Bob\\u0027s]?&#39;);", _Bob.Get(WORKBOX));
        }

        [Fact]
        public void ActioningMovesTheWorkFlowOnRunsTheStateCommandsAndCompletesIt()
        {
            AliceSendsAboutToPublish("About us, approved");

            // Click finds the postback target of the Send for approval link and posts it, which is
            // expected to move the workflow to Approval, send the approvers' mail and drop About
            // us from Bob's list.
            string _Actioned = _Bob.Click(WORKBOX, _Bob.Get(WORKBOX), "Send for approval");
            Assert.Contains("UmbSpeechBubble.ShowMessage('success', 'WorkFlow actioned'", _Actioned);
            Assert.DoesNotContain("About us", _Actioned);
            Assert.Equal(Example.APPROVAL, Example.Scalar("select stateid from cmsWorkFlow"));
            Assert.Contains(Directory.GetFiles(Example.MailFolder).Select(File.ReadAllText), _Mail => _Mail.Contains("Subject: Page to approve"));
            Assert.Contains("WorkFlow state changed to [Approval]", _Alice.Get(Edit(Example.ABOUT)));

            // Approve on the admin's work box is expected to complete the workflow: status becomes
            // 1 and the body text saved by Alice is published.
            _Admin.Click(WORKBOX, _Admin.Get(WORKBOX), "Approve");
            Assert.Equal(1, Example.Scalar("select status from cmsWorkFlow"));
            Assert.Equal("About us, approved", new Node(Example.ABOUT).GetProperty("bodyText").Value);
        }

        [Fact]
        public void ActioningALinkTheWorkFlowHasMovedPastShowsTheErrorBubble()
        {
            AliceSendsAboutToPublish();
            // This work box is fetched while the workflow is in Review; the second send to publish
            // moves it on to Approval, so the link on the stale page no longer matches the current
            // state.
            string _Stale = _Bob.Get(WORKBOX);
            AliceSendsAboutToPublish();

            Assert.Contains("UmbSpeechBubble.ShowMessage('error', 'WorkFlow did not action'", _Bob.Click(WORKBOX, _Stale, "Send for approval"));
            // The failed click leaves the workflow at Approval.
            Assert.Equal(Example.APPROVAL, Example.Scalar("select stateid from cmsWorkFlow"));
        }

        [Fact]
        public void DifferencesShowsThePublishedValueBesideTheSavedOne()
        {
            // Saving, not sending to publish, changes only the saved value, so Home's published
            // Welcome sits beside the saved Welcome back.
            _Alice.Post(Edit(Example.HOME), _Alice.Get(Edit(Example.HOME)), "ctl00$body$prop_bodyText", "Welcome back", "ctl00$body$btnSave", "Save");

            Assert.Matches("<td>Body text</td>\\s*<td>Welcome</td>\\s*<td>Welcome back</td>", _Bob.Get("WorkFlow/differences.aspx?id=1200"));

            // A property with no value set shows an empty saved value.
            Example.Scalar("update cmsPropertyData set value = null where contentNodeId = 1201");
            // The published About us stays in the middle cell while the saved cell is empty.
            Assert.Matches("<td>Body text</td>\\s*<td>About us</td>\\s*<td></td>", _Bob.Get("WorkFlow/differences.aspx?id=1201"));
        }

        [Fact]
        public void TheUsersEditorStoresExactlyTheChosenList()
        {
            string _Page = _Admin.Get(Edit(Example.APPROVAL));
            // Each post sends back the page returned by the one before, so its hidden fields carry
            // the list built so far; entries are id:type pairs.
            _Page = _Admin.Post(Edit(Example.APPROVAL), _Page, "ctl00$body$source", "1:u", "ctl00$body$add", "Add");
            _Page = _Admin.Post(Edit(Example.APPROVAL), _Page, "ctl00$body$source", "2:t", "ctl00$body$add", "Add");
            _Page = _Admin.Post(Edit(Example.APPROVAL), _Page, "ctl00$body$destination", "1:t", "ctl00$body$remove", "Remove");
            // The final Save also posts 0:u as the selected source entry without clicking Add, and
            // the asserts expect it not to be stored: only 1:u and 2:t remain once 1:t is removed.
            _Admin.Post(Edit(Example.APPROVAL), _Page, "ctl00$body$source", "0:u", "ctl00$body$btnSave", "Save");

            Assert.Equal(2, Example.Scalar("select count(*) from cmsWorkFlowUserRoles where nodeId = 1120"));
            Assert.Equal(2, Example.Scalar("select count(*) from cmsWorkFlowUserRoles where nodeId = 1120 and (id = 1 and type = 'u' or id = 2 and type = 't')"));
        }

        [Fact]
        public void TheDocumentTypesEditorStoresTheChosenTypes()
        {
            string _Page = _Admin.Get(Edit(Example.GROUP));
            // Type 1003 is not offered as a choice in the editor.
            Assert.DoesNotContain("<option value=\"1003\">", _Page);

            _Page = _Admin.Post(Edit(Example.GROUP), _Page, "ctl00$body$source", "1001", "ctl00$body$add", "Add");
            _Page = _Admin.Post(Edit(Example.GROUP), _Page, "ctl00$body$destination", "1000", "ctl00$body$remove", "Remove");
            _Admin.Post(Edit(Example.GROUP), _Page, "ctl00$body$btnSave", "Save");

            // After 1001 is added and 1000 removed, the group's stored value is 1001 alone, read
            // back as a number.
            Assert.Equal(1001, Example.Scalar("select value from cmsPropertyData where contentNodeId = 1101 and propertytypeid = 2"));
        }
    }
}
