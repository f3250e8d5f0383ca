using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;

namespace ExtendedWorkFlow.Tests
{
    /// <summary>
    /// A user of the running site's back office (stubs/start.sh), signed in through the shell's
    /// cookie; Post sends a page's form back with some fields set, as a browser would.
    /// </summary>
    public class BackOffice
    {
        private readonly int _User;

        public BackOffice(int User)
        {
            _User = User;
        }

        public string Get(string Path)
        {
            using (WebClient _Client = Client())
                return _Client.DownloadString(Path);
        }

        public string Post(string Path, string Page, params string[] Fields)
        {
            NameValueCollection _Form = new NameValueCollection();
            foreach (Match _Match in Regex.Matches(Page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                _Form[_Match.Groups[1].Value] = WebUtility.HtmlDecode(_Match.Groups[2].Value);
            for (int i = 0; i < Fields.Length; i += 2)
                _Form[Fields[i]] = Fields[i + 1];
            using (WebClient _Client = Client())
                return Encoding.UTF8.GetString(_Client.UploadValues(Path, _Form));
        }

        /// <summary>
        /// Clicks the link button whose text is given.
        /// </summary>
        public string Click(string Path, string Page, string Text)
        {
            string _Target = Regex.Match(Page, "__doPostBack\\(&#39;([^&]+)&#39;,&#39;&#39;\\)\">" + Regex.Escape(Text) + "</a>").Groups[1].Value;
            return Post(Path, Page, "__EVENTTARGET", _Target);
        }

        /// <summary>
        /// System.Net's client and encoders only: System.Web's would swap the test process's
        /// configuration for Mono's web configuration, losing app.config's settings.
        /// </summary>
        private WebClient Client()
        {
            WebClient _Client = new WebClient { BaseAddress = "http://127.0.0.1:8080/umbraco/", Encoding = Encoding.UTF8 };
            _Client.Headers.Add("Cookie", "umbracoUser=" + _User);
            return _Client;
        }
    }
}
