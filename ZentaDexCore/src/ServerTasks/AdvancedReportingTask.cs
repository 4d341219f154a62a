/*
 * Emails a CSV of per-cashier exception counts to the configured recipients on a schedule held in
 * the mail settings. Each interval tick reloads the settings and returns early unless the report
 * is enabled, has recipients and its next-send time has passed. Run then calls GenerateReport to
 * write the CSV to the temp folder and SendReport to mail it. The schedule moves forward only when
 * both calls succeed. The temp file is deleted either way, and any exception is logged so the task
 * survives to the next tick.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using Vigil.Localization;
using VigilMailer;
using ZentaDex.Core.AdvancedReporting;
using ZentaDex.Core.Email;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.ServerTasks
{
    /// <summary>
    /// Periodic task whose Run is invoked by the IntervalTask base at the interval passed to the
    /// constructor.
    /// </summary>
    class AdvancedReportingTask : IntervalTask
    {
        readonly ZentaDexContext serverContext;

        public AdvancedReportingTask(TimeSpan interval, ZentaDexContext serverContext)
            : base(interval)
        {
            this.serverContext = serverContext;
        }

        protected override void Run()
        {
            try
            {
                // A new settings object is built on every tick, so edits to enabled, recipients or
                // schedule take effect without restarting the task.
                EmployeeExceptionsMailSettings settings = new EmployeeExceptionsMailSettings();
                if (!settings.Enabled ||
                    settings.Recipients.Count == 0 ||
                    DateTime.Now < settings.NextSend)
                {
                    return;
                }

                string tempPath = Path.GetTempPath();
                // The name carries yesterday's date because the report covers days up to the end
                // of yesterday.
                string reportFile = Path.Combine(tempPath, $"employee_exceptions_{DateTime.Now.AddDays(-1):yyyy_MM_dd}.csv");

                // Short-circuit order matters: SendReport runs only if the file was fully written.
                // LastSent and NextSend advance only when both succeed, so a failed run is retried
                // on the next tick.
                if (GenerateReport(reportFile, settings.ReportDays) &&
                    SendReport(reportFile, settings.Recipients))
                {
                    settings.UpdateLastSent();
                    settings.IncrementNextSend();
                }

                // The report is removed whether or not it was sent, so a failed run leaves no file
                // behind in the temp folder.
                if (File.Exists(reportFile))
                {
                    File.Delete(reportFile);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"AdvancedReportingTask failure: {ex}");
            }
        }

        /// <summary>
        /// Returns true only when the whole CSV was written. The writer is disposed, and so
        /// flushed, before the return, which lets SendReport attach a complete file.
        /// </summary>
        bool GenerateReport(string outputFile, int days)
        {
            // With days = 7, the range starts at midnight seven days ago. endDate is one second
            // before today's midnight, so its date part is yesterday.
            DateTime startDate = DateTime.Now.Date.AddDays(-days);
            DateTime endDate = DateTime.Now.Date.AddSeconds(-1);
            string query = "EXEC sp_get_cashier_alarm_counts @startDate, @endDate";

            try
            {
                using (SqlConnection con = DatabaseUtil.GetVigilPosDB())
                using (SqlCommand command = new SqlCommand(query, con))
                {
                    command.Parameters.AddWithValue("@startDate", $"{startDate:yyyy-MM-dd}");
                    // The end is sent as yesterday's date plus 23:59:59, so all of yesterday is
                    // included.
                    command.Parameters.AddWithValue("@endDate", $"{endDate:yyyy-MM-dd} 23:59:59");

                    using (SqlDataReader reader = command.ExecuteReader())
                    using (StreamWriter writer = new StreamWriter(outputFile))
                    {
                        //Row name is cashier name
                        //Column name is exception type
                        //Value is the count of occurrences
                        Dictionary<string, Dictionary<string, int>> cashierExceptions = new Dictionary<string, Dictionary<string, int>>();
                        Dictionary<string, int> cashierCounts = new Dictionary<string, int>();
                        // Only the keys are used. They fix the exception columns, and every loop
                        // below walks them in the same order so columns line up.
                        Dictionary<string, bool> uniqueExceptions = new Dictionary<string, bool>(); //Used for column headers

                        while (reader.Read())
                        {
                            string cashier = DatabaseUtil.GetString(reader, "cashier", false);
                            string exception = DatabaseUtil.GetString(reader, "exception_description", false);

                            // Rows missing a cashier or an exception description are skipped
                            // entirely and add neither a row nor a column.
                            if (!string.IsNullOrEmpty(cashier) && !string.IsNullOrEmpty(exception))
                            {
                                uniqueExceptions[exception] = true;
                                if (!cashierExceptions.ContainsKey(cashier))
                                {
                                    cashierCounts[cashier] = 0;
                                    cashierExceptions[cashier] = new Dictionary<string, int>();
                                }

                                // A null count is treated as 0. The cashier's running total and
                                // the per-exception cell both come from this value.
                                int count = DatabaseUtil.GetInt(reader, "count") ?? 0;
                                cashierCounts[cashier] += count;
                                cashierExceptions[cashier][exception] = count;
                            }
                        }

                        // Cashiers whose counts sum to 0 get no row. Their exception names stay in
                        // uniqueExceptions, so those columns still appear.
                        foreach (var kvp in cashierCounts)
                        {
                            if (kvp.Value == 0)
                            {
                                cashierExceptions.Remove(kvp.Key);
                            }
                        }

                        //Write the headers
                        List<string> fields = new List<string>()
                        {
                            Languages.GetLanString(17686u),
                            Languages.GetLanString(18418u)
                        };
                        // Exception names are quoted fields, so any embedded double quote is
                        // doubled as CSV requires.
                        foreach (string s in uniqueExceptions.Keys)
                        {
                            //Escape and double quote
                            fields.Add(s.Replace("\"", "\"\""));
                        }
                        writer.WriteLine("\"" + string.Join("\",\"", fields) + "\"");

                        //Write each row
                        Dictionary<string, int> cashierExceptionCounter = new Dictionary<string, int>();
                        int totalAlarmCount = 0;
                        // Example: A has Void 3 and Refund 2, B has Void 1. The rows are
                        // "A","5","3","2" and "B","1","1","0", and the totals row holds 6, 4 and
                        // 2.
                        foreach (string cashier in cashierExceptions.Keys)
                        {
                            totalAlarmCount += cashierCounts[cashier];
                            fields = new List<string> { cashier, cashierCounts[cashier].ToString() };

                            foreach (string exception in uniqueExceptions.Keys)
                            {
                                // Each exception column is seeded at 0 while the first cashier row
                                // is written, so later rows can add to it.
                                if (!cashierExceptionCounter.ContainsKey(exception))
                                {
                                    cashierExceptionCounter[exception] = 0;
                                }

                                if (cashierExceptions[cashier].ContainsKey(exception))
                                {
                                    fields.Add(cashierExceptions[cashier][exception].ToString());
                                    cashierExceptionCounter[exception] += cashierExceptions[cashier][exception];
                                }
                                else
                                {
                                    fields.Add("0");
                                }
                            }

                            writer.WriteLine("\"" + string.Join("\",\"", fields) + "\"");
                        }

                        //Write the bottom totals row
                        List<string> summaries = new List<string> { Languages.GetLanString(18418u), totalAlarmCount.ToString() };
                        // Column sums are present only if at least one cashier row was written.
                        // With no rows, the totals row holds just the label and 0.
                        foreach (string exception in uniqueExceptions.Keys)
                        {
                            if (cashierExceptionCounter.ContainsKey(exception))
                            {
                                summaries.Add(cashierExceptionCounter[exception].ToString());
                            }
                        }
                        writer.WriteLine("\"" + string.Join("\",\"", summaries) + "\"");
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to generate Employee Exceptions report: {ex}");
            }

            return false;
        }
        
        /// <summary>
        /// Returns true without sending when email alerts are turned off globally, so Run still
        /// advances the schedule in that case.
        /// </summary>
        bool SendReport(string reportFile, List<string> recipients)
        {
            if (!serverContext.Settings.EmailAlertsEnabled)
            {
                return true;
            }

            // The same text, built from the site name, a localized label and yesterday's date,
            // serves as both subject and body.
            string auditSummary =
                $"[{serverContext.Settings.SiteName}] " +
                $"{Languages.GetLanString(18431u)} " +
                $"({DateTime.Now.Date.AddDays(-1):yyyy-MM-dd})";

            List<MailIdentity> toIdentities = new List<MailIdentity>();
            foreach (string recipient in recipients)
            {
                toIdentities.Add(new MailIdentity { Address = recipient });
            }

            MailMessage mailMessage = new MailMessage()
            {
                From = new MailIdentity { Address = serverContext.Settings.DefaultEmailAddress, Name = serverContext.Settings.DefaultEmailFriendlyName },
                To = toIdentities,
                Subject = auditSummary,
                BodyText = auditSummary,
                Attachments = new List<string> { reportFile }
            };

            // Credentials stay empty unless SMTP authentication is required. In that case the
            // configured user and password are passed to the Emailer.
            string username = "";
            string password = "";
            if (serverContext.Settings.SMTPAuthenticationRequired)
            {
                username = serverContext.Settings.SMTPUser;
                password = serverContext.Settings.SMTPPasswd;
            }

            Emailer emailer = new Emailer(
                   serverContext.Settings.SMTPServerLocation,
                   serverContext.Settings.SMTPPort,
                   username,
                   password,
                   serverContext.Settings.SMTPSSLRequired,
                   serverContext.Settings.SMTPTLSRequired
                );

            // resultString is not inspected. Only the boolean outcome decides what is logged and
            // what is returned.
            if (emailer.Send(mailMessage, out string resultString))
            {
                Log.Information("Employee Exceptions report sent");
                return true;
            }
            else
            {
                Log.Error("Failed to email Employee Exceptions report");
            }

            return false;
        }
    }
}
