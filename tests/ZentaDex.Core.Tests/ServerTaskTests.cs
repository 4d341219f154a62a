using System.Reflection;
using Vigil.PInvoke;
using ZentaDex.Core.ServerTasks;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.Tests;

[Collection("Server")]
public class ServerTaskTests
{
    const string Dvr = @"Software\ZENLELIX Tech\Vigil DVR";

    static readonly FieldInfo lastRun = typeof(IntervalTask).GetField("lastRun", BindingFlags.NonPublic | BindingFlags.Instance)!;

    /// <summary>
    /// Initialize creates one of every ServerTasks class, and the update loop's Update runs each one that is due
    /// without throwing on this machine; the switches are on so that each Run goes past its first check.
    /// </summary>
    [Fact]
    public void UpdateRunsEveryServerTask()
    {
        var context = new ZentaDexContext();
        context.Initialize();
        try
        {
            Switches(context.Settings, true);
            var tasks = (List<IntervalTask>)typeof(ZentaDexContext).GetField("intervalTasks", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(context)!;
            var taskTypes = typeof(IntervalTask).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(IntervalTask)) && !t.IsAbstract);
            Assert.Equal(taskTypes.Select(t => t.Name).Order(), tasks.Select(t => t.GetType().Name).Order());

            // Two passes: the scheduled reboot is triggered in the first and carried out (skipped for a development path) in the second.
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (IntervalTask task in tasks)
                    lastRun.SetValue(task, DateTime.MinValue);
                context.Update();
                Assert.All(tasks, task => Assert.NotEqual(DateTime.MinValue, (DateTime)lastRun.GetValue(task)!));
            }
        }
        finally
        {
            Switches(context.Settings, false);
            context.StopCapture();
            context.Terminate();
        }
    }

    /// <summary>Run comes once the interval has passed since the last run, the first one interval after construction.</summary>
    [Fact]
    public void TaskRunsOncePerInterval()
    {
        var task = new CountingTask(TimeSpan.FromMilliseconds(300));
        task.Update();
        Assert.Equal(0, task.Runs);
        Assert.InRange(task.TimeToNextRun, TimeSpan.FromMilliseconds(1), TimeSpan.FromMilliseconds(300));

        Thread.Sleep(350);
        task.Update();
        task.Update();
        Assert.Equal(1, task.Runs);
        Assert.True(task.TimeToNextRun > TimeSpan.Zero);
    }

    sealed class CountingTask(TimeSpan interval) : IntervalTask(interval)
    {
        public int Runs;

        protected override void Run() => Runs++;
    }

    static void Switches(ATLVIGILLib.Settings settings, bool on)
    {
        RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, Dvr, "HardDriveTemperatureCheckEnabled", on);
        RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, Dvr + @"\ArchiveSchedule", "Enabled", on);
        RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, Dvr + @"\ArchiveSchedule", "NextExport", "2000-01-01");
        RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, Dvr + @"\ArchiveSchedule", "ArchiveLauncher", "true");
        RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, Dvr + @"\EmployeeExceptions", "Enabled", on);
        RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, Dvr + @"\EmployeeExceptions", "Recipients", "a@example.com");
        RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, Dvr + @"\EmployeeExceptions", "NextSend", "2000-01-01 00:00:00");
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, Dvr, "RebootMaxRandomIntervalMinutes", 0);
        RegistryUtil.WriteBoolValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, @"Software\ZenleBex\Vigil DVR", "NetTimeSyncEnabled", on);
        RegistryUtil.WriteStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, @"Software\ZenleBex\Vigil DVR", "NetTimeServer", "localhost");
        // A development path makes RebootSystem skip the reboot itself.
        RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, @"Software\ZenleBex\Vigil DVR", "DevelopmentAppPath", on ? "/nonexistent" : "");
        settings.Watchdog = on;
        settings.StallResetEnabled = on;
        settings.RebootEnabled = on;
        settings.RebootPeriod = 0;
        settings.AutoRestartPTZ[0] = on;
        settings.AutoRestartPTZPatternOrPresetName[0] = "1";
    }
}
