// Stand-in for the mailer program that the server's Emailer runs (registry value VigilMailerExe). It takes
// Emailer's arguments (--file <MailMessage JSON> --server --port --username --password [--ssl] [--tls]) and
// sends the message over SMTP with .NET's own client. It prints a failure on standard output and exits 0
// only when the SMTP server accepted the message.
using System.Net;
using System.Net.Mail;
using System.Text.Json;

var options = new Dictionary<string, string>();
string Option(string name) => options.GetValueOrDefault(name, "");

try
{
    for (int i = 0; i < args.Length; i++)
        options[args[i].TrimStart('-')] = args[i] is "--ssl" or "--tls" ? "" : args[++i];
    var message = JsonSerializer.Deserialize<VigilMailer.MailMessage>(File.ReadAllText(Option("file")))!;
    using var mail = new MailMessage { From = Address(message.From), Subject = message.Subject ?? "", Body = message.BodyText ?? "" };
    foreach (var identity in message.To ?? []) mail.To.Add(Address(identity));
    foreach (var identity in message.Cc ?? []) mail.CC.Add(Address(identity));
    foreach (var identity in message.Bcc ?? []) mail.Bcc.Add(Address(identity));
    if (!string.IsNullOrEmpty(message.BodyHtml))
        mail.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(message.BodyHtml, null, "text/html"));
    foreach (string file in message.Attachments ?? [])
        mail.Attachments.Add(new Attachment(file));

    using var client = new SmtpClient(Option("server"), int.Parse(Option("port")))
    {
        EnableSsl = options.ContainsKey("ssl") || options.ContainsKey("tls"),
        DeliveryMethod = SmtpDeliveryMethod.Network,
    };
    // Credentials go only when given.
    if (Option("username") != "")
        client.Credentials = new NetworkCredential(Option("username"), Option("password"));
    client.Send(mail);
    return 0;
}
catch (Exception ex)
{
    Console.Write(ex.InnerException is null ? ex.Message : $"{ex.Message} {ex.InnerException.Message}");
    return 1;
}

static MailAddress Address(VigilMailer.MailIdentity identity) => new(identity.Address, identity.Name);
