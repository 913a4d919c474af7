/*
 * Writes a mail through WellaVia wrappers, sends it and waits for the wrapped Inbox of the second
 * account to raise ItemAdd. It then reads the arrived item back through a new wrapper. The handler
 * only stores the item, and it is removed before the mail is read.
 */
using FenteVik.Tests.Host;
using Microsoft.Office.Interop.Outlook;
using Xunit;
using WV = WellaVia.Outlook;

namespace FenteVik.Tests
{
    // WellaVia's wrappers over the stand-in Outlook, the way the add-in reads mails and hears of arrivals.
    [Collection("host")]
    public class OutlookWrapperTests
    {
        readonly HostFixture f;
        public OutlookWrapperTests(HostFixture f) { this.f = f; }

        [Fact]
        public void MailWrittenThroughWellaViaArrivesAndReadsBack()
        {
            string file = f.NewFile("wrapped.txt", 321);
            object arrived = null;
            // Kept in a variable so the same delegate can be unsubscribed after the mail arrives.
            ItemsEvents_ItemAddEventHandler onAdd = item => arrived = item;
            var inbox = f.On(() => new WV.Folder(f.Session.Application.Session.Accounts[2].Store.Inbox, true).Items);
            f.On(() =>
            {
                inbox.ItemAdd += onAdd;
                var mail = new WV.Application(f.Session.Application).CreateItem(OlItemType.olMailItem);
                mail.Subject = "Wrapped";
                ((OutlookHost.Model.MailItem)mail.GetRaw()).Recipients.Add(HostFixture.Other);
                mail.Attachments.Add(file);
                Assert.Equal(HostFixture.Other, mail.Recipients[1].Address);
                // The attachment's Size must equal the 321 passed to NewFile.
                Assert.Equal(321, mail.Attachments[1].Size);
                mail.Send();
            });
            f.WaitFor(() => arrived != null, 10000, "ItemAdd on the Inbox");
            f.On(() =>
            {
                inbox.ItemAdd -= onAdd;
                var received = new WV.MailItem((MailItem)arrived, true);
                Assert.Equal("Wrapped", received.Subject);
                Assert.Equal("wrapped.txt", received.Attachments[1].FileName);
            });
        }
    }
}
