/*
 * Builds and sends one e-mail over SMTP for COM clients. Recipients and attachments are collected
 * through addTo, addCC, addBCC and attach, and send turns the stored settings into a MailMessage
 * and an SmtpClient. With Async set, send returns as soon as delivery has started, and the static
 * SendCompletedCallback reports the result later. The callback reads everything it needs from a
 * MailToken, because by the time it runs the message has already been disposed. Without Async,
 * send reports and logs the outcome itself. Results are shown as message boxes or SoftNotification
 * notices and appended to the SMTPLog file.
 */
using System;
using System.Net.Mail;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Dalnetia
{
    /// <summary>
    /// The fixed Guid is the COM class ID that registered clients use to create this object, and
    /// ISMTPMail_Events is declared as its COM event source.
    /// </summary>
    [Guid("53edb5e6-f3f4-4c29-808d-7355cc734e9b")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(ISMTPMail_Events))]
    [ComVisible(true)]
    public class SMTPMail : ISMTPMail
    {
        /// <summary> SMTP Server </summary>
        public string Host { get; set; }
        /// <summary> TCP Port </summary>
        public int Port { get; set; }
        /// <summary> Absender </summary>
        public string From { get; set; }
        
        /// <summary>
        /// Recipient addresses in the order they were added; only the first of them is named in log
        /// lines and notices.
        /// </summary>
        private List<string> To;
        /// <summary>
        /// Blind-copy addresses; send adds them to Message.Bcc, so other recipients do not see
        /// them.
        /// </summary>
        private List<string> BCC;
        private List<string> CC;
        /// <summary> E-Mail-Body </summary>
        public string Body { get; set; }
        /// <summary> Betreff </summary>
        public string Subject { get; set; }
        /// <summary> Benutzername bei SMTP Server </summary>
        public string User { get; set; }
        /// <summary> Passwort bei SMTP Server </summary>
        public string Password { get; set; }
        /// <summary> E-Mail asynchron senden (Anwendung arbeitet weiter - Empfehlung: true)</summary>
        public bool Async { get; set; }
        /// <summary>
        /// Files to attach. SendCompletedCallback deletes those whose BurnAfterReading is set once
        /// an asynchronous send has succeeded.
        /// </summary>
        private List<AttachmentFile> Attachments;
        /// <summary>  SSL für den Versand (Empfehlung: true)</summary>
        public bool SSL { get; set; }
        /// <summary>  interpretiert Body als HTML </summary>
        public bool IsBodyHtml { get; set; }
        /// <summary> Anfrage Lesebestätigung </summary>
        public bool ReceiptNotification { get; set; }
        /// <summary> Anzeigename (gewünscht) bei einigen Anbietern unwirksam (GMAIL) - andere (YAHOO) unterbinden dann den Versand</summary>
        public string DisplayName { get; set; }
        /// <summary> SMTP-Aktivität protokollieren </summary>
        public bool Logging { get; set; }
        /// <summary> Benachrichtigung bei erfolgreich gesendeter E-Mail anzeigen (Empfehlung: true) </summary>
        public bool Notification { get; set; }
        /// <summary> SoftNotification für Benachrichtigungen nutzen (Empfehlung: true )</summary>
        public bool SoftNotification { get; set; }
        /// <summary> Priorität der E-Mail </summary>
        public int Priority { get; set; }
        /// <summary> Dateiname des Protokolls (Empfehlung: smtp_log.txt)</summary>
        public string SMTPLog { get; set; }
        /// <summary> Funktionspointer für SoftNotification (optional)</summary>
        public int SoftNotificationAddress { get; set; }
        /// <summary> Method SMTPMail: Setzt Standardwerte</summary>
        public SMTPMail()
        {
            // Defaults are asynchronous sending on port 25 with SSL, notices as SoftNotification
            // windows, and logging to smtp_log.txt. That file name is relative, so FileStream
            // resolves it against the process's current directory.
            this.Async = true;
            this.Port = 25;
            this.SSL = true;
            this.Notification = true;
            this.SoftNotification = true;
            this.To = new List<string>();
            this.BCC = new List<string>();
            this.CC = new List<string>();
            this.Attachments = new List<AttachmentFile>();
            this.Priority = 1;
            this.IsBodyHtml = false;
            this.ReceiptNotification = false;
            // A null display name leaves the sender shown by address only.
            this.DisplayName = null;
            this.SMTPLog = "smtp_log.txt";
            this.Logging = true;
        }
        /// <summary>
        /// Fügt eine Empfängeradresse der E-Mail hinzu
        /// </summary>
        /// <param name="Address"> Empfängeradresse</param>
        /// <returns> = true; wenn Hinzufügen erfolgreich</returns>
        public bool addTo(string Address)
        {
            // The address is not checked here, and duplicates are kept. It is parsed only when
            // send builds a MailAddress from it.
            To.Add(Address);
            return true;
        }
        /// <summary>
        /// Fügt eine BCC-Empfängeradresse der E-Mail hinzu
        /// </summary>
        /// <param name="Address"> BCC-Empfängeradresse</param>
        /// <returns> = true; wenn Hinzufügen erfolgreich</returns>
        public bool addBCC(string Address)
        {
            BCC.Add(Address);
            return true;
        }
        /// <summary>
        /// Fügt eine CC-Empfängeradresse der E-Mail hinzu
        /// </summary>
        /// <param name="Address"> CC-Empfängeradresse</param>
        /// <returns> = true; wenn Hinzufügen erfolgreich</returns>
        public bool addCC(string Address)
        {
            CC.Add(Address);
            return true;
        }

        /// <summary>
        /// fügt der E-Mail einen Anhang hinzu
        /// </summary>
        /// <param name="FileName">file auf dem Server </param>
        /// <param name="Delete">file nach dem Senden löschen</param>
        /// <returns>= true; wenn Hinzufügen erfolgreich</returns>
        public bool attach(string FileName, bool Delete = false)
        {
            // Only the path and the delete flag are stored; the file is first touched when send
            // creates the Attachment from it.
            Attachments.Add(new AttachmentFile(FileName, Delete));
            return true;
        }

        #region SendCompletedCallback
        /// <summary>
        /// Rückgabe nach asynchrony Email (SMTPMail.Async = true;)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void SendCompletedCallback(object sender, AsyncCompletedEventArgs e)
        {
            // Runs when the SmtpClient raises SendCompleted after SendAsync. Being static, it
            // takes its data from the MailToken passed as user state, never from the SMTPMail
            // object.
            MailToken mt = (MailToken)e.UserState;
            if (e.Cancelled) { MessageBox.Show("Sendevorgang abgebrochen (" + mt.Subject + ")", "Senden abgebrochen", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
            if (e.Error != null)
            {
                // On failure the soft notice depends only on SoftNotification, not on
                // Notification, and the error message box below is shown in every case.
                if (mt.SoftNotification)
                {
                    // A positive CallBackPointer is turned into a SoftNotificationCallBack
                    // delegate from a native function pointer, and the host shows the notice.
                    // Otherwise a SoftNotification window is opened here.
                    if (mt.CallBackPointer > 0)
                    {
                        SoftNotificationCallBack f = (SoftNotificationCallBack)Marshal.GetDelegateForFunctionPointer(new IntPtr(mt.CallBackPointer), typeof(SoftNotificationCallBack));
                        // The arguments follow the delegate order: heading, message, icon name and
                        // auto-close seconds. They match the SoftNotification properties set in
                        // the other branch.
                        f("Fehler", mt.Subject + " an " + mt.To + " konnte nicht gesendet werden.", "Error", 0);
                    }
                    else
                    {
                        SoftNotification sn = new SoftNotification
                        {
                            Message = mt.Subject + " an " + mt.To + " konnte nicht gesendet werden.",
                            Heading = "Fehler",
                            DisplayIcon = "Error"
                        };
                        sn.Show();
                    }

                }
                MessageBox.Show("Fehler beim Senden der Nachricht (" + mt.Subject + ") Fehler: " + e.Error.ToString(), "Senden abgebrochen", MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (mt.Logging)
                {
                    // FileMode.Append creates the log file when it is missing and writes at its
                    // end. Each entry opens and closes the file on its own.
                    using (FileStream fs = new FileStream(mt.SMTPLog, FileMode.Append, FileAccess.Write))
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine(DateTime.Now.ToString() + ": FEHLER: " + mt.Subject + " an " + mt.To);
                        sw.WriteLine(DateTime.Now.ToString() + ": MESSAGE: " + e.Error.Message);
                        // When the error has no inner exception, the null-conditional leaves this
                        // line empty after its prefix.
                        sw.WriteLine(DateTime.Now.ToString() + ": EXCEPTION: " + e.Error.InnerException?.ToString());
                    }
                }
            }
            else
            {
                if (mt.Notification)
                {
                    if (mt.SoftNotification)
                    {
                        if (mt.CallBackPointer > 0)
                        {
                            SoftNotificationCallBack f = (SoftNotificationCallBack)Marshal.GetDelegateForFunctionPointer(new IntPtr(mt.CallBackPointer), typeof(SoftNotificationCallBack));
                            // Success notices close on their own after 20 seconds in both soft
                            // variants; the message box variant stays until it is confirmed.
                            f("E-Mail gesendet", mt.Subject + " erfolgreich gesendet an " + mt.To + ".", "Accept", 20);
                        }
                        else
                        {
                            SoftNotification sn = new SoftNotification
                            {
                                Message = mt.Subject + " erfolgreich gesendet an " + mt.To + ".",
                                Heading = "E-Mail gesendet",
                                DisplayIcon = "Accept",
                                AutoClose = 20
                            };
                            sn.Show();
                        }

                    }
                    else { MessageBox.Show(mt.Subject + " erfolgreich gesendet an " + mt.To + ".", mt.Subject + " gesendet", MessageBoxButtons.OK, MessageBoxIcon.Information); }
                }
                if (mt.Logging)
                {
                    using (FileStream fs = new FileStream(mt.SMTPLog, FileMode.Append, FileAccess.Write))
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine(DateTime.Now.ToString() + ": MAIL: Erfolgreich gesendet " + mt.Subject + " an " + mt.To);
                    }
                }
                // Deleting attachments happens only on success. By now the handler registered
                // first in send has disposed the message, which releases the attachment files so
                // they can be deleted.
                for (int i = 0; i < mt.Attachments.Count; i++)
                {
                    // Files that are already gone are skipped. A failed delete is logged, and the
                    // loop goes on with the next file.
                    if (mt.Attachments[i].BurnAfterReading && File.Exists(mt.Attachments[i].Path))
                    {
                        try
                        {
                            File.Delete(mt.Attachments[i].Path);
                            if (mt.Logging)
                            {
                                using (FileStream fs = new FileStream(mt.SMTPLog, FileMode.Append, FileAccess.Write))
                                using (StreamWriter sw = new StreamWriter(fs))
                                {
                                    sw.WriteLine(DateTime.Now.ToString() + ": ANHANG: " + mt.Attachments[i]?.ToString() + " gelöscht.");
                                }
                            }

                        }
                        catch (Exception e1)
                        {
                            if (mt.Logging)
                            {
                                using (FileStream fs = new FileStream(mt.SMTPLog, FileMode.Append, FileAccess.Write))
                                using (StreamWriter sw = new StreamWriter(fs))
                                {
                                    sw.WriteLine(DateTime.Now.ToString() + ": FEHLER: " + mt.Attachments[i]?.ToString() + " konnte nicht gelöscht werden.");
                                    sw.WriteLine(DateTime.Now.ToString() + ": EXCEPTION: " + e1.InnerException?.ToString());
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Signature that a host function must have when its address is given in
        /// SoftNotificationAddress.
        /// </summary>
        public delegate void SoftNotificationCallBack(string Heading, string Message, string Icon, int AutoClose);

        #endregion
        /// <summary>
        /// Sendet die E-Mail
        /// </summary>
        /// <returns> = true; wenn Versand erfolgreich</returns>
        public bool send()
        {
            // Without a recipient nothing is built or sent; the user is told and false is
            // returned.
            if (To.Count==0)
            {
                MessageBox.Show("Sie müssen eine Empfängeradresse angeben.", "Empfängeradresse", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // Host and Port are used as set; Port stays 25 unless it was changed.
            SmtpClient Client = new SmtpClient(this.Host, this.Port);
            Client.EnableSsl = this.SSL;

            Client.DeliveryMethod = SmtpDeliveryMethod.Network;
            // User/Password are the credentials. Default network credentials are not asked for,
            // as assigning Credentials would replace them anyway (and Mono has none).
            Client.Credentials = new System.Net.NetworkCredential(this.User, this.Password);
            MailMessage Message = new MailMessage();
            Message.From = new MailAddress(this.From, this.DisplayName);
            Message.IsBodyHtml = this.IsBodyHtml;
            for (int i = 0; i < this.To.Count; i++)
            { Message.To.Add(new MailAddress(this.To[i])); }
            for (int i = 0; i < this.CC.Count; i++)
            { Message.CC.Add(new MailAddress(this.CC[i])); }
            for (int i = 0; i < this.BCC.Count; i++)
            { Message.Bcc.Add(new MailAddress(this.BCC[i])); }
            if (this.ReceiptNotification)
            {
                // The read-receipt header carries the bare From address, without the display name.
                Message.Headers.Add("Disposition-Notification-To", From);
            }
            for (int i = 0; i < this.Attachments.Count; i++)
            {
                // Every file goes out as application/octet-stream, whatever its type.
                System.Net.Mail.Attachment dataFile = new System.Net.Mail.Attachment(this.Attachments[i].Path, "application/octet-stream");
                Message.Attachments.Add(dataFile);
            }
            Message.Body = this.Body;
            Message.Subject = this.Subject;
            // SendCompleted handlers run in the order they were added. The message is disposed
            // first, then SendCompletedCallback reports, then the client is disposed. So the
            // callback must work from the MailToken alone.
            Client.SendCompleted += new SendCompletedEventHandler(
                  (object s, AsyncCompletedEventArgs e) => { Message.Dispose(); });
            Client.SendCompleted += new SendCompletedEventHandler(SendCompletedCallback);
            Client.SendCompleted += new SendCompletedEventHandler(
                  (object s, AsyncCompletedEventArgs e) => { Client.Dispose(); });
            if (this.Logging)
            {
                using (FileStream fs = new FileStream(SMTPLog, FileMode.Append, FileAccess.Write))
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    // The log names only To[0], even when there are several recipients.
                    sw.WriteLine(DateTime.Now.ToString() + ": MAIL: Sende " + this.Subject + " an " + this.To[0]);
                }
            }
            // The token holds its own copies of the settings the static callback needs, so
            // changing this object after send does not change the report.
            MailToken mt = new MailToken();
            mt.Subject = this.Subject;
            mt.SMTPLog = this.SMTPLog;
            mt.To = this.To[0];
            mt.Logging = this.Logging;
            mt.Notification = this.Notification;
            mt.SoftNotification = this.SoftNotification;
            // The token holds a copy of the list, so attachments added after send are not deleted
            // with this mail.
            mt.Attachments = new List<AttachmentFile>(this.Attachments);
            // The default 0 selects the built-in SoftNotification window instead of a host
            // callback.
            mt.CallBackPointer = this.SoftNotificationAddress;
            if (this.Async)
            {
                // Returns at once. The true returned below then only means the send has started;
                // the result arrives in SendCompletedCallback.
                Client.SendAsync(Message, mt);
            }
            else
            {
                try
                {
                    // This is a blocking send. Any exception in this block, including one from the
                    // notice or logging steps, ends up in the catch.
                    Client.Send(Message);
                    // As in SendCompletedCallback, Notification decides whether a notice is shown,
                    // and SoftNotification whether it is the soft notice or a message box.
                    if (mt.Notification && mt.SoftNotification)
                    {
                        if (mt.CallBackPointer > 0)
                        {
                            SoftNotificationCallBack f = (SoftNotificationCallBack)Marshal.GetDelegateForFunctionPointer(new IntPtr(mt.CallBackPointer), typeof(SoftNotificationCallBack));
                            f("E-Mail gesendet", this.Subject + " erfolgreich gesendet an " + this.To[0] + ".", "Accept", 20);
                        }
                        else
                        {
                            SoftNotification sn = new SoftNotification
                            {
                                Message = this.Subject + " erfolgreich gesendet an " + this.To[0] + ".",
                                Heading = "E-Mail gesendet",
                                DisplayIcon = "Accept",
                                AutoClose = 20
                            };
                            sn.Show();
                        }

                    }
                    else if (mt.Notification) { MessageBox.Show(this.Subject + " erfolgreich gesendet an " + this.To[0] + ".", this.Subject + " gesendet", MessageBoxButtons.OK, MessageBoxIcon.Information); }
                    if (this.Logging)
                    {
                        using (FileStream fs = new FileStream(SMTPLog, FileMode.Append, FileAccess.Write))
                        using (StreamWriter sw = new StreamWriter(fs))
                        {
                            sw.WriteLine(DateTime.Now.ToString() + ": MAIL: Erfolgreich gesendet " + this.Subject + " an " + this.To[0]);
                        }
                    }
                }
                catch (Exception e)
                {
                    // The failure box names only the first recipient and leaves out the exception
                    // text, which goes to the log instead.
                    MessageBox.Show("E-Mail an " + this.To[0] + " konnte nicht gesendet werden.", "E-Mail nicht gesendet", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    if (this.Logging)
                    {
                        using (FileStream fs = new FileStream(this.SMTPLog, FileMode.Append, FileAccess.Write))
                        using (StreamWriter sw = new StreamWriter(fs))
                        {
                            sw.WriteLine(DateTime.Now.ToString() + ": FEHLER: " + this.Subject + " an " + this.To[0]);
                            sw.WriteLine(DateTime.Now.ToString() + ": MESSAGE: " + e.Message);
                            sw.WriteLine(DateTime.Now.ToString() + ": EXCEPTION: " + e.InnerException?.ToString());
                        }
                    }
                    // The finally block still runs before false is returned.
                    return false;
                }
                finally
                {
                    // Disposing the attachments closes their files; then the message and client go.
                    Message.Attachments.Dispose();
                    Message.Dispose();
                    Client.Dispose();
                }
            }
            return true;
        }
    }
}
