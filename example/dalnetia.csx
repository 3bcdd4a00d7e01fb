// The host's part for Dalnetia: Crypt, StringBuilderWrapper, column layouts, XRechnung export, AmazonConnector.
LoadAssembly(Environment.GetEnvironmentVariable("ROOT") + "/Dalnetia/bin/Debug/net48/Dalnetia.dll");
using System.IO;
using Dalnetia;
var c = new Crypt();
Console.WriteLine("SHA256: " + c.SHA256("Schuhhaus"));
Console.WriteLine("HMAC256: " + c.HMAC256("Schuhhaus", "geheim"));
Console.WriteLine("MD5: " + c.MD5("Schuhhaus"));
Console.WriteLine("Base64: " + c.EncodeBase64("Grüße") + " -> " + c.DecodeBase64(c.EncodeBase64("Grüße")));
var aes = c.AESEncode("Kontonummer 12345 – Grüße", "schlüssel");
Console.WriteLine("AES: " + aes.Length + " chars -> " + c.AESDecode(aes, "schlüssel"));
Console.WriteLine("URLEncode: " + c.URLEncode("a b&c=ä") + " / ANSI " + c.URLEncodeANSI("a b&c=ä") + " -> " + c.URLDecode(c.URLEncode("a b&c=ä")) + " / " + c.UrlDecodeANSI(c.URLEncodeANSI("a b&c=ä")));
Console.WriteLine("HTMLSpecialChars_Decode: " + c.HTMLSpecialChars_Decode("M&amp;M 20&deg; &quot;&#220;ber&quot; &#196;"));
Console.WriteLine("Blowfish: " + c.Blowfish("passwort", "$2a$10$abcdefghijklmnopqrstuu"));
var sb = new StringBuilderWrapper();
sb.Append("Welt"); sb.Insert(0, "Hallo "); sb.Append("!!"); sb.Remove(sb.Length - 1, 1); sb.Replace("Welt", "Schuhhaus");
Console.WriteLine("StringBuilderWrapper: '" + sb.ToString() + "' Length " + sb.Length);
sb.Clear(); sb.Append(sb.eBayFormat("eBay", "123456789012", 12.5m, 3.6m));
Console.WriteLine(sb.ToString());
Console.WriteLine(sb.GambioFormat(1234.5m, 7m));
var cols = new ColumnCollection();
cols.GetColumns("data/dalnetia/layout.xml", "Artikel");
Console.WriteLine("GetColumns: " + cols.Count + " columns, fontsize " + cols.FntSize + ", indicator " + cols.Indicator + ", type " + cols.GridType);
foreach (var col in cols) Console.WriteLine("  " + col.Id + " " + col.Name + " " + col.Fieldname + " " + col.Width + " visible " + col.Visible + " highlight '" + col.Highlight + "' " + col.Fontstyle);
cols[0].Width = 150;
cols.SaveColumns("data/dalnetia/layout.xml", "Artikel", "11", true, "Browse");
cols.GetColumns("data/dalnetia/layout.xml", "Artikel");
Console.WriteLine("After SaveColumns: width " + cols[0].Width + ", fontsize " + cols.FntSize + ", highlight '" + cols[0].Highlight + "'");
Dalnetia.xRechnung.IXRechnungExport x = new Dalnetia.xRechnung.Export();
Console.WriteLine("XRechnung Export: " + x.Export(File.ReadAllText("data/dalnetia/invoice.json"), "xrechnung.xml"));
Console.WriteLine(File.ReadAllText("xrechnung.xml"));
var ac = new AmazonConnector();
Console.WriteLine("AmazonConnector.UpdateQuantity: " + ac.UpdateQuantity(File.ReadAllText("data/dalnetia/quantity.json")));
Console.WriteLine("Feed written: " + Directory.GetFiles("RepricerLogs/Input Files").Length + " file(s)");
Console.WriteLine("Refused (no SellerID): " + ac.UpdateQuantity(File.ReadAllText("data/dalnetia/quantity.json").Replace("A1MERCHANT", "")));
Console.WriteLine(File.ReadAllText("log/AmazonConnector"));

// OAuth 1.0: signatures for the host, then a signed request to the stand-in's protected endpoint
var oa = new OAuthClient();
var ts = oa.OAuthTimestamp(); var nonce = oa.OAuthNonce();
var url = Environment.GetEnvironmentVariable("STANDIN") + "/oauth/api/orders?status=open";
Console.WriteLine("OAuthTimestamp " + ts + ", OAuthNonce " + nonce);
Console.WriteLine("OAuthSignature: " + oa.OAuthSignature(url, "shop-consumer", "c0nsumer-s3cret", "shop-token", "t0ken-s3cret", "GET", ts, nonce, false) + " / URL-encoded " + oa.OAuthSignature(url, "shop-consumer", "c0nsumer-s3cret", "shop-token", "t0ken-s3cret", "GET", ts, nonce, true));
Console.WriteLine("OAuthRequestURI: " + oa.OAuthRequestURI(url, "shop-consumer", "c0nsumer-s3cret", "shop-token", "t0ken-s3cret", "GET", ts, nonce));
Console.WriteLine("OAuthRequestHeader: " + oa.OAuthRequestHeader(url, "shop-consumer", "c0nsumer-s3cret", "shop-token", "t0ken-s3cret", "GET", ts, nonce));
oa.URL = Environment.GetEnvironmentVariable("STANDIN") + "/oauth/api/products";
oa.ConsumerKey = "shop-consumer"; oa.ConsumerSecret = "c0nsumer-s3cret"; oa.Token = "shop-token"; oa.TokenSecret = "t0ken-s3cret";
oa.Timestamp = oa.OAuthTimestamp(); oa.Nonce = oa.OAuthNonce();
oa.AddParameter("sku", "A-100"); oa.AddParameter("limit", "10");
Console.WriteLine("Send: " + oa.Send() + " Status " + oa.Status + " Response " + oa.Response);
var bad = new OAuthClient { URL = oa.URL.Split('?')[0], ConsumerKey = "shop-consumer", ConsumerSecret = "falsch", Token = "shop-token", TokenSecret = "t0ken-s3cret", Timestamp = ts, Nonce = nonce };
Console.WriteLine("Send with a wrong secret: " + bad.Send() + " Status " + bad.Status + " LastError " + bad.LastError);

// Windows Forms: the example plays the user, who closes each message box after two seconds
LoadAssembly("System.Windows.Forms");
LoadAssembly("System.Drawing");
using System.Windows.Forms;
var closer = new Timer { Interval = 2000 };
closer.Tick += (s, e) => { foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList()) { Console.WriteLine("MessageBox '" + f.Text + "': " + f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(f)); f.Close(); } };
closer.Start();
Action pump = () => { var end = DateTime.Now.AddSeconds(30); while (Application.OpenForms.Count > 0 && DateTime.Now < end) { Application.DoEvents(); System.Threading.Thread.Sleep(20); } };
new OLETest().MyFunc("Hallo vom Host");
foreach (var anchor in new[] { "TopLeft", "TopRight", "Center", "BottomLeft", "BottomRight" })
{
    ISoftNotification sn = new SoftNotification { Heading = "Hinweis " + anchor, Message = "Lager A-100 unter Mindestbestand", DisplayIcon = "Alert", DisplayAnchor = anchor, DisplayMargin = 10, BackgroundColor = "LightYellow", HeadingBackgroundColor = "DarkRed", AutoClose = 1 };
    sn.Show();
    Console.WriteLine("SoftNotification " + anchor + " at " + ((Form)sn).Location + ", size " + ((Form)sn).Size);
    pump();
}
File.WriteAllText("rechnung.txt", "Rechnung RE-2026-0815");
File.WriteAllText("lieferschein.txt", "Lieferschein LS-17");
ISMTPMail mail = new SMTPMail { Host = "127.0.0.1", Port = 2525, SSL = false, From = "shop@schuhhaus.example", DisplayName = "Schuhhaus", Subject = "Ihre Rechnung", Body = "Anbei Ihre Rechnung.", Async = false, SMTPLog = "smtp_log.txt" };
mail.addTo("kunde@example.at"); mail.addCC("buchhaltung@schuhhaus.example"); mail.addBCC("archiv@schuhhaus.example");
mail.attach("rechnung.txt");
Console.WriteLine("send (synchronous): " + mail.send());
pump();
ISMTPMail mail2 = new SMTPMail { Host = "127.0.0.1", Port = 2525, SSL = false, From = "shop@schuhhaus.example", Subject = "Lieferschein", Body = "Anbei.", SMTPLog = "smtp_log.txt" };
mail2.addTo("kunde@example.at"); mail2.attach("lieferschein.txt", true);
Console.WriteLine("send (asynchronous): " + mail2.send());
var until = DateTime.Now.AddSeconds(30);
while (File.Exists("lieferschein.txt") && DateTime.Now < until) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
pump();
Console.WriteLine("Attachment marked for deletion still there: " + File.Exists("lieferschein.txt"));
Console.WriteLine("send without To: " + new SMTPMail { From = "shop@schuhhaus.example" }.send());
Console.WriteLine(File.ReadAllText("smtp_log.txt"));
foreach (var m in Directory.GetFiles("mail/new")) Console.WriteLine("Mailbox: " + string.Join(" | ", File.ReadAllLines(m).Where(l => l.StartsWith("X-RcptTo") || l.StartsWith("Subject") || l.StartsWith("Content-Disposition") || l.StartsWith("To:") || l.StartsWith("Cc:"))));
