/*
 * Keeps per-camera diagnostics for enabled IP cameras up to date on a below-normal-priority
 * thread. Each pass reads the system ARP table and maps camera addresses to MAC addresses. It also
 * queries supported models for SD card space and status and fetches Axis plugin lists, writing
 * both under each camera's Channel registry key. The MAC map is rebuilt every pass and swapped in
 * under a lock, and GetCameraHostNameToMac hands out a copy. One manual-reset event is the stop
 * signal shared by the worker loop and StopDataCollector.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using ATLREQUESTLib;
using Newtonsoft.Json.Linq;
using Serilog;
using Vigil.Utils;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.IPCameras
{
  class IPCameraDiagnostics
  {
    private readonly ZentaDexContext serverContext;
    private Thread thread = null;
    /// <summary>
    /// Set to stop the worker, then reset after the thread has joined so the collector can be
    /// started again.
    /// </summary>
    private readonly ManualResetEvent stopEvent = new ManualResetEvent(false);
    private readonly object lockObject = new object();
    /// <summary>
    /// Keyed by the camera address as configured, which may be a host name, with the ARP table's
    /// MAC as the value.
    /// </summary>
    private Dictionary<string, string> cameraHostNameToMac = new Dictionary<string, string>();

    public IPCameraDiagnostics(ZentaDexContext context)
    {
      this.serverContext = context;
    }

    public void StartDataCollector()
    {
      StopDataCollector();

      // IPDiagnosticsThreadEnabled defaults to true, so the thread runs unless the value turns it
      // off.
      if (!RegistryUtil.ReadBoolValue(RegistryUtil.HKEY_LOCAL_MACHINE, RegistryUtil.Subkey, "IPDiagnosticsThreadEnabled", true))
      {
        Log.Information("IP Camera Diagnostics thread disabled");
        return;
      }

      thread = new Thread(new ThreadStart(RunDataCollector))
      {
        Name = "IP Camera Diagnostics",
        Priority = ThreadPriority.BelowNormal,
      };
      thread.Start();
    }

    public Dictionary<string,string> GetCameraHostNameToMac()
    {
      var dictionary = new Dictionary<string, string>();
      lock (lockObject)
      {
        foreach (var key in cameraHostNameToMac.Keys)
        {
          dictionary[key] = cameraHostNameToMac[key];
        }
      }
      return dictionary;
    }

    public void StopDataCollector()
    {
      if(this.thread != null)
      {
        stopEvent.Set();
        thread.Join();
        thread = null;
        stopEvent.Reset();
      }
    }

      private void RunDataCollector()
    {
      Log.Information("IP Camera Diagnostics thread started");

      var waitTime = 0;
      // The first wait is zero, so a pass starts at once. Until the server is initialised the loop
      // retries every second. After that it waits a minute after each pass, including one that
      // failed, and it exits as soon as the stop event is set.
      while (!stopEvent.WaitOne(waitTime))
      {
        if (!serverContext.Initialized)
        {
          // wait a bit for the server to start
          waitTime = 1000;
          continue;
        }

        try
        {
          var arpCache = GetArpCache();
          var hostNameToMac = new Dictionary<string, string>();
          var cams = this.serverContext.Recorder.ActiveCameras;
          // Camera numbers run from 1 to the array's upper bound while settings are indexed from
          // 0; with an upper bound of 16, camera 5 uses settings index 4 and registry key
          // Channel5.
          for(int i = 1; i <= cams.GetUpperBound(0); i++)
          {
            // Checked per camera so a stop request does not wait out a slow pass.
            if(stopEvent.WaitOne(0))
            {
              break;
            }
            var cam = this.serverContext.Settings.get_IPCameraSettings(i - 1);
            if(cam.bEnable == 0)
            {
              continue;
            }

            try
            {
              var hostname = cam.bstrAddress;
              // A non-IP address is resolved through DNS and its first address is looked up in the
              // ARP table. A resolution failure is only logged at debug level, and the SD and
              // plugin updates still run.
              if(!IPAddress.TryParse(cam.bstrAddress, out _))
              {
                hostname = Dns.GetHostEntry(cam.bstrAddress).AddressList[0].ToString();
              }

              if (arpCache.ContainsKey(hostname))
              {
                hostNameToMac[cam.bstrAddress] = arpCache[hostname];
              }
            }
            catch (Exception ex)
            {
              Log.Debug($"IPCameraDiagnostics: Failed to GetHostEntry: {ex}");
            }

            UpdateSDStatus(i, cam);
            UpdateCameraPluginInfo(i, cam);
          }

          lock (lockObject)
          {
            // The finished map replaces the old one whole, so readers never see one being built;
            // cameras not matched in this pass drop out.
            cameraHostNameToMac = hostNameToMac;
          }
        }
        catch(Exception ex)
        {
          Log.Error($"IPCameraDiagnostics: Error refreshing IP camera info: {ex}");
        }

        waitTime = 60000;  // 1 minute
      }

      Log.Information("IP Camera Diagnostics thread stopped");
    }

    private Dictionary<string,string> GetArpCache()
    {
      var result = new Dictionary<string, string>();

      using var p = new Process();
      p.StartInfo = new ProcessStartInfo("arp", "-a")
      {
        UseShellExecute = false,
        RedirectStandardOutput = true
      };
      p.Start();
      while (!p.StandardOutput.EndOfStream)
      {
        string line = p.StandardOutput.ReadLine();
        // Only dynamic entries with exactly three tokens (address, MAC and type) are kept, and the
        // MAC is stored upper-cased.
        if (line.Contains("dynamic"))
        {
          string[] splitLine = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
          if (splitLine.Length == 3)
          {
            result[splitLine[0]] = splitLine[1].ToUpper();
          }
        }
      }
      p.WaitForExit();
      return result;
    }

    private void UpdateSDStatus(int camera, ATLVIGILLib.tagIPCameraSettings camSettings)
    {
      try
      {
        if (camSettings.bEnable == 0)
        {
          return;
        }

        // -1 is written for all three values when the type is not ACM, HIK or Axis, when no
        // response comes back, when a field is missing or unparsable, or when the request throws.
        var totalSpace = -1;
        var freeSpace = -1;
        var sdStatus = -1;

        try
        {
          if (camSettings.nType == (int)ATLIPCAMERALib.EnumIPCameraType.eIPCAMERA_TYPE_ACM ||
              camSettings.nType == (int)ATLIPCAMERALib.EnumIPCameraType.eIPCAMERA_TYPE_HIK ||
              camSettings.nType == (int)ATLIPCAMERALib.EnumIPCameraType.eIPCAMERA_TYPE_AXIS)
          {
            var request = new Request { ServerCommand = eCommand.eCommandQueryIPCameraSDStatus };
            var res = NetworkUtil.SendRequest(request, camSettings.bstrAddress, 22801, 30000);
            if (res != null)
            {
              totalSpace = NoneExceptionConvert.ToInt32WithDefault(res.Field("DiskTotalSpace", ""), -1);
              freeSpace = NoneExceptionConvert.ToInt32WithDefault(res.Field("DiskFreeSpace", ""), -1);
              sdStatus = NoneExceptionConvert.ToInt32WithDefault(res.Field("SDStatus", ""), -1);
            }
          }
        }
        catch
        {
          Log.Warning($"IPCameraDiagnostics: Failed to retrive IP Camera disk health info (camera {camera}). The camera may not support this.");
        }

        string key = RegistryUtil.Subkey + "\\Channel" + camera;
        RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, key, "IPCameraDiskTotalSpace", totalSpace, RegistryUtil.DefaultView, false);
        RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, key, "IPCameraDiskFreeSpace", freeSpace, RegistryUtil.DefaultView, false);
        RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, key, "IPCameraSDStatus", sdStatus, RegistryUtil.DefaultView, false);
      }
      catch (Exception ex)
      {
        Log.Error($"IPCameraDiagnostics: Failed to cache IP Camera disk health info (camera {camera}). {ex}");
      }
    }

    private void UpdateCameraPluginInfo(int camera, ATLVIGILLib.tagIPCameraSettings camSettings)
    {
      var pluginNames = new List<string>();
      var pluginVersions = new List<string>();
      var pluginStatuses = new List<string>();

      try
      {
        // Only enabled Axis cameras are queried. For any other camera the empty lists are still
        // written, so the count becomes 0 and old plugin values are overwritten.
        if (camSettings.bEnable != 0)
        {
          if (camSettings.nType == (int)ATLIPCAMERALib.EnumIPCameraType.eIPCAMERA_TYPE_AXIS)
          {
            string url = "http://" + camSettings.bstrAddress + "/plugin_info_list.xml";
            using (var client = new WebClient())
            {
              string xml = client.DownloadString(url);
              XDocument xdoc = XDocument.Parse(xml);
              // Each plugin_info element adds one entry to all three lists, using an empty string
              // for a missing child, so the lists stay aligned by index.
              foreach (var pluginInfo in xdoc.Root.Elements("plugin_info"))
              {
                pluginNames.Add(pluginInfo.Element("name")?.Value ?? "");
                pluginVersions.Add(pluginInfo.Element("version")?.Value ?? "");
                pluginStatuses.Add(pluginInfo.Element("status")?.Value ?? "");
              }
            }
          }
        }
      }
      catch
      {
        // Partial results are dropped on any failure, so a count of 0 is stored rather than a
        // truncated list.
        pluginNames.Clear();
        pluginVersions.Clear();
        pluginStatuses.Clear();
        Log.Warning($"IPCameraDiagnostics: Failed to retrive IP Camera plugin info (camera {camera}). The camera may not support this.");
      }

      try
      {
        string key = RegistryUtil.Subkey + "\\Channel" + camera;
        RegistryUtil.WriteStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, key, "IPCameraPluginCount", pluginNames.Count.ToString(), RegistryUtil.DefaultView, false);
        // Names, versions and statuses are stored as newline-joined strings in matching order.
        RegistryUtil.WriteStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, key, "IPCameraPluginNames", string.Join("\n", pluginNames), RegistryUtil.DefaultView, false);
        RegistryUtil.WriteStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, key, "IPCameraPluginVersions", string.Join("\n", pluginVersions), RegistryUtil.DefaultView, false);
        RegistryUtil.WriteStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, key, "IPCameraPluginStatuses", string.Join("\n", pluginStatuses), RegistryUtil.DefaultView, false);
      }
      catch (Exception ex)
      {
        Log.Error($"IPCameraDiagnostics: Failed to cache IP Camera plugin info (camera {camera}). {ex}");
      }
    }
  }
}
