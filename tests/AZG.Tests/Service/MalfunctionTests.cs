using MelroLia;
using Xunit;

namespace AZG.Tests.Service;

public class MalfunctionTests
{
    [Fact]
    public void Alarm_IsRaisedAfterTheStillStandTime_RepeatedAndCleared()
    {
        var tracker = new MalfunctionAlarmTracker();
        DateTime lastTick = new DateTime(2026, 3, 2, 8, 0, 0, DateTimeKind.Utc);
        MalfunctionAlarmTracker.Transition At(int minutes, DateTime tick) =>
            tracker.Update(MalfunctionStillstandDetector.Evaluate(lastTick.AddMinutes(minutes), tick, tick, 10).AnyStillstand, lastTick.AddMinutes(minutes), 30);

        Assert.Equal(MalfunctionAlarmTracker.Transition.None, At(9, lastTick));
        Assert.Equal(MalfunctionAlarmTracker.Transition.Notify, At(10, lastTick));
        Assert.Equal(MalfunctionAlarmTracker.Transition.None, At(30, lastTick));
        Assert.Equal(MalfunctionAlarmTracker.Transition.Notify, At(40, lastTick));
        Assert.True(tracker.IsRepeatedNotification);
        Assert.Equal(MalfunctionAlarmTracker.Transition.Recovered, At(41, lastTick.AddMinutes(41)));
        Assert.False(tracker.IsInMalfunctionState);
        Assert.Contains("keine Dateien mehr verarbeitet", MalfunctionNotifier.GetStillstandMessage(lastTick));
    }
}
