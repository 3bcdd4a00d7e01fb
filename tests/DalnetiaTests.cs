using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Dalnetia;
using StandIn;
using Xunit;

namespace Backend.Tests
{
    public class DalnetiaTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// UBL namespaces for aggregate (cac) and basic (cbc) components. Every element lookup in
        /// the invoice test combines one of these with a local name, and a lookup without the right
        /// namespace returns null.
        /// </summary>
        private static readonly XNamespace Cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
        private static readonly XNamespace Cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
        /// <summary>
        /// The class fixture is created once and shared by every test in this class, so recorded
        /// feeds and files in the data folder persist from one test to the next.
        /// </summary>
        private readonly StandInFixture standIn;

        public DalnetiaTests(StandInFixture standIn)
        {
            this.standIn = standIn;
        }

        [Fact]
        public void Crypt_hashes_encodes_and_round_trips()
        {
            ICrypt c = new Crypt();
            // Digests come back as lower-case hex text, and HMAC256 takes the message first and
            // the key second.
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", c.SHA256("abc"));
            Assert.Equal("f7bc83f430538424b13298e6aa6fb143ef4d59a14946175997479dbc2d1a3cd8", c.HMAC256("The quick brown fox jumps over the lazy dog", "key"));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", c.MD5("abc"));
            Assert.Equal("R3LDvMOfZQ==", c.EncodeBase64("Grüße"));
            Assert.Equal("Grüße", c.DecodeBase64("R3LDvMOfZQ=="));
            // The AES output is only required to differ from the plain text and to decode again
            // with the same password; its exact form is left open.
            var secret = c.AESEncode("Kontonummer 12345 – Grüße", "schlüssel");
            Assert.NotEqual("Kontonummer 12345 – Grüße", secret);
            Assert.Equal("Kontonummer 12345 – Grüße", c.AESDecode(secret, "schlüssel"));
            // URLEncode writes ä as two UTF-8 bytes (%c3%a4) and URLEncodeANSI as one byte (%e4).
            // Both turn a space into + and & into %26, and each decoder reads back only its own
            // form.
            Assert.Equal("a+b%26%c3%a4", c.URLEncode("a b&ä"));
            Assert.Equal("a+b%26%e4", c.URLEncodeANSI("a b&ä"));
            Assert.Equal("a b&ä", c.URLDecode("a+b%26%c3%a4"));
            Assert.Equal("a b&ä", c.UrlDecodeANSI("a+b%26%e4"));
            // Named entities (&amp;, &deg;, &quot;) and decimal numeric ones (&#220;, &#196;) are
            // decoded in the same pass.
            Assert.Equal("M&M 20° \"Über\" Ä", c.HTMLSpecialChars_Decode("M&amp;M 20&deg; &quot;&#220;ber&quot; &#196;"));
            // Blowfish takes a full bcrypt salt string with version $2a$ and cost 10. The expected
            // prefix stops one character before the salt's end, so it pins only the version, the
            // cost and the leading salt characters.
            var hash = c.Blowfish("passwort", "$2a$10$abcdefghijklmnopqrstuu");
            Assert.StartsWith("$2a$10$abcdefghijklmnopqrstu", hash);
            // BCrypt.Net's Verify cross-checks that the result is a real bcrypt hash of the
            // password, and the capitalised variant shows the check is case-sensitive.
            Assert.True(BCrypt.Net.BCrypt.Verify("passwort", hash));
            Assert.False(BCrypt.Net.BCrypt.Verify("Passwort", hash));
        }

        [Fact]
        public void StringBuilderWrapper_edits_and_formats()
        {
            // Trace: "Welt" becomes "Hallo Welt", then "Hallo Welt!!", then "Hallo Welt!" after
            // removing the character at Length - 1, and finally "Hallo Schuhhaus!", which is 16
            // characters.
            IStringBuilderWrapper sb = new StringBuilderWrapper();
            sb.Append("Welt");
            sb.Insert(0, "Hallo ");
            sb.Append("!!");
            sb.Remove(sb.Length - 1, 1);
            sb.Replace("Welt", "Schuhhaus");
            Assert.Equal("Hallo Schuhhaus!", sb.ToString());
            Assert.Equal(16, sb.Length);
            sb.Clear();
            Assert.Equal("", sb.ToString());
            // eBayFormat pads the first text to 8 characters before the colon and right-aligns
            // item number, price and stock in 15-character fields. The price gets a decimal comma
            // and two places, and stock 3.6 is rounded to 4.
            Assert.Equal("eBay    :   123456789012 Preis:          12,50 Lagerbestand:              4", sb.eBayFormat("eBay", "123456789012", 12.5m, 3.6m));
            // GambioFormat leaves the 32-character article field blank and groups thousands with a
            // point, so 1234.5 prints as 1.234,50.
            Assert.Equal("Artikel: " + new string(' ', 32) + " Preis:       1.234,50 Lagerbestand:              7", sb.GambioFormat(1234.5m, 7m));
        }

        [Fact]
        public void ColumnCollection_reads_a_layout_and_writes_it_back_unchanged()
        {
            // layout.xml is read and then overwritten by SaveColumns, so every comparison here
            // reads the file before the save it is checked against.
            var file = Path.Combine(standIn.Data, "dalnetia", "layout.xml");
            var cols = new ColumnCollection();
            // GetColumns fills the collection from the grid named Artikel and also sets the
            // grid-wide FntSize, Indicator and GridType.
            cols.GetColumns(file, "Artikel");
            Assert.Equal(2, cols.Count);
            Assert.Equal(("10", true, "Browse"), (cols.FntSize, cols.Indicator, cols.GridType));
            var first = cols[0];
            Assert.Equal(("ARTIKELNR", 120, true, 1, "yellow", "K1", "bold"), (first.Fieldname, first.Width, first.Visible, first.Editortype, first.Highlight, first.Key, first.Fontstyle));
            Assert.False(cols[1].Visible);
            // Snapshot taken before saving so the re-read collection can be compared field by
            // field.
            var before = cols.Select(Describe).ToList();
            // Saving with the same grid settings must write back every column property, so that a
            // fresh read yields identical descriptions.
            cols.SaveColumns(file, "Artikel", "10", true, "Browse");
            var again = new ColumnCollection();
            again.GetColumns(file, "Artikel");
            Assert.Equal(before, again.Select(Describe).ToList());
            Assert.Equal(("10", true, "Browse"), (again.FntSize, again.Indicator, again.GridType));
            // Reading another grid into the same collection replaces its columns rather than
            // appending. In the Kunden grid, Editortype reads as 0 and Highlight as an empty
            // string.
            again.GetColumns(file, "Kunden");
            Assert.Equal(("KUNDENNR", 0, ""), (again[0].Fieldname, again[0].Editortype, again[0].Highlight));
            // A grid not yet in the file is added; a grid saved without columns keeps its name.
            cols.SaveColumns(file, "Lieferanten", "9", false, "Edit");
            new ColumnCollection().SaveColumns(file, "Kunden", "8", false, "Edit");
            again.GetColumns(file, "Lieferanten");
            Assert.Equal(before, again.Select(Describe).ToList());
            again.GetColumns(file, "Kunden");
            // The Kunden grid keeps the new GridType but has no columns, so saving an empty
            // collection drops the grid's earlier columns.
            Assert.Equal((0, "Edit"), (again.Count, again.GridType));
        }

        /// <summary>
        /// Flattens every Column property into one pipe-joined string, so two collections can be
        /// compared as ordered lists of strings without relying on Column equality.
        /// </summary>
        private static string Describe(Column c)
        {
            return string.Join("|", c.Id, c.Name, c.Fieldname, c.Width, c.Picture, c.Function, c.Visible, c.Paint, c.Editortype, c.Highlight, c.Key, c.Fontsize, c.Fontstyle, c.Datasource);
        }

        [Fact]
        public void XRechnung_Export_writes_the_UBL_invoice()
        {
            var json = File.ReadAllText(Path.Combine(standIn.Data, "dalnetia", "invoice.json"));
            var path = Path.Combine(standIn.Data, "xrechnung.xml");
            Dalnetia.xRechnung.IXRechnungExport export = new Dalnetia.xRechnung.Export();
            // Export reads the invoice as JSON text, writes the XML to the given path and returns
            // true on success.
            Assert.True(export.Export(json, path));
            var invoice = XDocument.Load(path).Root;
            Assert.Equal("{urn:oasis:names:specification:ubl:schema:xsd:Invoice-2}Invoice", invoice.Name.ToString());
            // The root's children must appear in exactly this order, the sequence the UBL Invoice
            // schema requires. Repeated Note and InvoiceLine elements stay next to each other.
            Assert.Equal(new[] { "CustomizationID", "ID", "IssueDate", "DueDate", "InvoiceTypeCode", "Note", "Note", "TaxPointDate", "DocumentCurrencyCode",
                "TaxCurrencyCode", "BuyerReference", "OrderReference", "AccountingSupplierParty", "AccountingCustomerParty", "Delivery", "PaymentMeans",
                "PaymentTerms", "AllowanceCharge", "TaxTotal", "LegalMonetaryTotal", "InvoiceLine", "InvoiceLine" }, invoice.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("RE-2026-0815", (string)invoice.Element(Cbc + "ID"));
            var seller = invoice.Element(Cac + "AccountingSupplierParty").Element(Cac + "Party");
            Assert.Equal("Berlin", (string)seller.Element(Cac + "PostalAddress").Element(Cbc + "CityName"));
            Assert.Equal("DE123456789", (string)seller.Element(Cac + "PartyTaxScheme").Element(Cbc + "CompanyID"));
            Assert.Equal("Musterstadt-Süd", (string)invoice.Element(Cac + "Delivery").Element(Cac + "DeliveryLocation").Element(Cac + "Address").Element(Cbc + "CityName"));
            // Amounts are written with a decimal point and two places.
            Assert.Equal("36.10", (string)invoice.Element(Cac + "TaxTotal").Element(Cac + "TaxSubtotal").Element(Cbc + "TaxAmount"));
            Assert.Equal("EUR", (string)invoice.Element(Cac + "LegalMonetaryTotal").Element(Cbc + "PayableAmount").Attribute("currencyID"));
            var lines = invoice.Elements(Cac + "InvoiceLine").ToList();
            // Only the first line carries a line-level allowance; a line without one gets no
            // AllowanceCharge element at all.
            Assert.Equal("Aktion", (string)lines[0].Element(Cac + "AllowanceCharge").Element(Cbc + "AllowanceChargeReason"));
            Assert.Null(lines[1].Element(Cac + "AllowanceCharge"));
            Assert.Equal("10", (string)lines[1].Element(Cbc + "InvoicedQuantity"));
            Assert.Equal("A-200", (string)lines[1].Element(Cac + "Item").Element(Cac + "SellersItemIdentification").Element(Cbc + "ID"));
            // BaseQuantity 1 means the line price applies per single unit of the 10 invoiced.
            Assert.Equal("1", (string)lines[1].Element(Cac + "Price").Element(Cbc + "BaseQuantity"));

            // Blanking the delivery city in the JSON drops the whole Delivery block instead of
            // writing an empty address.
            Assert.True(export.Export(json.Replace("\"Musterstadt-Süd\"", "\"\""), path));
            Assert.Null(XDocument.Load(path).Root.Element(Cac + "Delivery"));
        }

        [Fact]
        public void AmazonConnector_submits_the_inventory_feed_and_logs_a_refusal()
        {
            var mws = standIn.Server.Get<MwsService>();
            var json = File.ReadAllText(Path.Combine(standIn.Data, "dalnetia", "quantity.json")).Replace("http://127.0.0.1:8765/mws/", standIn.Url("mws/"));
            IAmazonConnector connector = new AmazonConnector();
            Assert.True(connector.UpdateQuantity(json));
            var feed = mws.Feeds.Last();
            Assert.Equal("_POST_INVENTORY_AVAILABILITY_DATA_", feed.Type);
            var text = System.Text.Encoding.UTF8.GetString(feed.Content);
            Assert.Contains("<SKU>A-100</SKU>", text);
            Assert.Contains("<Quantity>0</Quantity>", text);
            // The connector also keeps a copy of each submitted feed under RepricerLogs/Input
            // Files beside the test binaries. Matching by byte length finds it without knowing the
            // file name.
            Assert.Contains(Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RepricerLogs", "Input Files")), f => new FileInfo(f).Length == feed.Content.Length);

            var count = mws.Feeds.Count;
            Assert.False(connector.UpdateQuantity(json.Replace("A1MERCHANT", "")));
            Assert.Equal(count, mws.Feeds.Count);
            // The log is opened with FileShare.ReadWrite because the connector keeps it open for
            // writing. The refusal is logged as "Fehler:" followed by the service's message.
            using (var log = new StreamReader(new FileStream(Path.Combine("log", "AmazonConnector"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                Assert.Contains("Fehler:The request must contain the parameter Merchant.", log.ReadToEnd());
            // A second connector cannot open the log that the first holds, and still reports the refusal.
            Assert.False(new AmazonConnector().UpdateQuantity(json.Replace("A1MERCHANT", "")));
        }

        [Fact]
        public void Logger_opens_a_log_file_named_without_a_folder()
        {
            var log = new Logger();
            // A bare file name places the log in the working directory, and SetLogFile reports
            // success with true.
            Assert.True(log.SetLogFile("Logger.txt", false));
            log.Message("Hallo");
            log.CloseFile();
            // The file is read only after CloseFile. Each entry carries a level tag, here
            // (MESSAGE), ahead of the text.
            Assert.Contains("(MESSAGE)   Hallo", File.ReadAllText("Logger.txt"));
        }
    }
}
