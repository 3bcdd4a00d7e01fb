using System;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using Gambio;
using Newtonsoft.Json.Linq;
using StandIn;
using Xunit;

namespace Backend.Tests
{
    public class GambioTests : IClassFixture<StandInFixture>
    {
        private readonly StandInFixture standIn;
        private readonly GambioService shop;

        public GambioTests(StandInFixture standIn)
        {
            this.standIn = standIn;
            shop = standIn.Server.Get<GambioService>();
        }

        private WebService Create(string command)
        {
            // CreateService needs the server URL and token, and Command is set only once the
            // service exists.
            var ws = new WebService { ServerUrl = standIn.Url("gambio"), GambioToken = "gambio-example-token" };
            Assert.True(ws.CreateService());
            ws.Command = command;
            return ws;
        }

        [Fact]
        public void CreateService_loads_the_statuses_and_reports_a_wrong_token()
        {
            var ws = Create("orders");
            // CreateService also loads six order statuses and switches on response logging.
            Assert.Equal(6, ws.statuses.Count);
            Assert.True(ws.LogResponse);
            var wrong = new WebService { ServerUrl = standIn.Url("gambio"), GambioToken = "falsch" };
            Assert.False(wrong.CreateService());
            // A wrong token makes CreateService return false with the server's message in
            // LastError.
            Assert.Equal("Invalid Credentials", wrong.LastError);
        }

        [Fact]
        public void Orders_are_listed_and_read_field_by_field()
        {
            var ws = Create("orders");
            Assert.Equal(new[] { 400210, 400211 }, JArray.Parse(ws.GetOrderList()).Select(o => (int)o["id"]));
            // OrderValue reads the order loaded last, so GetOrderDetails must come first, and
            // loading another order replaces it.
            ws.GetOrderDetails(400210);
            Assert.Equal("O", ws.OrderValue("status"));
            Assert.Equal("400210", ws.OrderValue("OrderId"));
            // payDate is a DateTime, and an order without one gives DateTime.MinValue.
            Assert.Equal(new DateTime(2026, 12, 1, 10, 20, 0), ws.OrderValue("payDate"));
            Assert.Equal("anna.huber@example.de", ws.OrderValue("customer.Email"));
            Assert.Equal("Berlin", ws.OrderValue("addresses.billing.city"));
            Assert.Equal("Potsdam", ws.OrderValue("addresses.delivery.city"));
            Assert.Equal("DHL Paket", ws.OrderValue("shippingtype.title"));
            Assert.Equal("paypal3", ws.OrderValue("paymenttype.module"));
            Assert.Equal(new[] { 50.2m, 45.3m, 4.9m }, new[] { "totalsum", "subtotal", "shippingsum" }.Select(t => (decimal)ws.OrderValue("totals." + t)));
            Assert.Equal(2, ws.OrderPosCount());
            // Positions count from 1: position 2 is the second line.
            Assert.Equal("Schuhcreme", ws.OrderPosValue("name", 2));
            Assert.Equal(2m, ws.OrderPosValue("quantity", 1));
            // Every details call also writes the response as Gambio_OrderDetails_*.json under the
            // user's Personal folder in Dalnetia II.
            var logs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Dalnetia II");
            Assert.NotEmpty(Directory.GetFiles(logs, "Gambio_OrderDetails_*.json"));

            ws.GetOrderDetails(400211);
            Assert.Equal("I", ws.OrderValue("status"));
            Assert.Equal(DateTime.MinValue, ws.OrderValue("payDate"));
            Assert.Equal(1, ws.OrderPosCount());
        }

        [Fact]
        public void UpdateOrderStatus_sets_the_status_of_that_name_and_UpdateTrackingNr_posts_once()
        {
            var ws = Create("orders");
            // The letter code is mapped to a shop status ID through the statuses loaded by
            // CreateService: X becomes 99 and C becomes 4.
            ws.UpdateOrderStatus("X", "400211");
            Assert.Equal(99, (int)shop.Find("orders", "400211")["statusId"]);
            ws.UpdateOrderStatus("C", "400211");
            Assert.Equal(4, (int)shop.Find("orders", "400211")["statusId"]);

            // Repeating the same code and parcel service adds nothing, while the same code with
            // another service is added. The order ends with its earlier code plus two new ones,
            // and every call returns "OK".
            Assert.Equal("OK", ws.UpdateTrackingNr("TRACK-1", 2, "400211"));
            Assert.Equal("OK", ws.UpdateTrackingNr("TRACK-1", 2, "400211"));
            Assert.Equal("OK", ws.UpdateTrackingNr("TRACK-1", 1, "400211"));
            var codes = shop.Find("orders", "400211")["tracking_codes"].Select(t => (string)t["trackingCode"] + "/" + (string)t["parcelServiceId"]);
            Assert.Equal(new[] { "00340434161094042557/1", "TRACK-1/2", "TRACK-1/1" }, codes);
        }

        [Fact]
        public void GetParcelServices_fills_the_shipping_list()
        {
            var ws = Create("parcel_services");
            ws.GetParcelServices();
            // The shipping list is 1-based, and its values come back as strings.
            Assert.Equal(2, ws.CountOfShipping());
            Assert.Equal("DPD", ws.ShippingValue("Name", 2));
            Assert.Equal("1", ws.ShippingValue("Id", 1));
        }

        [Fact]
        public void Products_are_read_created_changed_linked_and_deleted()
        {
            var ws = Create("products");
            Assert.Equal(2, JArray.Parse(ws.GetProductList()).Count);
            // An unknown product returns "NOT OK"; a found one returns "OK" and becomes what
            // ProductValue and ImageValue read.
            Assert.Equal("NOT OK", ws.GetProductDetails(0));
            Assert.Equal("OK", ws.GetProductDetails(12));
            Assert.Equal("Wanderschuh Alpin", ws.ProductValue("name"));
            Assert.Equal(19.9m, ws.ProductValue("price"));
            Assert.Equal(true, ws.ProductValue("settings.showOnStartPage"));
            Assert.Equal("Alpina", ws.ProductValue("addonValues.brandName"));
            // An unknown path gives an empty string.
            Assert.Equal("", ws.ProductValue("other.x"));
            Assert.Equal(2, ws.ImagesCount());
            Assert.Equal("Seitenansicht", ws.ImageValue("imageAltText", 2));

            // CreateProduct returns the created record and keeps it in ws.product.
            var created = JObject.Parse(ws.CreateProduct("{\"productModel\":\"A-400\",\"price\":29.9,\"quantity\":5,\"name\":{\"de\":\"Hausschuh\"}}"));
            var id = (int)created["id"];
            Assert.Equal(id, ws.product.id);
            // UpdateProduct sends only the given fields; the name set at creation stays.
            ws.UpdateProduct("{\"price\":24.9}", id);
            Assert.Equal("OK", ws.UpdateProductQuantity(id, "{\"quantity\":11}"));
            Assert.Equal((24.9m, 11m, "Hausschuh"), ((decimal)shop.Find("products", id.ToString())["price"], (decimal)shop.Find("products", id.ToString())["quantity"], (string)shop.Find("products", id.ToString())["name"]["de"]));

            // Links are category IDs, which GetProductLink returns as a JSON array of numbers.
            ws.CreateProductLink(id, 1);
            ws.CreateProductLink(id, 4);
            Assert.Equal(new[] { 1, 4 }, JArray.Parse(ws.GetProductLink(id)).Select(c => (int)c));
            ws.DeleteProductLink(id, 1);
            Assert.Equal(new[] { 4 }, JArray.Parse(ws.GetProductLink(id)).Select(c => (int)c));

            ws.DeleteProduct(id);
            Assert.Null(shop.Find("products", id.ToString()));
        }

        [Fact]
        public void UploadPicture_returns_the_stored_name()
        {
            var ws = Create("product_images");
            var file = Path.Combine(standIn.Data, "invoice.pdf");
            // The first upload keeps its name, and a second with the same name gets _1 before the
            // extension. The returned name is the one stored.
            Assert.Equal("bild.png", ws.UploadPicture("bild.png", file));
            Assert.Equal("bild_1.png", ws.UploadPicture("bild.png", file));
            Assert.Equal(File.ReadAllBytes(file), shop.Images["bild_1.png"]);
        }

        [Fact]
        public void Categories_country_shop_and_customer()
        {
            var ws = Create("categories");
            Assert.Equal(3, JArray.Parse(ws.GetCategories()).Count);
            Assert.Equal(new[] { 3 }, JArray.Parse(ws.GetCategoryChildren(1)).Select(c => (int)c["id"]));
            Assert.Equal("DE", (string)JObject.Parse(ws.GetCountry("81"))["iso2"]);
            Assert.Equal("Schuhhaus Beispiel", (string)JObject.Parse(ws.GetGambioShop())["name"]);
            // Command must switch to customers before UpdateCustomer, which sets customer 17's
            // number to 10042.
            ws.Command = "customers";
            ws.UpdateCustomer(17, 10042);
            Assert.Equal("10042", (string)shop.Find("customers", "17")["number"]);
        }

        private OdbcConnection LocalTables()
        {
            // A SQLite file reached through the SQLite3 ODBC driver stands in for the local
            // tables.
            var db = new OdbcConnection("Driver=SQLite3;Database=" + Path.Combine(standIn.Data, "dbase", "jet.sqlite"));
            db.Open();
            return db;
        }

        /// <summary>
        /// readlink resolves a /proc/self/fd entry to the path it points at. It returns the byte
        /// count or -1 and adds no terminating zero.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int readlink(string path, byte[] target, int size);

        /// <summary>How many files this process holds open on the local tables' SQLite file.</summary>
        private int OpenTables()
        {
            // The buffer is reused for every descriptor, so only the first n bytes are decoded;
            // counting relies on /proc/self/fd.
            var target = new byte[4096];
            return Directory.GetFiles("/proc/self/fd").Count(fd =>
            {
                var n = readlink(fd, target, target.Length);
                return n > 0 && System.Text.Encoding.UTF8.GetString(target, 0, n) == Path.Combine(standIn.Data, "dbase", "jet.sqlite");
            });
        }

        private static void Execute(OdbcConnection db, string sql)
        {
            using (var cmd = new OdbcCommand(sql, db)) cmd.ExecuteNonQuery();
        }

        [Fact]
        public void UpdateQuantity_sends_the_local_stock_of_the_shop_products()
        {
            using (var db = LocalTables())
            {
                // Rows map shop ID and shop product ID to a local article number. Shop 2's row
                // reuses product 12 with another article.
                Execute(db, "CREATE TABLE GAMBIOPRODUCT (SHOPID VARCHAR(10), PRODUCTID DOUBLE, ARTIKELNR VARCHAR(20))");
                Execute(db, "INSERT INTO GAMBIOPRODUCT VALUES ('1', 12, 'A-100'), ('1', 13, 'A-200'), ('2', 12, 'A-999')");
                Execute(db, "CREATE TABLE ARTIKEL (ARTIKELNR VARCHAR(20), LAGERBESTA DOUBLE)");
                Execute(db, "INSERT INTO ARTIKEL VALUES ('A-100', 17), ('A-200', -2), ('A-999', 99)");
            }
            var ws = Create("products");
            // Database names the folder of the local tables, and ShopId limits GAMBIOPRODUCT to
            // shop 1. Product 12 therefore gets A-100's stock 17, not A-999's 99.
            ws.Database = Path.Combine(standIn.Data, "dbase");
            ws.ShopId = "1";
            // The baseline is taken after this test's own connection was closed, so it changes
            // only if UpdateQuantity leaves a handle open.
            var open = OpenTables();
            Assert.Equal("OK", ws.UpdateQuantity());
            Assert.Equal(open, OpenTables());
            Assert.Equal(17, (int)shop.Find("products", "12")["quantity"]);
            // Product 13's local stock is -2, yet the shop ends at 40, so a negative stock is not
            // sent as is.
            Assert.Equal(40, (int)shop.Find("products", "13")["quantity"]);
        }

        [Fact]
        public void UpdateTaxes_updates_known_and_inserts_new_tax_classes()
        {
            using (var db = LocalTables())
            {
                Execute(db, "CREATE TABLE GAMBIOTAX (GAMBIOID DOUBLE, TAXRATE DOUBLE, TITLE VARCHAR(40))");
                // One outdated row is in place, so both the update and the insert path run.
                Execute(db, "INSERT INTO GAMBIOTAX VALUES (1, 16, 'alt')");
            }
            var ws = Create("tax_classes");
            ws.Database = Path.Combine(standIn.Data, "dbase");
            var open = OpenTables();
            // Known GAMBIOIDs are updated and new ones inserted: class 1 goes from 16 to 19 and
            // class 2 is added with 7.
            ws.UpdateTaxes();
            Assert.Equal(open, OpenTables());
            using (var db = LocalTables())
            using (var cmd = new OdbcCommand("SELECT GAMBIOID, TAXRATE, TITLE FROM GAMBIOTAX ORDER BY GAMBIOID", db))
            using (var r = cmd.ExecuteReader())
            {
                var rows = new System.Collections.Generic.List<string>();
                while (r.Read()) rows.Add(r.GetDouble(0) + "|" + r.GetDouble(1) + "|" + r.GetString(2));
                Assert.Equal(new[] { "1|19|Standardsatz", "2|7|ermäßigter Steuersatz" }, rows);
            }
        }
    }
}
