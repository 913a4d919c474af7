/*
 * Checks the telemetry events posted for a freshly created user. Posted reads every batch the test
 * server captured at amplitude/events and keeps those whose api_key is derived from the server's
 * port. It returns the events whose user_id is the hex SHA-256 of the user string. Events reduces
 * each to its type plus the first customer_id group, and Property reads one property of the latest
 * event of a type. The test waits on these helpers with WaitUntil rather than asserting at once.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using FenteVik.Helper;
using FenteVik.Tests.Host;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FenteVik.Tests.Jobs
{
    // J23: the add-in gets the PIP configuration at login and posts its events (with the API key and groups it
    // names) to the Amplitude address it names.
    [Collection("host")]
    public class TelemetryTests
    {
        readonly HostFixture f;
        public TelemetryTests(HostFixture f) { this.f = f; }

        JToken[] Posted(string user)
        {
            // Hashes the exact string given as lowercase hex, so case matters: "A@x" and "a@x"
            // give different ids.
            string id = string.Concat(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(user)).Select(b => b.ToString("x2")));
            string key = "solrivik-standin-" + new System.Uri(f.ServerUrl).Port;
            return JArray.Parse(f.Get("amplitude/events")).Where(batch => (string)batch["api_key"] == key).SelectMany(batch => batch["events"])
                .Where(e => (string)e["user_id"] == id).ToArray();
        }

        string[] Events(string user) => Posted(user).Select(e => (string)e["event_type"] + " " + e["groups"]?["customer_id"]?[0]).ToArray();

        JToken Property(string user, string type, string name) => Posted(user).LastOrDefault(e => (string)e["event_type"] == type)?["event_properties"]?[name];

        [Fact]
        public void LoginSendAndLogoutArePostedToThePipAddress()
        {
            string user = f.NewUser();
            // Turned off for this login and set back to true in finally.
            f.On(() => ApplicationSettings.Default.AutoSelectSolrivikAccount = false);
            try
            {
                f.LogInAs(user.ToUpperInvariant()); // the address typed otherwise than the server keeps it
                HostFixture.WaitUntil(() => Events(user).Contains("Logged In example.test"), 20000, "login event of " + user);
                f.SendWithSolrivik(HostFixture.Other, 2);
                // Sent to one of Outlook's own addresses and downloaded by the sender: the same delivery, and its owner.
                var mail = f.SendSecure(HostFixture.Me, "Own files", 2, f.TextFile("own.txt"));
                string uuid = f.Header(mail, "X-SOLRIVIK-MailUuid");
                var read = f.On(() => f.Session.OpenInspector(mail));
                f.Post(() => f.Session.Click(read, "btnDownload"));
                HostFixture.WaitUntil(() => Property(user, "Delivery Attachments Downloaded", "is_owner") != null, 20000, "download event");
                f.On(() => read.Close());
                // Both events must carry the mail's X-SOLRIVIK-MailUuid header value as
                // delivery_id, which ties the download to the same delivery.
                Assert.Equal(uuid, (string)Property(user, "Delivery Sent", "delivery_id"));
                Assert.Equal(uuid, (string)Property(user, "Delivery Attachments Downloaded", "delivery_id"));
                Assert.True((bool)Property(user, "Delivery Attachments Downloaded", "is_owner"));
            }
            finally
            {
                f.On(() => ApplicationSettings.Default.AutoSelectSolrivikAccount = true);
                f.LogInAsMeRemoving(user);
            }
            // Awaited after finally, because the logout happens when the session switches back to
            // the default user and removes this one.
            HostFixture.WaitUntil(() => Events(user).Contains("Logged Out example.test"), 20000, "logout event of " + user);
            Assert.Contains("Delivery Sent example.test", Events(user));
        }
    }
}
