/*
 * Handles an email command: the Operation field picks the action, and TestEmail is the only one
 * handled. TestEmail builds a message and an Emailer entirely from request fields, sends once and
 * reports how it went. Result is OK only when the send succeeds. On a failed send or an exception,
 * an Error parameter carries the reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using ATLPARSERLib;
using Serilog;
using Vigil.Utils;
using VigilMailer;
using ZentaDex.Core.Email;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// TestEmail sends one message with the SMTP settings given in the request, through the same
    /// mailer the server uses for its own reports. An unknown operation gets "FAIL".
    /// </summary>
    class EmailCommandRequestHandler : RequestHandler
    {
        public EmailCommandRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            bool success = false;
            // A missing Operation reads as an empty string, which matches no case and leaves
            // success false, so the reply is FAIL.
            switch (Request.Field("Operation", ""))
            {
                case "TestEmail":
                    success = TestEmail();
                    break;
            }

            Response.AddParam("Result", success ? "OK" : "FAIL");
        }

        private bool TestEmail()
        {
            MailMessage mailMessage = new MailMessage()
            {
                From = new MailIdentity { Address = Request.Field("FromAddress", ""), Name = Request.Field("FromName", "") },
                To = GetIdentities("To"),
                Cc = GetIdentities("Cc"),
                Bcc = GetIdentities("Bcc"),
                Subject = Request.Field("Subject", ""),
                BodyText = Request.Field("Body", "")
            };

            // Credentials are passed only when SMTP authentication is required, as in the
            // server's own reports.
            string username = "";
            string password = "";
            // The flag is parsed with a default, so a missing or unreadable value counts as false
            // and the username and password stay empty.
            if (NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("SMTPAuthenticationRequired", ""), false))
            {
                username = Request.Field("SMTPUser", "");
                password = Request.Field("SMTPPassword", "");
            }

            // A missing or non-numeric SMTPPort falls back to 25. The SSL and TLS flags default to
            // off in the same way.
            Emailer emailer = new Emailer(
                Request.Field("SMTPServerLocation", ""),
                NoneExceptionConvert.ToInt32WithDefault(Request.Field("SMTPPort", ""), 25),
                username,
                password,
                NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("SMTPSSLRequired", ""), false),
                NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("SMTPTLSRequired", ""), false));

            try
            {
                // Send reports failure either by returning false with its output text or by
                // throwing. Both paths end in returning false.
                if (emailer.Send(mailMessage, out string output))
                    return true;

                Response.AddParam("Error", output);
            }
            catch (Exception ex)
            {
                Response.AddParam("Error", ex.Message);
                // The reply carries only the message, while the log keeps the full exception text.
                Log.Warning(ex.ToString());
            }
            return false;
        }

        private List<MailIdentity> GetIdentities(string field)
        {
            // Splits on semicolons, trimming and dropping empty pieces, so "one; ;two" gives two
            // identities with addresses only. An empty field gives an empty list.
            return Request.Field(field, "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(address => new MailIdentity { Address = address }).ToList();
        }
    }
}
