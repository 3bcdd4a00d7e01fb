/*
 * Tests the OAuth client, the SMTP mailer, the notification window and the OLE test class against
 * the fixtures' web and SMTP servers. The OAuth tests check signatures, the signed URI and the
 * header against fixed inputs, and then send real requests that the server accepts or rejects. The
 * mail tests send one message synchronously and one asynchronously, and pump the GUI until the
 * background send finishes and its notification window appears. Notification placement is checked
 * against the screen's working area, and the form's private fade timer is read through reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Dalnetia;
using Xunit;

namespace Backend.Tests
{
    public class DalnetiaFormsTests : IClassFixture<StandInFixture>, IClassFixture<SmtpFixture>
    {
        private readonly StandInFixture standIn;
        private readonly SmtpFixture smtp;

        public DalnetiaFormsTests(StandInFixture standIn, SmtpFixture smtp)
        {
            this.standIn = standIn;
            this.smtp = smtp;
        }

        [Fact]
        public void OAuthClient_signs_as_OAuth_1_0_does()
        {
            IOAuthClient oa = new OAuthClient();
            var url = "http://photos.example.net/photos?file=vacation.jpg&size=original";
            // The last argument selects the output form: false gives the raw Base64 signature,
            // true gives it percent-encoded (+ as %2B, / as %2F, = as %3D).
            Assert.Equal("tR3+Ty81lMeYAr/Fid0kMTYa/WM=", oa.OAuthSignature(url, "dpf43f3p2l4k3l03", "kd94hf93k423kf44", "nnpp935s01sl7vtp", "pfkkdhi9sl3r4s00", "GET", "1191242096", "kllo9940pd9333jh", false));
            Assert.Equal("tR3%2BTy81lMeYAr%2FFid0kMTYa%2FWM%3D", oa.OAuthSignature(url, "dpf43f3p2l4k3l03", "kd94hf93k423kf44", "nnpp935s01sl7vtp", "pfkkdhi9sl3r4s00", "GET", "1191242096", "kllo9940pd9333jh", true));
            // `normalizedURL` is set as a side effect of signing and holds the address without its
            // query string.
            Assert.Equal("http://photos.example.net/photos", oa.normalizedURL);
            // In the signed URI, the query and oauth parameters are merged and sorted by name, and
            // the signature is appended last.
            Assert.Equal("http://photos.example.net/photos?file=vacation.jpg&oauth_consumer_key=dpf43f3p2l4k3l03&oauth_nonce=kllo9940pd9333jh&oauth_signature_method=HMAC-SHA1&oauth_timestamp=1191242096&oauth_token=nnpp935s01sl7vtp&oauth_version=1.0&size=original&oauth_signature=tR3%2BTy81lMeYAr%2FFid0kMTYa%2FWM%3D",
                oa.OAuthRequestURI(url, "dpf43f3p2l4k3l03", "kd94hf93k423kf44", "nnpp935s01sl7vtp", "pfkkdhi9sl3r4s00", "GET", "1191242096", "kllo9940pd9333jh"));
            // The header does not sort its fields. It lists them in a fixed order, with the
            // signature last.
            Assert.Equal("OAuth oauth_consumer_key=\"dpf43f3p2l4k3l03\",oauth_token=\"nnpp935s01sl7vtp\",oauth_signature_method=\"HMAC-SHA1\",oauth_timestamp=\"1191242096\",oauth_nonce=\"kllo9940pd9333jh\",oauth_version=\"1.0\",oauth_signature=\"tR3%2BTy81lMeYAr%2FFid0kMTYa%2FWM%3D\"",
                oa.OAuthRequestHeader(url, "dpf43f3p2l4k3l03", "kd94hf93k423kf44", "nnpp935s01sl7vtp", "pfkkdhi9sl3r4s00", "GET", "1191242096", "kllo9940pd9333jh"));
            // The timestamp is in Unix seconds. A 5-second window allows for the time between the
            // call and the check.
            Assert.InRange(long.Parse(oa.OAuthTimestamp()), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 5, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 5);
            Assert.NotEqual(oa.OAuthNonce(), oa.OAuthNonce());
        }

        private OAuthClient Client(string consumerSecret)
        {
            var oa = new OAuthClient { URL = standIn.Url("oauth/api/products"), ConsumerKey = "shop-consumer", ConsumerSecret = consumerSecret, Token = "shop-token", TokenSecret = "t0ken-s3cret" };
            // `Timestamp` and `Nonce` are set from the client's own generators before `Send`,
            // since the signature covers both.
            oa.Timestamp = oa.OAuthTimestamp();
            oa.Nonce = oa.OAuthNonce();
            oa.AddParameter("sku", "A 100");
            oa.AddParameter("limit", "10");
            return oa;
        }

        [Fact]
        public void OAuthClient_Send_sends_each_parameter_once_and_is_accepted()
        {
            var oa = Client("c0nsumer-s3cret");
            Assert.True(oa.Send());
            Assert.Equal(200, oa.Status);
            // The server echoes each parameter it received as XML. Exactly two entries show that
            // the oauth fields are not echoed and that no parameter is doubled.
            var parameters = XElement.Parse(oa.Response).Elements("parameter").Select(p => (string)p.Attribute("name") + "=" + p.Value);
            Assert.Equal(new[] { "limit=10", "sku=A 100" }, parameters);
            // Sending again must give the same parameters, so `Send` does not add the stored
            // parameters a second time.
            Assert.True(oa.Send());
            Assert.Equal(parameters, XElement.Parse(oa.Response).Elements("parameter").Select(p => (string)p.Attribute("name") + "=" + p.Value));
            // The signed address that OAuthRequestURI gives is accepted as it is.
            var uri = oa.OAuthRequestURI(standIn.Url("oauth/api/products") + "?sku=A%2B1%20%2610", "shop-consumer", "c0nsumer-s3cret", "shop-token", "t0ken-s3cret", "GET", "1191242096", "kllo9940pd9333jh");
            // The query holds an escaped +, space and &. The server accepting the signature and
            // decoding the value as "A+1 &10" shows the escaping was signed consistently.
            Assert.Contains("<parameter name=\"sku\">A+1 &amp;10</parameter>", new System.Net.WebClient().DownloadString(uri));

            var bad = Client("falsch");
            Assert.False(bad.Send());
            // On failure `Send` returns false, and `Status` holds the `WebExceptionStatus` value
            // rather than the HTTP code; the 401 appears only in `LastError`.
            Assert.Equal((int)System.Net.WebExceptionStatus.ProtocolError, bad.Status);
            Assert.Contains("401", bad.LastError);
        }

        private SMTPMail Mail(string subject, bool async)
        {
            return new SMTPMail { Host = "127.0.0.1", Port = smtp.Port, SSL = false, From = "shop@example.de", Subject = subject, Body = "Text", Async = async, SMTPLog = Path.Combine(standIn.Data, "smtp_log.txt") };
        }

        private static SoftNotification Notification(string heading)
        {
            return Application.OpenForms.OfType<SoftNotification>().FirstOrDefault(f => f.Heading == heading);
        }

        [Fact]
        public void SMTPMail_sends_synchronously_and_asynchronously()
        {
            var first = Path.Combine(standIn.Data, "rechnung.txt");
            var second = Path.Combine(standIn.Data, "lieferschein.txt");
            File.WriteAllText(first, "Rechnung 1");
            File.WriteAllText(second, "Lieferschein 2");

            ISMTPMail mail = Mail("Rechnung", false);
            mail.addTo("kunde@example.at");
            mail.addCC("cc@example.de");
            mail.addBCC("bcc@example.de");
            mail.attach(first, true);
            Assert.True(mail.send());
            // A successful send opens a notification whose message names the subject and the To
            // address.
            var shown = Notification("E-Mail gesendet");
            Assert.Equal("Rechnung erfolgreich gesendet an kunde@example.at.", shown.Message);
            shown.Close();
            var sent = File.ReadAllText(smtp.Mails().Single());
            // All three recipients appear in the message saved by the server, so CC and BCC were
            // handed over as well.
            Assert.Contains("X-RcptTo: kunde@example.at, cc@example.de, bcc@example.de", sent);
            Assert.Contains(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("Rechnung 1")), sent);
            Assert.True(File.Exists(first));
            // The exclusive open shows the attachment file was released after sending.
            using (File.Open(first, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }

            ISMTPMail later = Mail("Lieferschein", true);
            later.addTo("kunde@example.at");
            later.attach(second, true);
            Assert.True(later.send());
            // The asynchronous send finishes in the background, and pumping messages lets it
            // complete. The attachment is then deleted, and the test waits for that.
            Assert.True(Gui.PumpUntil(() => !File.Exists(second), 30));
            Assert.True(Gui.PumpUntil(() => Notification("E-Mail gesendet") != null, 5));
            Notification("E-Mail gesendet").Close();
            // The server now holds both mails: the synchronous one and the asynchronous one.
            Assert.Equal(2, smtp.Mails().Length);
            var log = File.ReadAllText(Path.Combine(standIn.Data, "smtp_log.txt"));
            Assert.Contains(": MAIL: Erfolgreich gesendet Rechnung an kunde@example.at", log);
            Assert.Contains(": MAIL: Erfolgreich gesendet Lieferschein an kunde@example.at", log);
            Assert.Contains(": ANHANG: " + second + " gelöscht.", log);
        }

        [Fact]
        public void SMTPMail_without_To_shows_a_message_and_returns_false()
        {
            var result = true;
            // `ClosingMessageBoxes` runs the action, closes every message box it opens, and
            // returns their texts. Without a To address, `send` shows one message and returns
            // false.
            var texts = Gui.ClosingMessageBoxes(() => result = Mail("Leer", false).send());
            Assert.False(result);
            Assert.Equal(new[] { "Sie müssen eine Empfängeradresse angeben." }, texts);
        }

        [Fact]
        public void SoftNotification_shows_at_its_anchor_and_closes_by_itself()
        {
            var screen = Screen.PrimaryScreen.WorkingArea;
            foreach (var anchor in new[] { "TopLeft", "BottomRight", "Center" })
            {
                var sn = new SoftNotification { Heading = "Hinweis", Message = "Bestand niedrig", DisplayIcon = "Alert", DisplayAnchor = anchor, DisplayMargin = 10, BackgroundColor = "LightYellow", HeadingBackgroundColor = "DarkRed", AutoClose = 1, FadeSpeed = 5 };
                ((ISoftNotification)sn).Show();
                Assert.True(sn.Visible);
                // Worked example: a 1920×1040 working area at (0,0) and a 300×100 form give
                // (10,10) for TopLeft, (1610,930) for BottomRight and (810,470) for Center. The
                // margin does not apply to Center.
                var expected = anchor == "TopLeft" ? new System.Drawing.Point(screen.Left + 10, screen.Top + 10)
                    : anchor == "BottomRight" ? new System.Drawing.Point(screen.Right - sn.Width - 10, screen.Bottom - sn.Height - 10)
                    : new System.Drawing.Point((int)(screen.Left + screen.Width * 0.5 - sn.Width * 0.5), (int)(screen.Top + screen.Height * 0.5 - sn.Height * 0.5));
                Assert.Equal(expected, sn.Location);
                Assert.Equal(System.Drawing.Color.LightYellow.ToArgb(), sn.BackColor.ToArgb());
                // With `AutoClose` set to 1, the form closes and disposes itself, and the loop
                // waits for that before trying the next anchor.
                Assert.True(Gui.PumpUntil(() => sn.IsDisposed, 10));
            }
            // Closed by a click while it still fades in, the notice stops fading.
            var clicked = new SoftNotification { Heading = "Hinweis", Message = "Bestand niedrig", FadeSpeed = 200 };
            ((ISoftNotification)clicked).Show();
            clicked.Close();
            // `FadeTimer` is private, so it is read through reflection. A slow `FadeSpeed` keeps
            // the fade running when `Close` is called.
            var fade = (System.Timers.Timer)typeof(SoftNotification).GetField("FadeTimer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(clicked);
            Assert.True(Gui.PumpUntil(() => !fade.Enabled, 2));
        }

        [Fact]
        public void OLETest_MyFunc_shows_the_text()
        {
            // `MyFunc` shows its argument in a message box, and the helper captures and closes
            // that box.
            Assert.Equal(new[] { "Hallo vom Host" }, Gui.ClosingMessageBoxes(() => new OLETest().MyFunc("Hallo vom Host")));
        }
    }
}
