using System;

namespace MelroLia
{
    // Tracks whether the full "processing malfunction" alarm should fire, supports repeat
    // notifications while the malfunction persists, and reports recovery once processing
    // succeeds again.
    public class MalfunctionAlarmTracker
    {
        public enum Transition
        {
            // No full alarm should go out this cycle.
            None,
            // Send the full alarm. May be a new event or a repeated reminder.
            Notify,
            // Processing recovered while a malfunction alarm was active.
            Recovered
        }

        private bool _inMalfunctionState;
        private bool _lastNotificationWasRepeat;
        /// <summary>
        /// MinValue marks that no full alarm has gone out since the last recovery.
        /// </summary>
        private DateTime _lastNotifyUtc = DateTime.MinValue;

        public bool IsInMalfunctionState
        {
            get { return _inMalfunctionState; }
        }

        // True when the most recent Notify transition was a repeat reminder while the
        // malfunction persisted, rather than the initial notice. False whenever there has
        // been no Notify yet or after recovery.
        public bool IsRepeatedNotification
        {
            get { return _lastNotificationWasRepeat; }
        }

        // resendMinutes: repeat interval in minutes. Values below 1 minute fall back to
        // 1 minute to avoid a tight notification loop.
        public Transition Update(bool anyStillstand, DateTime nowUtc, int resendMinutes)
        {
            if (!anyStillstand)
            {
                // Recovered is reported only once, on the first cycle without stillstand after an
                // alarm. Later clean cycles return None.
                if (_inMalfunctionState)
                {
                    _inMalfunctionState = false;
                    // Reset so the next malfunction starts as an initial detection, not a repeat.
                    _lastNotifyUtc = DateTime.MinValue;
                    SetRepeatedNotificationFlag(false);
                    return Transition.Recovered;
                }

                return Transition.None;
            }

            // While the malfunction persists, the full alarm only goes out again once the
            // repeat interval since the last full notification has elapsed.
            bool isInitialDetection = !_inMalfunctionState;
            // The interval counts from the last Notify, not from first detection. With
            // resendMinutes 0 and Notify at 10:00, the next repeat is due at 10:01 at the
            // earliest.
            bool isDueRepeat = _inMalfunctionState && (nowUtc - _lastNotifyUtc).TotalMinutes >= Math.Max(1, resendMinutes);
            if (!isInitialDetection && !isDueRepeat)
            {
                return Transition.None;
            }

            // isInitialDetection was captured before this assignment, so the repeat flag reflects
            // the state before this cycle.
            _inMalfunctionState = true;
            _lastNotifyUtc = nowUtc;
            SetRepeatedNotificationFlag(!isInitialDetection);
            return Transition.Notify;
        }

        private void SetRepeatedNotificationFlag(bool isRepeat)
        {
            _lastNotificationWasRepeat = isRepeat;
        }
    }
}
