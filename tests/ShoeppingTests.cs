using System;
using System.IO;
using System.Linq;
using StandIn;
using Shoepping;
using Xunit;

namespace Backend.Tests
{
    public class ShoeppingTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// Shared by every test in the class, so they all see the same server and the same data.
        /// </summary>
        private readonly StandInFixture standIn;
        private readonly ShoeppingService service;

        public ShoeppingTests(StandInFixture standIn)
        {
            this.standIn = standIn;
            // Gives the tests the server-side object, so they can check what the client changed or
            // posted.
            service = standIn.Server.Get<ShoeppingService>();
        }

        private WebService Create(string token = "bWVyY2hhbnQ6c2VjcmV0")
        {
            var ws = new WebService { ServerUrl = standIn.Url("shoepping"), ShoeppingToken = token, Command = "orders" };
            Assert.True(ws.CreateService());
            return ws;
        }

        [Fact]
        public void GetOrderList_reads_orders_positions_and_values()
        {
            var ws = Create();
            // Orders and positions are counted from 1. Order 1 is SH-1001 with two positions and
            // order 2 has one, and every value comes back as a string.
            Assert.Equal("OK", ws.GetOrderList("2026-11-01", 0));
            Assert.Equal(2, ws.CountOfOrders());
            Assert.Equal(2, ws.CountOfOrderPos(1));
            Assert.Equal(1, ws.CountOfOrderPos(2));
            Assert.Equal("SH-1001", ws.OrderValue("OrderId", 1));
            Assert.Equal("50.20", ws.OrderValue("TotalSum", 1));
            Assert.Equal("POST / EXPRESS", ws.OrderValue("ShippingType", 1));
            // The expected text is built with DateTime.ToString, so the comparison follows the
            // current culture in the same way as the client's output.
            Assert.Equal(new DateTime(2026, 11, 2, 10, 15, 0).ToString(), ws.OrderValue("PurchaseDate", 1));
            Assert.Equal("Graz", ws.OrderValue("B_City", 2));
            // An empty address field reads as an empty string, not null.
            Assert.Equal("", ws.OrderValue("D_AddAddrInfo", 2));
            Assert.Equal("Schuhcreme", ws.OrderPosValue("Title", 1, 2));
            Assert.Equal("5.50", ws.OrderPosValue("ItemPrice", 1, 2));
            // Each position also carries the OrderId of its order.
            Assert.Equal("SH-1001", ws.OrderPosValue("OrderId", 1, 2));
        }

        [Fact]
        public void GetOrderList_filters_by_date_and_pages()
        {
            var ws = Create();
            // The date acts as a lower bound: a later date leaves only SH-1002. The second
            // argument selects the page, and page 1 after two orders is empty.
            ws.GetOrderList("2026-11-10", 0);
            Assert.Equal("SH-1002", ws.OrderValue("OrderId", 1));
            Assert.Equal(1, ws.CountOfOrders());
            ws.GetOrderList("2026-11-01", 1);
            Assert.Equal(0, ws.CountOfOrders());
        }

        [Fact]
        public void ConfirmOrder_and_CommisioningStarted_change_the_state()
        {
            var ws = Create();
            // The reply is the raw XML. The status is then checked in the service's own record,
            // inside the Ns2 namespace.
            Assert.Contains("<status>CONFIRMED</status>", ws.ConfirmOrder("SH-1002"));
            Assert.Equal("CONFIRMED", (string)service.Order("SH-1002").Element(ShoeppingService.Ns2 + "status"));
            Assert.Contains("COMMISSIONING_STARTED", ws.CommisioningStarted("SH-1002"));
            // An unknown order id gives a reply text and no exception.
            Assert.Contains("Unknown order", ws.ConfirmOrder("SH-0000"));
        }

        [Fact]
        public void UpdateTrackingNr_sends_entries_tracking_and_invoice_and_logs()
        {
            var ws = Create();
            // With LogResponse set, the client also writes the reply to a
            // Shoepping_UpdateOrders_*.xml file in the "Dalnetia II" folder, which is checked
            // below.
            ws.LogResponse = true;
            ws.SetEntryValue("Sku", "ART-100", 1);
            // The quantity 2.0 is posted as "2".
            ws.SetEntryValue("Quantity", 2.0, 1);
            // The ampersand and angle brackets must come back unchanged after the service parses
            // the XML, which proves they were escaped.
            ws.SetEntryValue("Name", "Schuh & Socke <rot>", 1);
            ws.SetEntryValue("Sku", "ART-200", 2);
            ws.SetEntryValue("Quantity", 1.0, 2);
            var pdf = Path.Combine(standIn.Data, "invoice.pdf");
            var reply = ws.UpdateTrackingNr("TRK-1", "SH-1001", pdf);
            Assert.Contains("SHIPPED", reply);
            var sent = service.Posted["SH-1001"].Last();
            Assert.Equal(new[] { "ART-100", "ART-200" }, sent.Descendants().Where(e => e.Name.LocalName == "sku").Select(e => e.Value));
            Assert.Equal("2", sent.Descendants().First(e => e.Name.LocalName == "quantity").Value);
            Assert.Equal("Schuh & Socke <rot>", sent.Descendants().First(e => e.Name.LocalName == "name").Value);
            Assert.Equal("TRK-1", sent.Elements().First(e => e.Name.LocalName == "trackingNumber").Value);
            // The invoice travels Base64-encoded, together with its bare file name.
            Assert.Equal(File.ReadAllBytes(pdf), Convert.FromBase64String(sent.Elements().First(e => e.Name.LocalName == "invoiceFile").Value));
            Assert.Equal("invoice.pdf", sent.Elements().First(e => e.Name.LocalName == "invoiceFilename").Value);
            var log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Dalnetia II");
            Assert.Contains(Directory.GetFiles(log, "Shoepping_UpdateOrders_*.xml"), f => File.ReadAllText(f) == reply);

            // An empty invoice path leaves out the invoiceFile element completely.
            ws.UpdateTrackingNr("TRK-2", "SH-1002", "");
            sent = service.Posted["SH-1002"].Last();
            Assert.DoesNotContain(sent.Elements(), e => e.Name.LocalName == "invoiceFile");
        }

        [Fact]
        public void Wrong_token_is_refused_and_GetOrderList_throws()
        {
            // With a rejected token, ConfirmOrder returns the reply text while GetOrderList
            // throws.
            var ws = Create("wrong");
            Assert.Contains("Unauthorized", ws.ConfirmOrder("SH-1001"));
            Assert.ThrowsAny<Exception>(() => ws.GetOrderList("2026-11-01", 0));
        }
    }
}
