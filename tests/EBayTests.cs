using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using eBay;
using eBay.Service.Core.Sdk;
using Newtonsoft.Json.Linq;
using StandIn;
using Xunit;

namespace Backend.Tests
{
    public class EBayTests : IClassFixture<StandInFixture>
    {
        private static readonly XNamespace Ns = EBayService.Ns;
        private readonly StandInFixture standIn;
        private readonly EBayService ebay;

        public EBayTests(StandInFixture standIn)
        {
            this.standIn = standIn;
            ebay = standIn.Server.Get<EBayService>();
        }

        /// <summary>
        /// Every credential and both server URLs are set before CreateService. A wrong token still
        /// creates the service; the failure shows only on a later call.
        /// </summary>
        private WebService Create(string token = "AgAAAA-example-token")
        {
            var ws = new WebService { APIServerUrl = standIn.Url("ebay/ws"), EPSServerUrl = standIn.Url("ebay/eps"), AppID = "app", CertID = "cert", DEVID = "dev", eBayToken = token, RuName = "ru" };
            Assert.True(ws.CreateService());
            return ws;
        }

        /// <summary>The host's listing JSON, with its local pictures in the stand-in's data folder.</summary>
        private JObject Listing()
        {
            // The file names pictures under data/ebay/. Rewriting that prefix to the real data
            // folder lets the service find and upload them.
            var json = File.ReadAllText(Path.Combine(standIn.Data, "ebay", "listing.json")).Replace("data/ebay/", Path.Combine(standIn.Data, "ebay") + "/");
            return JObject.Parse(json);
        }

        [Fact]
        public void CreateService_needs_every_credential()
        {
            var ws = new WebService { AppID = "app", CertID = "cert", DEVID = "dev" };
            // With only the application keys set, CreateService returns false and leaves a German
            // message in LastError.
            Assert.False(ws.CreateService());
            Assert.Equal("Unvollständige Zugangsdaten", ws.LastError);
        }

        [Fact]
        public void Time_access_rules_session_sign_in_and_token()
        {
            var ws = Create();
            // GetBayTime returns the server time as text, which must lie within a minute of local
            // time.
            Assert.InRange(DateTime.Parse(ws.GetBayTime()), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Assert.Contains("<CallName>GeteBayOfficialTime</CallName>", ws.GetAPIAccessRules());
            var url = ws.GetSignInURL();
            // The sign-in URL carries the RuName and a 32-digit lower-case hex session ID.
            Assert.Matches("^https://signin.ebay.de/ws/eBayISAPI.dll\\?SignIn&runame=ru&SessID=[0-9a-f]{32}$", url);
            // getAuthToken fetches the token for that session once; a second call on the same
            // service throws ApiException.
            Assert.Equal("AgAAAA-example-token", ws.getAuthToken());
            Assert.Throws<ApiException>(() => ws.getAuthToken());
        }

        [Fact]
        public void GetOrders_lists_the_orders_of_the_period()
        {
            // GetOrders returns XML without a namespace: a count, then one Order per order with
            // its items under Items.
            var orders = XElement.Parse(Create().GetOrders("2026-11-30T00:00:00", "2026-12-10T00:00:00", 1));
            Assert.Equal("3", (string)orders.Element("OrderArrayCount"));
            var first = orders.Elements("Order").First();
            Assert.Equal("04-08155-11111", (string)first.Element("OrderID"));
            // The e-mail comes back URL-encoded, with @ as %40.
            Assert.Equal("anna.huber%40example.de", (string)first.Element("Email"));
            Assert.Equal(new[] { "A-100", "A-200" }, first.Element("Items").Elements("Item").Select(i => (string)i.Element("SKU")));
            Assert.Equal("PAYPAL-7XY", (string)first.Element("ExternalTransactionID"));
            Assert.Equal(new[] { "DE", "SE", "DE" }, orders.Elements("Order").Select(o => (string)o.Element("ShippingAddress").Element("Country")));
            Assert.Equal("A-100-42", (string)orders.Elements("Order").Last().Element("Items").Element("Item").Element("SKU"));
            // A period without orders still returns XML, with a count of 0.
            Assert.Equal("0", (string)XElement.Parse(Create().GetOrders("2026-12-02T00:00:00", "2026-12-03T00:00:00", 1)).Element("OrderArrayCount"));
            // A rejected token throws ApiException rather than returning an error text.
            Assert.Throws<ApiException>(() => Create("falsch").GetOrders("2026-11-30T00:00:00", "2026-12-10T00:00:00", 1));
        }

        [Fact]
        public void Member_messages_are_read_and_answered_and_users_looked_up()
        {
            var ws = Create();
            // Questions in the period come back with the MessageID needed to answer them.
            var messages = XElement.Parse(ws.GetMemberMessage("2026-12-01T00:00:00", "2026-12-04T00:00:00"));
            Assert.Equal("1", (string)messages.Element("MessageCount"));
            Assert.Equal("9001", (string)messages.Element("Question").Element("MessageID"));
            Assert.Contains("<Ack>Success</Ack>", ws.AddMemberMessageRTQ("anna_h", "9001", "Etwa 3 Werktage.", "110000000101"));
            var answered = ebay.Messages.First();
            Assert.Equal(("Answered", "Etwa 3 Werktage."), ((string)answered.Element(Ns + "MessageStatus"), (string)answered.Element(Ns + "Response")));
            // An unknown parent message does not throw; the error is inside the returned text. The
            // last argument may be left out.
            Assert.Contains("<Message>The parent message 1234 was not found.</Message>", ws.AddMemberMessageRTQ("anna_h", "1234", "?"));

            var user = XElement.Parse(ws.GetUser("anna_h", "110000000101"));
            Assert.Equal(("anna_h", "Huber", "Deutschland"), ((string)user.Element("UserID"), (string)user.Element("LastName"), (string)user.Element("CountryName")));
            // A user without a city still gets an empty CityName element.
            Assert.Equal("", (string)XElement.Parse(ws.GetUser("bernd_g", "")).Element("CityName"));
        }

        [Fact]
        public void ConfirmShipping_and_LeaveFeedback_reach_the_order()
        {
            var ws = Create();
            Assert.StartsWith("<CompleteSale>", ws.ConfirmShipping("110000000101-2003", "2026-12-04T09:00:00", "0034043416", "DHL"));
            var order = ebay.Orders.Last();
            Assert.Equal(("0034043416", "DHL"), ((string)order.Element(Ns + "Shipment").Element(Ns + "ShipmentTrackingNumber"), (string)order.Element(Ns + "Shipment").Element(Ns + "ShippingCarrierUsed")));
            Assert.Equal(new DateTime(2026, 12, 4, 9, 0, 0), (DateTime)order.Element(Ns + "ShippedTime"));
            // An invalid order ID is reported in the returned text.
            Assert.Contains("The OrderID 1 is invalid.", ws.ConfirmShipping("1", "2026-12-04T09:00:00", "", ""));

            // The returned FeedbackID is the key for finding the stored feedback.
            var feedback = XElement.Parse(ws.LeaveFeedback("bernd_g", "110000000101", "2003", "Positive", "Gerne wieder"));
            var stored = ebay.Feedback.Elements().Single(f => (string)f.Element(Ns + "FeedbackID") == (string)feedback.Element("FeedbackID"));
            Assert.Equal(("Positive", "Gerne wieder", "bernd_g"), ((string)stored.Element(Ns + "CommentType"), (string)stored.Element(Ns + "CommentText"), (string)stored.Element(Ns + "TargetUser")));
            // Feedback for someone outside that transaction is refused, with the message in the
            // returned text.
            Assert.Contains("is not a party of this transaction", ws.LeaveFeedback("anna_h", "110000000101", "2003", "Negative", "x"));
        }

        [Fact]
        public void Listings_are_added_revised_read_ended_and_relisted()
        {
            var ws = Create();
            var listing = Listing();
            // A remote picture URL is added after the local file, and the three business-policy
            // IDs are set. The add call must therefore both upload a file and pass a URL through.
            listing["GALLERYURL"].Last.AddAfterSelf(JObject.Parse("{\"Filename\":\"https://bilder.example/gipfel.jpg\"}"));
            (listing["PAYPROFILEID"], listing["RETPROFILEID"], listing["SHIPPPROFILEID"]) = (51, 52, 53);
            var added = JObject.Parse(ws.AddFixedPriceItem(listing.ToString()));
            Assert.Equal("true", (string)added["success"]);
            Assert.Equal("https://bilder.example/gipfel.jpg", (string)added["pictures"][1]["filename"]);
            var id = (string)added["itemid"];
            // The last URL segment of the uploaded picture is its key in ebay.Pictures, whose
            // bytes must equal the local file.
            var picture = ((string)added["pictures"][0]["filename"]).Split('/').Last();
            Assert.Equal(File.ReadAllBytes(Path.Combine(standIn.Data, "ebay", "schuh.png")), ebay.Pictures[picture]);
            Assert.Equal(new[] { "A-500-42", "A-500-43" }, added["variants"].Select(v => (string)v["sku"]));
            Assert.Equal("42", (string)added["varpictures"][0]["value"]);
            Assert.Equal("5", (string)added["quantity"]);

            var changed = Listing();
            changed["ITEMID"] = id;
            changed["TITLE"] = "Trekkingschuh Gipfel - Aktion";
            // The revision lists the remote URL first and the local file second. The stored item
            // still has the uploaded picture first and the URL second, so uploads come before
            // passed-through URLs.
            changed["GALLERYURL"] = JArray.Parse("[{\"Filename\":\"https://bilder.example/gipfel.jpg\"}]");
            changed["GALLERYURL"].Last.AddAfterSelf(((JArray)Listing()["GALLERYURL"])[0]);
            Assert.Equal("true", (string)JObject.Parse(ws.ReviseItem(changed.ToString()))["success"]);
            var pictures = ebay.Item(id).Element(Ns + "PictureDetails").Elements(Ns + "PictureURL").Select(p => p.Value).ToList();
            Assert.Equal(2, pictures.Count);
            Assert.Equal(File.ReadAllBytes(Path.Combine(standIn.Data, "ebay", "schuh.png")), ebay.Pictures[pictures[0].Split('/').Last()]);
            Assert.Equal("https://bilder.example/gipfel.jpg", pictures[1]);
            // Both quantity fields are set to 0, which GetItemDetails then reports.
            Assert.Equal("{\"success\":\"true\"}", ws.UpdateQuantity("{\"ItemID\":\"" + id + "\",\"Quantity\":0,\"QuantityAvailable\":0}"));

            var details = JObject.Parse(ws.GetItemDetails("{\"itemid\":\"" + id + "\"}"));
            // Details use upper-case keys, and the ship-to locations are joined with commas.
            Assert.Equal(("Trekkingschuh Gipfel - Aktion", 0, 30m, "DE,AT"), ((string)details["TITLE"], (int)details["QUANTITY"], (decimal)details["DURATION"], (string)details["SHIPTOLOC"]));
            // The values of one item specific are joined with semicolons.
            Assert.Equal("Grau;Blau", (string)details["ITEMSPECIFICS"][1]["Value"]);
            Assert.Equal(new[] { false, true }, details["SHIPSERV"].Select(s => (bool)s["INTERNATIONAL"]));
            Assert.Equal((51L, 52L, 53L), ((long)details["PAYPROFILEID"], (long)details["RETPROFILEID"], (long)details["SHIPPPROFILEID"]));
            // An item whose second shipping service has no additional cost reports 0.
            Assert.Equal(0m, (decimal)JObject.Parse(ws.GetItemDetails("{\"itemid\":\"110000000102\"}"))["SHIPSERV"][1]["SHIPADDCOST"]);

            // EndItem and RelistItem return an empty string on success and the error text
            // otherwise. An item cannot be ended twice, and an active item cannot be relisted.
            Assert.Equal("", ws.EndItem("{\"id\":\"" + id + "\",\"endreason\":1}"));
            Assert.Contains("already been closed", ws.EndItem("{\"id\":\"" + id + "\",\"endreason\":1}"));
            Assert.Equal("", ws.RelistItem("{\"id\":\"" + id + "\"}"));
            Assert.Contains("is still active and cannot be relisted", ws.RelistItem("{\"id\":\"110000000101\"}"));
            var relisted = (string)ebay.Item(id).Element(Ns + "ListingDetails").Element(Ns + "RelistedItemID");
            // The list shows the old item Unsold with a link to its relisted ID, the new one
            // Active, and a sold item Sold.
            var list = JArray.Parse(ws.GetItemList());
            Assert.Contains(list, a => (string)a["ITEMID"] == relisted && (string)a["STATUS"] == "Active");
            Assert.Contains(list, a => (string)a["ITEMID"] == id && (string)a["STATUS"] == "Unsold" && (string)a["RELISTEDITEMID"] == relisted);
            Assert.Contains(list, a => (string)a["ITEMID"] == "110000000102" && (string)a["STATUS"] == "Sold");
        }

        [Fact]
        public void Refused_listings_come_back_as_error_json()
        {
            var ws = Create();
            var unknown = Listing();
            unknown["ITEMID"] = "999";
            // Revising an unknown item returns JSON with messagetype "error" instead of throwing.
            Assert.Equal("error", (string)JObject.Parse(ws.ReviseItem(unknown.ToString()))["messagetype"]);
            var category = Listing();
            category["PRIMCATEGORYID"] = 1;
            // The refusal text is passed through in ebaymessage and also logged with the prefix
            // "eBay Error: ".
            Assert.Equal("The category 1 is not valid. Please select a valid category.", (string)JObject.Parse(ws.AddFixedPriceItem(category.ToString()))["ebaymessage"]);
            Assert.Contains("eBay Error: The category 1 is not valid.", File.ReadAllText(Path.Combine("log", "eBayConnector")));
        }

        [Fact]
        public void GetCategories_lists_the_category_tree()
        {
            var categories = JArray.Parse(Create().GetCategories());
            // The tree comes back as a flat array. The second entry names the first as its parent,
            // is a leaf and has a minimum reserve price of 1.
            Assert.Equal(new[] { "11450", "11504", "11505" }, categories.Select(c => (string)c["CategoryID"]));
            Assert.Equal(("11450", true, 1.0), ((string)categories[1]["CategoryParentID"], (bool)categories[1]["LeafCategory"], (double)categories[1]["MinimumReservePrice"]));
        }

        [Fact]
        public void ParseTemplate_fills_the_placeholders()
        {
            // A placeholder is <EBAY_ followed by a listing key, and an unknown key such as
            // UNBEKANNT is replaced with nothing. The \n in the template comes back as
            // Environment.NewLine.
            var html = "<h1><EBAY_TITLE></h1>\n<p><EBAY_SKU> <EBAY_PRIMCATEGORYID> <EBAY_UNBEKANNT>ab <EBAY_LOCATION></p>";
            Assert.Equal("<h1>Trekkingschuh Gipfel</h1>" + Environment.NewLine + "<p>A-500 11504 ab Berlin</p>", Create().ParseTemplate(html, Listing().ToString()));
        }

        [Fact]
        public void Helpers_decode_convert_and_download()
        {
            var ws = Create();
            Assert.Equal("Größe 42", ws.URLDecode("Gr%c3%b6%c3%9fe+42"));
            // parseDate reads the dd.MM.yyyy HH:mm form and returns that local time in round-trip
            // "o" form.
            Assert.Equal(new DateTime(2026, 12, 14, 10, 30, 0).ToString("o"), ws.parseDate("14.12.2026 10:30"));
            // to850 leaves umlauts and ß as the same visible text.
            Assert.Equal("Größe", ws.to850("Größe"));
            ebay.Pictures["bild.png"] = new byte[] { 1, 2, 3 };
            var target = Path.Combine(standIn.Data, "bild.png");
            Assert.Equal("OK", ws.GetWebFile(standIn.Url("ebay/pictures/bild.png"), target));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(target));
            // A missing file returns text containing the status 404 rather than throwing.
            Assert.Contains("404", ws.GetWebFile(standIn.Url("ebay/pictures/fehlt.png"), target));
        }

        [Fact]
        public void GetUserProfiles_signs_in_through_the_browser_and_reads_the_policies()
        {
            // the host's settings point eBay's sign-in and token endpoints at the stand-in
            var config = Path.Combine(standIn.Data, "ebay.config");
            File.WriteAllText(config, "<configuration><appSettings><add key=\"eBayOAuthWebEndpoint\" value=\"" + standIn.Url("ebay") + "\" />"
                + "<add key=\"eBayOAuthApiEndpoint\" value=\"" + standIn.Url("ebay") + "\" /></appSettings></configuration>");
            FreshDomain.Run(GetUserProfiles_body, config, standIn.Url("ebay"));
        }

        private static void GetUserProfiles_body()
        {
            // No token is set, so GetUserProfiles must get one through the configured sign-in
            // endpoints before reading policies from the REST base URL.
            var ws = new WebService { AppID = "Schuhhaus-App", CertID = "cert-123", DEVID = "dev", RuName = "ru", RestApiUrl = FreshDomain.Data + "/sell/account/v1/" };
            var profiles = JObject.Parse(ws.GetUserProfiles())["profiles"];
            // The three profile groups come back in order: fulfillment, payment and return
            // policies.
            Assert.Equal(3, profiles.Count());
            Assert.Equal(new[] { "6185000001" }, profiles[0]["fulfillmentPolicies"].Select(p => (string)p["fulfillmentPolicyId"]));
            Assert.Equal("6185000011", (string)profiles[1]["paymentPolicies"][0]["paymentPolicyId"]);
            Assert.Equal("30 Tage Rückgabe", (string)profiles[2]["returnPolicies"][0]["name"]);
        }
    }
}
