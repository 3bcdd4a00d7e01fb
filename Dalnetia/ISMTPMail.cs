/*
 * Declares the COM contract of the mail sender. Message fields are set as properties, recipients
 * and attachments are added through the bool methods, and send() dispatches the message.
 */
using System;

namespace Dalnetia
{
    /// <summary>
    /// COM interface of SMTPMail; keep this GUID fixed and the member order as it is.
    /// </summary>
    [System.Runtime.InteropServices.Guid("C3A9E1F4-6B2D-4F85-8E17-D40B5A9C2F61")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface ISMTPMail
    {
        string Host { get; set; }
        int Port { get; set; }
        string From { get; set; }
        string Body { get; set; }
        string Subject { get; set; }
        string User { get; set; }
        string Password { get; set; }
        bool Async { get; set; }
        bool SSL { get; set; }
        bool IsBodyHtml { get; set; }
        bool ReceiptNotification { get; set; }
        string DisplayName { get; set; }
        bool Logging { get; set; }
        bool Notification { get; set; }
        bool SoftNotification { get; set; }
        int Priority { get; set; }
        string SMTPLog { get; set; }
        /// <summary>
        /// SoftNotificationAddress is an int, not an address string like From or the add methods'
        /// parameters.
        /// </summary>
        int SoftNotificationAddress { get; set; }
        bool addTo(string Address);
        bool addBCC(string Address);
        bool addCC(string Address);
        /// <summary>
        /// Delete defaults to false, so a COM caller may leave it out.
        /// </summary>
        bool attach(string FileName, bool Delete = false);
        bool send();
    }
}
