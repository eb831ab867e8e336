using System;
using Microsoft.Win32;

namespace MelroLia
{
    public class ShutdownWatcher
    {
        public ShutdownWatcher()
        {
            // Erst durch Instanzierung der Klasse wird der Eventhandler auch angemeldet
            if (!OperatingSystem.IsWindows()) return; // SystemEvents (session end) exist only on Windows
            SystemEvents.SessionEnding += SystemEvents_SessionEnding;
            SystemEvents.SessionEnded += SystemEvents_SessionEnded;
        }

        public static readonly ShutdownWatcher Instance = new ShutdownWatcher(); //wird durch den Aufruf der Eigenschaft Instance implizit erzeugt
        public bool IsShuttingDown { get; private set; }
        public EventHandler? OnShuttingDown { get; set; }

        ~ShutdownWatcher()
        {
            // Nicht vergessen, den Eventhandler ordentlich abzumelden, sonst gibt es Speicherlöcher
            if (!OperatingSystem.IsWindows()) return;
            SystemEvents.SessionEnding -= SystemEvents_SessionEnding;
            SystemEvents.SessionEnded -= SystemEvents_SessionEnded;
        }

        private void SystemEvents_SessionEnding(object? sender, SessionEndingEventArgs e)
        {
            OnSystemEventShuttingDown(sender, e);
        }

        private void SystemEvents_SessionEnded(object? sender, SessionEndedEventArgs e)
        {
            OnSystemEventShuttingDown(sender, e);
        }

        // Behandler für Shutdown fängt Events von SystemEvents und vom aktuellen Prozess ab
        private void OnSystemEventShuttingDown(object? sender, EventArgs e)
        {
            //Events rund um Beendigung der Anwendung können mehrfach von mehreren Stellen aufgerufen werden (wenn OnShuttingDown hier bei jedem Aufruf dann aufgerufen wird)
            if (IsShuttingDown)
                return;

            IsShuttingDown = true;
            OnShuttingDown?.Invoke(sender, e);
        }

        // Benachrichtigt alle registrierten Module, wenn sich die Anwendung selbst beendet
        public void SignalShutDownToCurrentProcess()
        {
            IsShuttingDown = true;
            OnShuttingDown?.Invoke(this, EventArgs.Empty);
        }
    }
}
