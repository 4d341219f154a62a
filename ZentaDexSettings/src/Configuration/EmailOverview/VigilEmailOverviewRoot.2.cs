/*
 * Plain settings data for email, with no logic of its own. The root holds the SMTP connection
 * options, client credentials for Outlook and Google, the default sender name and address, a
 * master switch for alerts, and two recipient collections. Each recipient entry pairs an address
 * with a recipient type, a notification kind and several integer selectors.
 */
using System.Collections.Generic;
using ZentaDex.Net;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.EmailOverview
{
    public class VigilEmailOverviewRoot : VigilSettingsBase<VigilEmailOverviewRoot>
    {
        /// <summary>
        /// The defaults point at a local server on port 25. The SSL and TLS flags both start false
        /// and are independent of each other, so either, both or neither may be set.
        /// </summary>
        public string SMTPServerLocation { get; set; } = "localhost";
        public int SMTPPort { get; set; } = 25;
        public bool SMTPSSLRequired { get; set; }
        public bool SMTPTLSRequired { get; set; }
        public bool SMTPAuthenticationRequired { get; set; }
        public VigilEmailSMTPAuthType SMTPAuthType { get; set; } = VigilEmailSMTPAuthType.Plain;
        public string SMTPUser { get; set; } = "";
        public string SMTPPassword { get; set; } = "";
        public string OutlookClientID { get; set; } = "";
        public string OutlookClientSecret { get; set; } = "";
        public string OutlookTenantID { get; set; } = "";
        public string GoogleClientID { get; set; } = "";
        public string GoogleClientSecret { get; set; } = "";
        public string GoogleRefreshToken { get; set; } = "";
        public string DefaultEmailFriendlyName { get; set; } = "ZentaDex";
        public string DefaultEmailAddress { get; set; } = "zentadex@127.0.0.1";
        public bool EmailAlertsEnabled { get; set; } = true;
        /// <summary>
        /// The master list holds bare address strings, while EmailRecipients holds full recipient
        /// entries. Both start empty rather than null.
        /// </summary>
        public List<string> EmailMasterList { get; set; } = new List<string>();
        public List<VigilEmailRecipient> EmailRecipients { get; set; } = new List<VigilEmailRecipient>();
    }
    public class VigilEmailRecipient : VigilSettingsBase<VigilEmailRecipient>
    {
        public string Address { get; set; } = "";
        public bool Enabled { get; set; } = true;
        public EnumEmailRecipientType RecipientType { get; set; }
        public EnumEmailNotificationType NotificationType { get; set; }
        /// <summary>
        /// Each selector below starts at -1 rather than 0, so a recipient built with defaults does
        /// not refer to item 0 of any kind.
        /// </summary>
        public int Camera { get; set; } = -1;
        public int DIOInput { get; set; } = -1;
        public int VPOSException { get; set; } = -1;
        public int VPOSAlarmFlag { get; set; } = -1;
        public int VARule { get; set; } = -1;
    }
}
