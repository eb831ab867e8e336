using System.Diagnostics;

namespace PrisaRel;

/// <summary>
/// Beobachtet den Starter-Prozess: <c>IsGone()</c> ist <c>true</c>, sobald dieser nicht mehr
/// wie zu Beginn ist — beendet ODER durch Wiederverwendung der Prozess-ID ersetzt.
/// Gestartet ohne Eltern-PID (oder mit vereitelter), ist die Beobachtung wirkungslos.
/// </summary>
public sealed class ParentWatch
{
    private readonly int _pid;
    private readonly DateTime _startedUtc;
    private readonly bool _known;
    private readonly bool _starterAlreadyGone;

    public ParentWatch(int parentProcessId)
    {
        _pid = parentProcessId;
        if (parentProcessId <= 0)
            return; // keine Eltern-PID gegeben — nichts zu beobachten

        try
        {
            using var p = Process.GetProcessById(parentProcessId);
            _startedUtc = p.StartTime.ToUniversalTime();
            _known = true;
        }
        catch (ArgumentException)
        {
            _starterAlreadyGone = true;   // war weg — noch vor Beginn der Beobachtung
            _known = true;
        }
        catch
        {
            _known = false;               // unbestätigt — lieber nicht behaupten
        }
    }

    /// <summary>true, wenn der Starter-Prozess zu Beginn bestimmt werden konnte.</summary>
    public bool Active => _known;

    /// <summary>
    /// Returns false whenever the starter could not be determined, so an inactive watch never
    /// reports the starter as gone.
    /// </summary>
    public bool IsGone()
    {
        if (!Active) return false;
        if (_starterAlreadyGone) return true;

        try
        {
            using var p = Process.GetProcessById(_pid);
            if (p.HasExited) return true;

            // Dieselbe ID, aber ein anderer Prozess?
            var drift = Math.Abs((p.StartTime.ToUniversalTime() - _startedUtc).TotalSeconds);
            // A start time more than 2 seconds off the one captured at construction counts as a
            // different process that reuses the same ID.
            return drift > 2;
        }
        catch (ArgumentException)
        {
            // No process with this ID exists any more.
            return true;
        }
        catch
        {
            // Other failures, such as denied access, leave the state unconfirmed, so the starter
            // is not reported as gone.
            return false;
        }
    }
}
