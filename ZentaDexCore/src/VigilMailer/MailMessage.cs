/*
 * Data classes for an email message: the sender and recipients as address-and-name pairs, subject,
 * HTML and plain-text bodies, attachment entries, and inline resources given as a file and content
 * id.
 */
using System.Collections.Generic;

namespace VigilMailer
{
    public class MailIdentity
    {
        public string Address { get; set; }
        public string Name { get; set; }
    }
    public class MailLinkedResource
    {
        public string File { get; set; }
        public string ContentId { get; set; }
    }
    public class MailMessage
    {
        public MailIdentity From { get; set; }
        /// <summary>
        /// None of these lists has an initializer, so each stays null until a caller assigns it.
        /// </summary>
        public IList<MailIdentity> To { get; set; }
        public IList<MailIdentity> Cc { get; set; }
        public IList<MailIdentity> Bcc { get; set; }

        public string Subject { get; set; }
        public string BodyHtml { get; set; }
        public string BodyText { get; set; }

        public IList<string> Attachments { get; set; }
        public IList<MailLinkedResource> LinkedResources { get; set; }
    }
}
