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

        string[] Events(string user)
        {
            string id = string.Concat(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(user)).Select(b => b.ToString("x2")));
            string key = "solrivik-standin-" + new System.Uri(f.ServerUrl).Port;
            return JArray.Parse(f.Get("amplitude/events")).Where(batch => (string)batch["api_key"] == key).SelectMany(batch => batch["events"])
                .Where(e => (string)e["user_id"] == id).Select(e => (string)e["event_type"] + " " + e["groups"]?["customer_id"]).ToArray();
        }

        [Fact]
        public void LoginSendAndLogoutArePostedToThePipAddress()
        {
            string user = f.NewUser();
            f.On(() => ApplicationSettings.Default.AutoSelectSolrivikAccount = false);
            try
            {
                f.LogInAs(user);
                HostFixture.WaitUntil(() => Events(user).Contains("Logged In example.test"), 20000, "login event of " + user);
                f.SendWithSolrivik(HostFixture.Other, 2);
            }
            finally
            {
                f.On(() => ApplicationSettings.Default.AutoSelectSolrivikAccount = true);
                f.LogInAsMeRemoving(user);
            }
            HostFixture.WaitUntil(() => Events(user).Contains("Logged Out example.test"), 20000, "logout event of " + user);
            Assert.Contains("Delivery Sent example.test", Events(user));
        }
    }
}
