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

        Assert.Equal(ProcessorWatchdog.Trigger.HeartbeatTimeout, ProcessorWatchdog.Evaluate(1, true, DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow, DateTime.UtcNow, 120, 600, out int elapsed));
        Assert.InRange(elapsed, 299, 301);
    }
}
