/*
 * Reads and writes email notification settings: a plain master list of addresses, and per-category
 * recipient rows kept in SQL tables that are emptied and refilled on each save.
 * SaveEmailRecipients first rewrites the email_notification table. It then hands the same
 * recipient sequence to a chain of private savers. Each saver filters that sequence by
 * notification type and pushes the result into the store its category uses: per-camera settings on
 * the server context, registry values, other SQL tables, or settings classes with their own save
 * methods. Within most categories, addresses are split by To, CC and BCC and joined with
 * semicolons. GetEmailRecipients reads the rows back and drops entries whose Key repeats.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

#nullable enable

namespace ZentaDex.Core.Email
{
    /// <summary>
    /// Static helpers with no fields. The methods that touch SQL open their own connection through
    /// Utils.DatabaseUtil inside a using block, so no setup or shared state is needed between
    /// calls.
    /// </summary>
    static class EmailSettings
    {
        #region Master List
        /// <summary>
        /// Loads the master list of email address
        /// </summary>
        /// <returns>The master list of email addresses as a list of strings</returns>
        public static List<string> GetEmailMasterList()
        {
            // Rows come back sorted by the query's ORDER BY, so the list is in address order.
            List<string> addresses = new List<string>();

            string strSQL = "SELECT address FROM email ORDER BY address";

            using (var connection = Utils.DatabaseUtil.GetVigilDvrDB())
            using (var command = new SqlCommand(strSQL, connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // The column is cast directly to string, so a NULL address would throw
                    // InvalidCastException instead of being skipped.
                    addresses.Add((string)reader["address"]);
                }
            }

            return addresses;
        }

        /// <summary>
        /// Saves the master list of email addresses
        /// </summary>
        /// <param name="addresses">A list of strings containing the email addresses to save</param>
        public static void SaveEmailMasterList(List<string> addresses)
        {
            // Replacement works as delete-then-insert on one connection. The table is emptied
            // first, then each address goes through sp_insert_email in list order. If an insert
            // throws, the rows inserted before it stay and the rest are absent.
            using (var connection = Utils.DatabaseUtil.GetVigilDvrDB())
            {
                using (var command = new SqlCommand("DELETE FROM email", connection))
                {
                    command.ExecuteNonQuery();
                }

                foreach (string address in addresses)
                {
                    using (var command = new SqlCommand("EXEC sp_insert_email @address", connection))
                    {
                        // A null entry is sent as an empty string, so the procedure never receives
                        // a null address. Duplicate entries are passed through as given.
                        command.Parameters.AddWithValue("@address", address ?? string.Empty);
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets a list of email recipients for email notifications.
        /// </summary>
        /// <returns>List of email notification recipients from the database.</returns>
        public static List<EmailNotification> GetEmailRecipients()
        {
            // Keyed by EmailNotification.Key. The first row in the query's sort order wins, and
            // later rows producing the same key are discarded at the check below.
            var dictionary = new Dictionary<string, EmailNotification>();

            // Columns are read by name below, so the column order returned by SELECT * does not
            // matter.
            string strSQL = "SELECT * FROM email_notification ORDER BY notification_type, type, address";

            using (var connection = Utils.DatabaseUtil.GetVigilDvrDB())

            using (var command = new SqlCommand(strSQL, connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // The integer type columns are cast straight to the two enums. C# enum casts
                    // do no range check, so an unknown number becomes an unnamed enum value rather
                    // than an error.
                    EmailNotification emailNotification = new EmailNotification()
                    {
                        Enabled = (bool)reader["enabled"],
                        Address = (string)reader["address"],
                        RecipientType = (EmailNotification.EmailRecipientType)(int)reader["type"],
                        NotificationType = (EmailNotification.EmailNotificationType)(int)reader["notification_type"],
                        Camera = (int)reader["camera"],
                        DIOInput = (int)reader["dio_input"],
                        VPOSException = (int)reader["vpos_exception"],
                        VARule = (int)reader["va_rule"],
                        VPOSAlarmFlag = (int)reader["vpos_alarm_flag"]
                    };

                    // For example, if two rows yield the same Key, only the one that sorted
                    // earlier by notification_type, type and address is returned.
                    if (!dictionary.ContainsKey(emailNotification.Key))
                    {
                        dictionary[emailNotification.Key] = emailNotification;
                    }
                }
            }

            // .NET does not specify enumeration order for Dictionary.Values, so callers should not
            // rely on the SQL sort order surviving into this list.
            return dictionary.Values.ToList();
        }

        /// <summary>
        /// Saves category specific email recipients used for email notifications.
        /// </summary>
        /// <param name="recipients">The email notification recipients from the UI.</param>
        /// <param name="serverContext">The server context object used to get access to various settings.</param>
        public static void SaveEmailRecipients(IEnumerable<EmailNotification> recipients, ZentaDexContext serverContext)
        {
            #region Save General Notifications Settings in the database.
            // The table is rewritten before any per-category saver runs. The savers below work
            // only from the recipients argument, not from this table, so if one of them throws,
            // this table already holds the new rows.
            using (var connection = Utils.DatabaseUtil.GetVigilDvrDB())
            {
                using (var command = new SqlCommand("DELETE FROM email_notification", connection))
                {
                    command.ExecuteNonQuery();
                }

                // recipients is enumerated here and again by every saver called below. A lazily
                // evaluated sequence is therefore re-evaluated each time and should yield the same
                // items on every pass.
                foreach (var recipient in recipients)
                {
                    // The numeric values go into the EXEC text positionally. The order is
                    // recipient type, notification type, enabled bit, camera, DIO input, VPOS
                    // exception, VA rule, VPOS alarm flag, and it must line up with the
                    // procedure's parameters. Only the address is a bound parameter.
                    using (var command = new SqlCommand("EXEC sp_insert_email_notification @address," + ((int)recipient.RecipientType).ToString() + "," + ((int)recipient.NotificationType).ToString() + "," + (recipient.Enabled ? "1" : "0") + "," + recipient.Camera.ToString() + "," + recipient.DIOInput.ToString() + "," + recipient.VPOSException.ToString() + "," + recipient.VARule.ToString() + "," + recipient.VPOSAlarmFlag.ToString(), connection))
                    {
                        // A null Address is stored as an empty string.
                        command.Parameters.AddWithValue("@address", recipient.Address ?? string.Empty);
                        command.ExecuteNonQuery();
                    }
                }
            }
            #endregion

            // Save video loss specific settings
            SaveVideoLossEmails(recipients, serverContext);

            // Save meson motion alarm email settings
            SaveMotionAlarmEmails(recipients, serverContext);

            // Save POS alarm specific settings
            SavePosAlarmEmails(recipients);

            // Save DIO email settings
            SaveDIOEmailSettings(recipients, serverContext);

            // Save vpos exception email settings
            SaveVposExceptionEmails(recipients);

            // Save vpos alarm flag emails
            SaveVposAlarmFlagEmails(recipients);

            // Save Video Analytic Emails
            SaveVideoAnalyticsEmails(recipients, serverContext);

            // Save Employee-Exceptions emails
            SaveEmployeeExceptionsEmails(recipients);

            // Save scheduled still shot email settings.
            SaveScheduledStillShotEmails(recipients);
        }

        /// <summary>
        /// Saves email settings for video loss email notifications.
        /// </summary>
        /// <param name="allEmailNotifications">The list of all email notificaitons.</param>
        /// <param name="serverContext">The server context object used to access various settings.</param>
        private static void SaveVideoLossEmails(IEnumerable<EmailNotification> allEmailNotifications, ZentaDexContext serverContext)
        {
            // Save email settings for video loss.
            for (int camera = 0; camera < serverContext.CameraCount; camera++)
            {
                // The element is copied into a local, edited, and assigned back at the end of the
                // loop body. That final index assignment is what stores the change when the
                // element type is a struct.
                var emailSettings = serverContext.Settings.MOSLSettings[camera];

                // Camera numbers here are zero-based, matching the loop and the MOSLSettings
                // index. Only enabled video-loss rows for this camera count.
                var emailNotifications = allEmailNotifications.Where(n => n.Enabled && n.NotificationType == EmailNotification.EmailNotificationType.eVideoLoss && n.Camera == camera);
                if (emailNotifications.Count() > 0)
                {
                    // Enabled is written as -1 and disabled as 0. Example: enabled To rows A and B
                    // plus a CC row C give sRecipients "A;B", sCCRecipients "C" and sBccRecipients
                    // "".
                    emailSettings.bEnabled = -1;
                    emailSettings.sRecipients = string.Join(";", emailNotifications.Where(n => n.RecipientType == EmailNotification.EmailRecipientType.eTo).Select(n => n.Address));
                    emailSettings.sCCRecipients = string.Join(";", emailNotifications.Where(n => n.RecipientType == EmailNotification.EmailRecipientType.eCC).Select(n => n.Address));
                    emailSettings.sBccRecipients = string.Join(";", emailNotifications.Where(n => n.RecipientType == EmailNotification.EmailRecipientType.eBCC).Select(n => n.Address));
                }
                else
                {
                    // With no matching rows, only the flag is cleared. The three recipient strings
                    // keep whatever values they held before.
                    emailSettings.bEnabled = 0;
                }

                // Written back for every camera from 0 to CameraCount - 1, whether or not its
                // email state changed.
                serverContext.Settings.MOSLSettings[camera] = emailSettings;
            }
        }

        /// <summary>
        /// Saves email settings for meson motion alarm email notifications.
        /// </summary>
        /// <param name="allEmailNotifications">The list of all email notificaitons.</param>
        /// <param name="serverContext">The server context object used to access various settings.</param>
        private static void SaveMotionAlarmEmails(IEnumerable<EmailNotification> allEmailNotifications, ZentaDexContext serverContext)
        {
            // Overwritten by the out call on each iteration, so its default value is never used as
            // settings.
            ATLVIGILLib.MotionAlarmSettings motionAlarmSettings = default;

            // Save motion alarm settings
            for (int camera = 0; camera < serverContext.CameraCount; camera++)
            {
                // Get the motion alarm settings for this camera.
                serverContext.Settings.GetMotionAlarmSettings(camera, out motionAlarmSettings);

                // Same filter shape as video loss, but for motion alarms, again per zero-based
                // camera.
                var emailNotifications = allEmailNotifications.Where(n => n.Enabled && n.NotificationType == EmailNotification.EmailNotificationType.eMotionAlarm && n.Camera == camera);
                if (emailNotifications.Count() > 0)
                {
                    // Enable email.
                    motionAlarmSettings.alertSettings.EmailSettings.bEnabled = -1;

                    // Recipients are grouped by type and joined with semicolons into the nested
                    // alert email settings. If no row has a given type, that field becomes an
                    // empty string.
                    motionAlarmSettings.alertSettings.EmailSettings.sRecipients = string.Join(";", emailNotifications.Where(n => n.RecipientType == EmailNotification.EmailRecipientType.eTo).Select(n => n.Address));
                    motionAlarmSettings.alertSettings.EmailSettings.sCCRecipients = string.Join(";", emailNotifications.Where(n => n.RecipientType == EmailNotification.EmailRecipientType.eCC).Select(n => n.Address));
                    motionAlarmSettings.alertSettings.EmailSettings.sBccRecipients = string.Join(";", emailNotifications.Where(n => n.RecipientType == EmailNotification.EmailRecipientType.eBCC).Select(n => n.Address));
                }
                else
                {
                    // As with video loss, disabling leaves the old recipient strings in the nested
                    // settings.
                    motionAlarmSettings.alertSettings.EmailSettings.bEnabled = 0;
                }

                // Settings read at the top of the iteration are written back for this camera
                // before the loop moves on, so each camera is fetched, edited and stored in turn.
                serverContext.Settings.SetMotionAlarmSettings(camera, motionAlarmSettings, true);
            }
        }

        /// <summary>
        /// Saves email notification for POS alarm
        /// </summary>
        /// <param name="allEmailNotifications">The list of all email notificaitons.</param>
        private static void SavePosAlarmEmails(IEnumerable<EmailNotification> allEmailNotifications)
        {
            // Registry subkey under HKEY_LOCAL_MACHINE that holds the POS recipient values named
            // To, Cc and Bcc.
            const string posEmailRegistryPath = @"Software\ZENLELIX Tech\Vigil DVR\POSEmail";

            // Save POS Alarm DIO Notification Emails
            var emailNotificationsPos = allEmailNotifications.Where(n => n.Enabled && n.NotificationType == EmailNotification.EmailNotificationType.ePOS);

            // Combine the recipients into a semi-colon separated string.
            var to = string.Join(";", emailNotificationsPos.Where(n => n.RecipientType == EmailNotification.EmailRecipientType.eTo).Select(n => n.Address));
            // POS recipients are not split by camera or input. Every enabled POS row contributes,
            // and recipient type alone decides which string an address joins.
            var cc = string.Join(";", emailNotificationsPos.Where(n => n.RecipientType == EmailNotification.EmailRecipientType.eCC).Select(n => n.Address));
            var bcc = string.Join(";", emailNotificationsPos.Where(n => n.RecipientType == EmailNotification.EmailRecipientType.eBCC).Select(n => n.Address));

            // POS email settings are stored in the registry.
            Utils.RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, posEmailRegistryPath, "To", to);
            // Values are written even when empty. Removing every POS recipient therefore stores
            // empty strings rather than leaving older values behind.
            Utils.RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, posEmailRegistryPath, "Cc", cc);
            Utils.RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, posEmailRegistryPath, "Bcc", bcc);
        }

        /// <summary>
        /// Saves email settings for DIO email notifications.
        /// </summary>
        /// <param name="allEmailNotifications">The list of all email notificaitons.</param>
        private static void SaveDIOEmailSettings(IEnumerable<EmailNotification> allEmailNotifications, ZentaDexContext serverContext)
        {
            // Build a list of sql commands first
            var sqlCommands = new List<SqlCommand>();

            // Clear DIO recipients
            sqlCommands.Add(new SqlCommand("DELETE FROM dio_mailsettings"));

            // The lookups below run on this connection while the list is being built, before the
            // queued DELETE executes. This lets sp_get_dio_mailsettings still read each input's
            // existing subject, body and flags, so they carry over into the new rows.
            using (var connection = Utils.DatabaseUtil.GetVigilDvrDB())
            {
                // Iterate through them
                for (int input = 1; input <= serverContext.Recorder.DigitalInputs; input++)
                {
                    // Get the email notifications for this input
                    var emailNotificationsDio = allEmailNotifications.Where(n => n.Enabled && n.NotificationType == EmailNotification.EmailNotificationType.eDIO && n.DIOInput == input - 1);

                    // Combine the recipients into a semi-colon separated string.
                    var to = string.Join(";", emailNotificationsDio.Where(n => n.RecipientType == EmailNotification.EmailRecipientType.eTo).Select(n => n.Address));
                    // The filter above compares DIOInput with input - 1. Stored DIO indices are
                    // therefore zero-based, while this loop and dio_alarms use one-based inputs:
                    // input 3 matches DIOInput 2.
                    var cc = string.Join(";", emailNotificationsDio.Where(n => n.RecipientType == EmailNotification.EmailRecipientType.eCC).Select(n => n.Address));
                    // Inputs with no enabled recipients of any type get no insert. Once the DELETE
                    // runs, they end up with no dio_mailsettings row.
                    var bcc = string.Join(";", emailNotificationsDio.Where(n => n.RecipientType == EmailNotification.EmailRecipientType.eBCC).Select(n => n.Address));

                    // If there are any recipients for this DIO then we should write email notifications for it
                    if (!string.IsNullOrEmpty(to) || !string.IsNullOrEmpty(cc) || !string.IsNullOrEmpty(bcc))
                    {
                        // Stays 0 when dio_alarms has no row for this input. The check below then
                        // skips it, so its recipients are not written to dio_mailsettings.
                        int didx = 0;
                        using (var command = new SqlCommand("SELECT idx from dio_alarms WHERE alarm_input = " + input.ToString(), connection)) 
                        using (var reader = command.ExecuteReader())
                        {
                            // Only the first returned row is used if several alarms share this
                            // input.
                            if (reader.Read())
                            {
                                didx = (int)reader["idx"];
                            }
                        }

                        if (didx != 0)
                        {
                            // Sender address and friendly name default to the server-wide
                            // settings. They are replaced below when the input already has a mail
                            // settings row.
                            string defrom = serverContext.Settings.DefaultEmailAddress;
                            var defromname = serverContext.Settings.DefaultEmailFriendlyName;
                            string dioMailSubject = "";
                            string dioMailBody = "";
                            bool dioMailStillShot = false;
                            bool dioMailVideo = false;
                            // The prealarm time falls back to 5 both when no settings row exists
                            // and when the stored value is null.
                            int dioMailPrealarmTime = 5;
                            using (var command = new SqlCommand("EXEC sp_get_dio_mailsettings " + input.ToString(), connection))
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader.Read())
                                {
                                    defrom = (string)reader["dio_mail_sender"];
                                    defromname = (string)reader["dio_mail_sendername"];
                                    dioMailSubject = (string)reader["dio_mail_subject"];
                                    dioMailBody = (string)reader["dio_mail_body"];
                                    // Any nonzero stored value turns still shots on.
                                    dioMailStillShot = (int)reader["dio_mail_stillshot"] != 0;
                                    // A null or DBNull video column counts as off. Only a nonzero
                                    // integer enables video.
                                    dioMailVideo = reader["dio_mail_video"] != null && reader["dio_mail_video"] != DBNull.Value && (int)reader["dio_mail_video"] != 0;
                                    dioMailPrealarmTime = reader["dio_mail_prealarm_time"] == null || reader["dio_mail_prealarm_time"] == DBNull.Value ? 5 : (int)reader["dio_mail_prealarm_time"];
                                }
                            }

                            // Build the sql 
                            var insertCommand = new SqlCommand("EXEC sp_insert_dio_mailsettings " + didx.ToString() + ", @sender, @senderName, @to, @cc, @subject, @body, @bcc, " + (dioMailStillShot ? "1" : "0") + ", " + (dioMailVideo ? "1" : "0") + ", " + dioMailPrealarmTime.ToString());
                            // Text values are bound as parameters, with null sender fields and
                            // null subject or body sent as empty strings. didx, the still-shot and
                            // video bits and the prealarm time are written into the EXEC text.
                            // After didx, the order is sender, sender name, to, cc, subject, body,
                            // bcc, still shot, video, prealarm.
                            insertCommand.Parameters.AddWithValue("@sender", defrom ?? string.Empty);
                            insertCommand.Parameters.AddWithValue("@senderName", defromname ?? string.Empty);
                            insertCommand.Parameters.AddWithValue("@to", to);
                            insertCommand.Parameters.AddWithValue("@cc", cc);
                            insertCommand.Parameters.AddWithValue("@subject", dioMailSubject ?? string.Empty);
                            insertCommand.Parameters.AddWithValue("@body", dioMailBody ?? string.Empty);
                            insertCommand.Parameters.AddWithValue("@bcc", bcc);

                            // Created without a connection, because the connection is attached
                            // only in the execution loop below.
                            sqlCommands.Add(insertCommand);
                        }
                    }
                }

                // Don't update anything until we've successfully built all of the dio email entries.
                foreach (var sqlcmd in sqlCommands)
                {
                    // Commands run in list order, so the DELETE executes before any insert. Each
                    // command is disposed once it has run.
                    using (sqlcmd)
                    {
                        sqlcmd.Connection = connection;
                        sqlcmd.ExecuteNonQuery();
                    }
                }

            }
        }

        /// <summary>
        /// Saves email notification for VPOS exceptions
        /// </summary>
        /// <param name="allEmailNotifications">The list of all email notificaitons.</param>
        private static void SaveVposExceptionEmails(IEnumerable<EmailNotification> allEmailNotifications)
        {
            // Exception recipients live in the separate POS database, not the one used by the
            // other SQL savers here.
            using (var connection = Utils.DatabaseUtil.GetVigilPosDB())
            {
                using (var command = new SqlCommand("DELETE FROM ExceptionRecipient", connection))
                {
                    command.ExecuteNonQuery();
                }

                // This filter does not check Enabled. Disabled rows are kept and stored with
                // enabled = 0, so the table mirrors every VPOS row from the UI.
                var emailNotifications = allEmailNotifications.Where(n => n.NotificationType == EmailNotification.EmailNotificationType.eVPOS);
                foreach (var emailNotification in emailNotifications)
                {
                    // Each row records the exception index, address, recipient type as an integer
                    // and an enabled bit. Only the address is bound as a parameter.
                    using (var command = new SqlCommand("INSERT INTO ExceptionRecipient(exception_idx, email_address, recipient_type, enabled)VALUES(" + emailNotification.VPOSException.ToString() + ", @address, " + ((int)emailNotification.RecipientType).ToString() + ", " + (emailNotification.Enabled ? "1" : "0") + ")", connection))
                    {
                        command.Parameters.AddWithValue("@address", emailNotification.Address ?? string.Empty);
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Saves email notification for VPOS alarm flags
        /// </summary>
        /// <param name="allEmailNotifications">The list of all email notificaitons.</param>
        private static void SaveVposAlarmFlagEmails(IEnumerable<EmailNotification> allEmailNotifications)
        {
            // Every alarm flag is first reset to disabled with an empty list. Only flags that
            // still have recipients are turned back on below.
            using (var connection = Utils.DatabaseUtil.GetVigilPosDB())
            {
                // First clear out any existing entries.
                using (var command = new SqlCommand("UPDATE AlarmFlag SET email_enabled = 0, email_recipients = ''", connection))
                {
                    command.ExecuteNonQuery();
                }

                // Only enabled rows count. Recipient type is ignored, so To, CC and BCC addresses
                // all end up in one list per flag.
                var emailNotifications = allEmailNotifications.Where(n => n.Enabled && n.NotificationType == EmailNotification.EmailNotificationType.eVPOSAlarmFlag);
                var alarmFlagSettings = new Dictionary<int, List<string>>();
                foreach (var emailNotification in emailNotifications)
                {
                    // Creates the bucket the first time a flag index appears.
                    if (!alarmFlagSettings.ContainsKey(emailNotification.VPOSAlarmFlag))
                    {
                        alarmFlagSettings[emailNotification.VPOSAlarmFlag] = new List<string>();
                    }

                    // Example: rows (flag 4, A), (flag 4, B) and (flag 7, C) produce {4: [A, B],
                    // 7: [C]}. The updates then set flag 4 to "A;B" and flag 7 to "C", both
                    // enabled.
                    alarmFlagSettings[emailNotification.VPOSAlarmFlag].Add(emailNotification.Address);
                }

                // Save vpos alarm flag notifications
                foreach (var alarmFlagIdx in alarmFlagSettings.Keys)
                {
                    /**
                     * Save the email notification settings.
                     * 
                     * email_enabled is a bit, it is enabled if it matches if there is one or more recipients. Otherwise it's disabled.
                     * email_recipient - Semi-colon separated list of recipients
                     **/
                    using (var command = new SqlCommand($"UPDATE AlarmFlag SET email_enabled = 1, email_recipients = @recipients WHERE idx = {alarmFlagIdx}", connection))
                    {
                        // Addresses keep the order in which the filtered rows were enumerated.
                        command.Parameters.AddWithValue("@recipients", string.Join(";", alarmFlagSettings[alarmFlagIdx]));
                        command.ExecuteNonQuery();
                    }
                }
            }
        }


        /// <summary>
        /// Saves the video analytic emails.
        /// </summary>
        /// <param name="allEmailNotifications">All email notifications.</param>
        private static void SaveVideoAnalyticsEmails(IEnumerable<EmailNotification> allEmailNotifications, ZentaDexContext serverContext)
        {
            // Root key under HKEY_LOCAL_MACHINE holding the per-channel analytics rule subkeys.
            const string vigilDvrRegistryPath = @"Software\ZENLELIX Tech\Vigil DVR";

            // Filtered once, but the lazy query is re-run for each rule and recipient type below.
            var emailNotifications = allEmailNotifications.Where(n => n.Enabled && n.NotificationType == EmailNotification.EmailNotificationType.eVideoAnalytics);
            for (int camera = 0; camera < serverContext.CameraCount; camera++)
            {
                // Rules have no fixed upper bound. Probing starts at 0 and stops at the first
                // missing RuleN key, so if Rule1 is absent, Rule2 and later are never visited.
                for (int rule = 0; ; rule++)
                {
                    // Get the registry key for this video analytics rule.
                    string regKey = $@"{vigilDvrRegistryPath}\Channel{camera + 1}\Analytics\Rule{rule}";
                    // The channel in the key is one-based while camera is zero-based: camera 0
                    // maps to Channel1.
                    if (!Utils.RegistryUtil.KeyExists(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, regKey))
                    {
                        break;
                    }

                    // Matches on both camera and VARule, so a rule number only has meaning
                    // together with its camera.
                    var to = string.Join(";", emailNotifications.Where(n => n.Camera == camera && n.VARule == rule && n.RecipientType == EmailNotification.EmailRecipientType.eTo).Select(n => n.Address));
                    var cc = string.Join(";", emailNotifications.Where(n => n.Camera == camera && n.VARule == rule && n.RecipientType == EmailNotification.EmailRecipientType.eCC).Select(n => n.Address));
                    var bcc = string.Join(";", emailNotifications.Where(n => n.Camera == camera && n.VARule == rule && n.RecipientType == EmailNotification.EmailRecipientType.eBCC).Select(n => n.Address));

                    // All three values are written for every existing rule, as empty strings when
                    // that rule has no recipients, which clears older lists.
                    Utils.RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, regKey, "MOMRecipients", to);
                    Utils.RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, regKey, "MOMCCRecipients", cc);
                    Utils.RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, regKey, "MOMBCCRecipients", bcc);
                }
            }
        }

        /// <summary>
        /// Saves the employee-exceptions email notifications.
        /// </summary>
        /// <param name="allEmailNotifications">The list of all email notificaitons.</param>
        private static void SaveEmployeeExceptionsEmails(IEnumerable<EmailNotification> allEmailNotifications)
        {
            // Recipient type is ignored here. Every enabled employee-exceptions address goes into
            // a single recipient list.
            var emailNotifications = allEmailNotifications.Where(n => n.Enabled && n.NotificationType == EmailNotification.EmailNotificationType.eEmployeeExceptions);
            var recipients = new List<string>();
            foreach (var emailNotification in emailNotifications)
            {
                recipients.Add(emailNotification.Address);
            }
            // A new settings object is created with only Recipients set from this data and
            // persisted through its own SaveSettings.
            var emailSettings = new AdvancedReporting.EmployeeExceptionsMailSettings() { Recipients = recipients };
            emailSettings.SaveSettings();
        }

        /// <summary>
        /// Saves email notification for scheduled still shots
        /// </summary>
        /// <param name="allEmailNotifications">The list of all email notificaitons.</param>
        private static void SaveScheduledStillShotEmails(IEnumerable<EmailNotification> allEmailNotifications)
        {
            var emailNotifications = allEmailNotifications.Where(n => n.Enabled && n.NotificationType == EmailNotification.EmailNotificationType.eScheduledStillShots);
            // Starts false, so with no matching rows the still-shot email is saved as disabled
            // with three empty lists.
            var scheduledStillShotsEmailEnabled = false;
            var recipients = new List<string>();
            var recipientsCc = new List<string>();
            var recipientsBcc = new List<string>();
            foreach (var emailNotification in emailNotifications)
            {
                if (emailNotification.Enabled)
                {
                    // A single enabled row of any type is enough to turn still-shot email on.
                    scheduledStillShotsEmailEnabled = true;
                    if (emailNotification.RecipientType == EmailNotification.EmailRecipientType.eCC)
                    {
                        recipientsCc.Add(emailNotification.Address);
                    }
                    else if (emailNotification.RecipientType == EmailNotification.EmailRecipientType.eBCC)
                    {
                        recipientsBcc.Add(emailNotification.Address);
                    }
                    else
                    {
                        // Any recipient type other than CC or BCC, including To, goes into the
                        // main list.
                        recipients.Add(emailNotification.Address);
                    }
                }
            }

            // Save scheduled still shots email settings.
            var emailSettings = new ServerTasks.ScheduledStillShotsSettings()
            {
                EmailEnabled = scheduledStillShotsEmailEnabled,
                EmailRecipients = recipients,
                EmailRecipientsCc = recipientsCc,
                EmailRecipientsBcc = recipientsBcc,
            };
            // Persisted by the settings class's own Save method, the last step of
            // SaveEmailRecipients.
            emailSettings.Save();
        }
    }
}
