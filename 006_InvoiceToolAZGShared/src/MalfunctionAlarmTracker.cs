/*
 * Tracks whether a stillstand is active and, on each update, decides whether to send a first
 * alarm, a repeated alarm once the resend interval has passed, or a recovery notice.
 */
using System;

namespace PrisaRel;
public sealed class MalfunctionAlarmTracker
{
    public MalfunctionAlarmTracker()
    {
    }

    private bool _inMalfunction;

    public bool IsInMalfunctionState
    {
        get
        {
            return _inMalfunction;
        }
    }

    private DateTime _lastNotifyUtc = DateTime.MinValue;

    public Transition Update(bool anyStillstand, DateTime nowUtc, int resendMinutes)
    {
        if (!anyStillstand)
        {
            if (!_inMalfunction)
            {
                return Transition.None;
            }
            _inMalfunction = false;
            _lastNotifyUtc = DateTime.MinValue;
            return Transition.Recovered;
        }
        bool firstNotice = !_inMalfunction;
        // The interval is clamped to at least one minute. For example, resendMinutes 0 with the
        // last notice 90 seconds ago gives 1.5 >= 1, so the result is Notify.
        bool resendDue = _inMalfunction && (nowUtc - _lastNotifyUtc).TotalMinutes >= Math.Max(1, resendMinutes);
        if (!firstNotice && !resendDue)
        {
            return Transition.None;
        }
        _inMalfunction = true;
        _lastNotifyUtc = nowUtc;
        return Transition.Notify;
    }

    public enum Transition
    {
        None,

        Notify,

        Recovered
    }
}
