/*
 * Sends an email by handing it to a separate VigilMailer program. Send writes the message as JSON
 * to a temporary file and passes that path plus the SMTP settings held since construction as
 * command-line arguments. It then captures the program's standard output and reports success when
 * the program exits with code zero. GetVigilMailerExe decides which program file is run.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Vigil.PInvoke;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.Email
{
  internal class Emailer
  {
    private readonly string server;
    private readonly int port;
    private readonly string username;
    private readonly string password;
    private readonly bool ssl;
    private readonly bool tls;

    public Emailer(string server = "localhost", int port = 25, string username = "", string password = "", bool ssl = false, bool tls = false)
    {
      this.server = server;
      this.port = port;
      this.username = username;
      this.password = password;
      this.ssl = ssl;
      this.tls = tls;
    }

    public bool Send(VigilMailer.MailMessage mailMessage, out string output)
    {
      output = "";

      // write the email contents to a temp json file
      string tmpFile = Path.GetTempFileName();
      var json = JsonConvert.SerializeObject(mailMessage);
      using (var fs = new FileStream(tmpFile, FileMode.Create))
      {
        using (var writer = new StreamWriter(fs, Encoding.Default))
        {
          writer.Write(json);
        }
      }

      // call the VigilMailer application
      var arguments = new List<string>
      {
        "--file", tmpFile,
        "--server", this.server ?? "",
        "--port", this.port.ToString(),
        "--username", this.username ?? "",
        "--password", this.password ?? ""
      };
      // SSL and TLS are value-less switches, added only when set.
      if(this.ssl)
      {
        arguments.Add("--ssl");
      }
      if(this.tls) 
      {
        arguments.Add("--tls");
      }

      var p = new ProcessStartInfo();
      p.FileName = GetVigilMailerExe();
      foreach (var argument in arguments)
      {
        // ArgumentList quotes each entry on its own, so spaces or empty strings in the server,
        // user name or password stay single arguments.
        p.ArgumentList.Add(argument);
      }
      p.RedirectStandardOutput = true;
      p.UseShellExecute = false;
      using var process = Process.Start(p);
      // Standard output is read to the end before WaitForExit, so a full output pipe cannot block
      // the child process while this thread waits.
      output = process.StandardOutput.ReadToEnd();
      process.WaitForExit();
      // The temporary file is removed only after the mailer has exited, since the mailer reads it
      // by path.
      File.Delete(tmpFile);

      return process.ExitCode == 0;
    }

    private string GetVigilMailerExe()
    {
      // An explicit VigilMailerExe registry value wins. Otherwise the VigilMailer subfolder of the
      // application path is tried. If that file is missing, the same subfolder under the registry
      // AppPath value is returned without checking that it exists.
      string strExe = RegistryUtil.ReadStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, RegistryUtil.Subkey, "VigilMailerExe", "");
      if (string.IsNullOrEmpty(strExe))
      {
        strExe = Path.Combine(Global.GetAppPath(), @"VigilMailer\VigilMailer.exe");
        if (!File.Exists(strExe))
        {
          strExe = Path.Combine(RegistryUtil.ReadStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, RegistryUtil.Subkey, "AppPath", ""), @"VigilMailer\VigilMailer.exe");
        }
      }

      return strExe;
    }
  }
}
