/*
 * Tests the MWS client against a fake service started by the fixture, which records every report
 * and feed it accepts in `mws`. Each test builds a client with `Create`, calls one operation, and
 * then compares the returned XML or status with what the server recorded. Failures are covered by
 * pointing the client at a closed port and by sending requests the server refuses. After a failed
 * upload, the file is opened exclusively to show that the client released its handle.
 */
using System.IO;
using System.Linq;
using Amazon;
using StandIn;
using Xunit;

namespace Backend.Tests
{
    public class AmazonTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// Shared by every test in the class, so the server's report and feed lists keep growing
        /// across tests; the assertions therefore use relative counts and `Last()`.
        /// </summary>
        private readonly StandInFixture standIn;
        private readonly MwsService mws;

        public AmazonTests(StandInFixture standIn)
        {
            this.standIn = standIn;
            mws = standIn.Server.Get<MwsService>();
        }

        private WebService Create(string merchant = "A1MERCHANT")
        {
            var ws = new WebService
            {
                accessKeyId = "AKIA", secretAccessKey = "secret", merchantId = merchant, marketplaceId = "A1PA6795UKMFR9",
                applicationName = "Test", applicationVersion = "1.0", ServiceURL = standIn.Url("mws/"),
            };
            ws.CreateService();
            return ws;
        }

        [Fact]
        public void RequestReport_makes_a_report_that_GetReportList_and_GetReportCount_show()
        {
            var ws = Create();
            // The expected count is taken from the server first, because earlier tests may already
            // have added reports.
            var before = mws.Reports.Count;
            Assert.Contains("Count" + before, ws.GetReportCount());
            // `GetReportCount` returns a text summary rather than XML, with the count written as
            // "Count" followed directly by the number.
            Assert.Contains("ResponseHeaderMetadata                RequestId                    ", ws.GetReportCount());
            var xml = ws.RequestReport();
            Assert.Contains("<ReportType>_GET_FLAT_FILE_ORDERS_DATA_</ReportType>", xml);
            // The request id is read from the response, so the test can check that the new report
            // appears in the list.
            var requestId = System.Text.RegularExpressions.Regex.Match(xml, "<ReportRequestId>(\\d+)<").Groups[1].Value;
            var list = ws.GetReportList();
            Assert.Contains("<ReportRequestId>" + requestId + "</ReportRequestId>", list);
            Assert.DoesNotContain("<Acknowledged>true</Acknowledged>", list);
            Assert.Contains("Count" + (before + 1), ws.GetReportCount());
        }

        [Fact]
        public void SubmitFeed_sends_the_file_and_can_send_it_again()
        {
            var ws = Create();
            var file = Path.Combine(standIn.Data, "feeds", "price.xml");
            // The same file is sent twice to show that the first upload does not hold or consume
            // it.
            for (int i = 0; i < 2; i++)
            {
                var xml = ws.SubmitFeed("_POST_PRODUCT_PRICING_DATA_", file);
                Assert.Equal("200", ws.StatusCode);
                var feed = mws.Feeds.Last();
                Assert.Contains("<FeedSubmissionId>" + feed.Id + "</FeedSubmissionId>", xml);
                Assert.Equal(File.ReadAllBytes(file), feed.Content);
                Assert.Equal("_POST_PRODUCT_PRICING_DATA_", feed.Type);
            }
            var down = Create();
            down.ServiceURL = "http://127.0.0.1:1/";
            down.CreateService();
            // Nothing should be listening on loopback port 1, so the send fails with a
            // `WebException` instead of returning a status.
            Assert.ThrowsAny<System.Net.WebException>(() => down.SubmitFeed("_POST_PRODUCT_PRICING_DATA_", file));
            // Opening with `FileShare.None` succeeds only if no handle to the feed file is still
            // open after the failed send.
            using (File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }

        [Fact]
        public void UploadPDFInvoice_sends_the_metadata_and_the_one_marketplace()
        {
            var ws = Create();
            var pdf = Path.Combine(standIn.Data, "invoice.pdf");
            ws.UploadPDFInvoice(pdf, "302-1", "RE-1", 119.5, 19.08, "_UPLOAD_VAT_INVOICE_");
            Assert.Equal("200", ws.StatusCode);
            var feed = mws.Feeds.Last();
            // The amounts are written with a comma as the decimal separator, so 119.5 becomes
            // "119,5". The metadata keys appear in the order OrderId, TotalAmount, TotalVATAmount,
            // InvoiceNumber.
            Assert.Equal("metadata:OrderId=302-1;metadata:TotalAmount=119,5;metadata:TotalVATAmount=19,08;metadata:InvoiceNumber=RE-1", feed.Options);
            Assert.Equal(new[] { "A1PA6795UKMFR9" }, feed.Marketplaces);
            Assert.Equal(File.ReadAllBytes(pdf), feed.Content);
            ws.UploadPDFInvoice(pdf, "302-2", "RE-2", 0, 0, "_UPLOAD_VAT_INVOICE_");
            // When both amounts are 0, their entries are left out and only OrderId and
            // InvoiceNumber remain.
            Assert.Equal("metadata:OrderId=302-2;metadata:InvoiceNumber=RE-2", mws.Feeds.Last().Options);
            ws.ServiceURL = "http://127.0.0.1:1/";
            ws.CreateService();
            Assert.ThrowsAny<System.Net.WebException>(() => ws.UploadPDFInvoice(pdf, "302-3", "RE-3", 0, 0, "_UPLOAD_VAT_INVOICE_"));
            using (File.Open(pdf, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }

        [Fact]
        public void Refused_requests_give_the_status_and_the_error()
        {
            var ws = Create();
            var count = mws.Feeds.Count;
            var xml = ws.SubmitFeed("kein Feedtyp", Path.Combine(standIn.Data, "feeds", "inventory.txt"));
            // On success `StatusCode` is "200", but on a refusal it is the status name. The error
            // XML is still returned.
            Assert.Equal("BadRequest", ws.StatusCode);
            Assert.Contains("<Code>InvalidParameterValue</Code>", xml);
            // A refused feed must not be recorded by the server.
            Assert.Equal(count, mws.Feeds.Count);
            // With no merchant id, the server answers MissingParameter. `GetReportCount` then puts
            // the status and error code into its summary text instead of throwing.
            var noMerchant = Create(null);
            var summary = noMerchant.GetReportCount();
            Assert.Contains("Response Status Code: BadRequest", summary);
            Assert.Contains("Error Code: MissingParameter", summary);
        }
    }
}
