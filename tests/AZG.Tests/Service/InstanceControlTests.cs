using MelroLia;
using Xunit;

namespace AZG.Tests.Service;

[Collection("Service")]
public class InstanceControlTests(ServiceRoot env)
{
    [Fact]
    public void SecondInstance_WaitsForTheProcessingLock_OfItsDataFolder()
    {
        string name = ProcessingSingleInstanceLock.GetMutexNameForDataDirectory(env.AppData);
        Assert.Equal(name, ProcessingSingleInstanceLock.CurrentDataFolderMutexName);
        bool OtherInstanceAcquires()
        {
            bool acquired = false;
            var thread = new Thread(() => { using var other = ProcessingSingleInstanceLock.TryAcquire(out acquired, out _); });
            thread.Start();
            thread.Join();
            return acquired;
        }

        using (ProcessingSingleInstanceLock first = ProcessingSingleInstanceLock.TryAcquire(out bool acquired, out bool failedOpen))
        {
            Assert.True(acquired && first.IsHeld && !failedOpen, first.AcquireDetail);
            Assert.False(OtherInstanceAcquires());
            Assert.True(ProcessingSingleInstanceLock.GetIsProcessingElsewhere(out _));
        }
        Assert.True(OtherInstanceAcquires());

        string setup = "AXP2Setup_" + Guid.NewGuid().ToString("N");
        using (GuiSingleInstance.TryAcquire(setup, out GuiSingleInstance? gui) == GuiSingleInstance.Outcome.Acquired ? gui : null)
            Assert.Equal(GuiSingleInstance.Outcome.AlreadyRunning, GuiSingleInstance.TryAcquire(setup, out _));
        Assert.Equal(GuiSingleInstance.Outcome.Acquired, GuiSingleInstance.TryAcquire(setup, out GuiSingleInstance? again));
        again!.Dispose();

        Assert.Equal(ProcessorWatchdog.Trigger.HeartbeatTimeout, ProcessorWatchdog.Evaluate(1, true, DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow, DateTime.UtcNow, 120, 600, out int elapsed));
        Assert.InRange(elapsed, 299, 301);
    }

    [Fact]
    public void ProcessingWindow_OpensOnItsWeekdaysFromNineToFive()
    {
        var window = new OptionsProcessing { LimitProcessingWindow = true, ProcessWeekdays = { DayOfWeek.Monday, DayOfWeek.Friday } };
        DateTime monday = new DateTime(2026, 3, 2);
        Assert.Equal(new[] { true, true, false, false, false },
            new[] { monday.AddHours(9), monday.AddDays(4).AddHours(16.9), monday.AddHours(17), monday.AddHours(8.9), monday.AddDays(1).AddHours(10) }
                .Select(now => ProcessingWindow.IsWithinProcessingWindow(window, now)));
        window.LimitProcessingWindow = false;
        Assert.True(ProcessingWindow.IsWithinProcessingWindow(window, monday.AddDays(5).AddHours(23)));
    }

    [Fact]
    public void ProcessorService_IsFoundByItsProgramPath_AndOneBesideItUnderAnotherNameIsFlagged()
    {
        const string exe = "/opt/azg/AZGProcessor";
        var services = new[] { ("AXPProcessor", "\"/opt/azg/AXPProcessor\" -service", 2), ("AZGProcessor", exe + " -service", 3), ("Fremd", "/opt/other/AZGProcessor", 2) };

        Assert.Equal(new[] { ("AXPProcessor", ProcessorServiceConfigState.WrongExecutable), ("AZGProcessor", ProcessorServiceConfigState.Ok) },
            ProcessorServiceLocator.MatchAllForInstallation(services, exe).Select(s => (s.ServiceName, s.ConfigState)));
        ProcessorServiceInfo found = ProcessorServiceLocator.MatchIncludingMisconfigured(services, exe);
        Assert.Equal(("AZGProcessor", ProcessorServiceStartMode.Manual), (found.ServiceName, found.StartMode));
        Assert.Equal(ProcessorServiceConfigState.WrongExecutable, ProcessorServiceLocator.MatchIncludingMisconfigured(services[..1], exe).ConfigState);
        Assert.Null(ProcessorServiceLocator.Match(services[2..], exe));
    }

    [Fact]
    public void Shutdown_IsSignalledToTheRegisteredModules()
    {
        var notified = new List<object?>();
        ShutdownWatcher.Instance.OnShuttingDown += (sender, _) => notified.Add(sender);
        ShutdownWatcher.Instance.SignalShutDownToCurrentProcess();
        Assert.True(ShutdownWatcher.Instance.IsShuttingDown);
        Assert.Same(ShutdownWatcher.Instance, Assert.Single(notified));
    }
}

public class UpdateCheckTests
{
    [Fact]
    public async Task NewerVersionOnTheUpdateServer_IsReported()
    {
        var server = new System.Net.HttpListener();
        int port = new Random().Next(20000, 40000);
        server.Prefixes.Add($"http://127.0.0.1:{port}/");
        server.Start();
        _ = Task.Run(async () =>
        {
            var context = await server.GetContextAsync();
            byte[] csv = System.Text.Encoding.UTF8.GetBytes("Andere Software;9.9.9\r\n" + AppData.AppNamePlusVersion + ";99.1.0\r\n");
            await context.Response.OutputStream.WriteAsync(csv);
            context.Response.Close();
        });
        Environment.SetEnvironmentVariable(UpdateManager.UpdateListOverrideEnvVar, $"http://127.0.0.1:{port}/versions.csv");
        try
        {
            string? available = null;
            var manager = new UpdateManager();
            manager.OnUpdateAvailable += version => available = version;
            await manager.CheckForUpdateAsync();
            Assert.Equal("99.1.0", available);
        }
        finally
        {
            Environment.SetEnvironmentVariable(UpdateManager.UpdateListOverrideEnvVar, null);
            server.Stop();
        }
    }
}
