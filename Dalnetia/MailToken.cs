/*
 * Carries one outgoing mail's subject, recipient, log text, flags, callback value and attachments,
 * with no logic of its own.
 */
using System.Collections.Generic;

namespace Dalnetia
{
    public class MailToken
    {
        public string Subject;
        public string SMTPLog;
        public string To;
        public bool Logging;
        public bool Notification;
        public bool SoftNotification;
        public int CallBackPointer;
        public List<AttachmentFile> Attachments;

        public MailToken()
        {

        }
    }
}
