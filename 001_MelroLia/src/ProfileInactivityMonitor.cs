using System;
using System.Collections.Generic;
using System.Linq;

namespace MelroLia {
	/// <summary>
	/// Drives the periodic per-profile activity check. The host calls <see cref="RunIfDue"/> on its
	/// tick; every <see cref="CheckInterval"/> the monitor evaluates each profile's own rule
	/// (see <see cref="ProfileInactivityChecker"/>) against the log, notifies for each profile
	/// that is due, and records it.
	/// The clock, the loaders and the sender are injected. The <c>include</c> filter narrows which
	/// profiles are considered; by default every profile with general settings is considered.
	/// </summary>
	public sealed class ProfileInactivityMonitor {
		private readonly Func<DateTime> _utcNow;
		private readonly Func<IList<Profile>> _loadProfiles;
		private readonly Func<OptionsProcessing> _processing;
		private readonly Func<DateTime, IEnumerable<InvoiceFileInfo>> _logEntriesSince;
		private readonly Action<ProfileInactivityHit, int, int> _send;
		private readonly Action<IEnumerable<Profile>> _saveStatuses;
		private readonly Func<Profile, bool> _include;
		private readonly Action<string> _log;

		private DateTime _nextCheckUtc = DateTime.MinValue;

		public ProfileInactivityMonitor(Func<DateTime> utcNow, Func<IList<Profile>> loadProfiles, Func<OptionsProcessing> processing,
			Func<DateTime, IEnumerable<InvoiceFileInfo>> logEntriesSince, Action<ProfileInactivityHit, int, int> send,
			Action<IEnumerable<Profile>> saveStatuses, Func<Profile, bool> include = null, Action<string> log = null) {
			this._utcNow = utcNow ?? (() => DateTime.UtcNow);
			this._loadProfiles = loadProfiles;
			this._processing = processing;
			this._logEntriesSince = logEntriesSince;
			this._send = send;
			this._saveStatuses = saveStatuses;
			this._include = include;
			this._log = log;
		}

		/// <summary>How often the profile rules are checked (hourly).</summary>
		public static readonly TimeSpan CheckInterval = TimeSpan.FromHours(1);

		/// <summary>When the next profile rule check is due (UTC); <see cref="DateTime.MinValue"/> before the first one.</summary>
		public DateTime NextCheckUtc {
			get {
				return this._nextCheckUtc;
			}
		}

		/// <returns>The number of profiles notified this run (0 when not yet due).</returns>
		public int RunIfDue() {
			var utcNow = this._utcNow();
			if (utcNow < this.NextCheckUtc) {
				return 0;
			}

			// schedule the next hourly check up front; it is only pulled in below when a
			// pending grace window ends sooner
			this.SetNextCheckUtc(utcNow + ProfileInactivityMonitor.CheckInterval);

			var processing = this._processing?.Invoke();
			var profiles = this._loadProfiles?.Invoke() ?? new List<Profile>();
			// only the included profiles are considered; the rest are left untouched
			var configured = profiles.Where(e => e?.General != null && (this._include == null || this._include(e))).ToList();
			// a pending grace window ending within this check interval brings the next check forward
			var gracePendingUtc = ProfileInactivityChecker.GetEarliestPendingGraceEndUtc(configured, processing, utcNow);
			if (gracePendingUtc != null && gracePendingUtc.Value < this.NextCheckUtc) {
				this.SetNextCheckUtc(gracePendingUtc.Value);
			}
			var due = ProfileInactivityChecker.FindDue(configured, processing, utcNow);
			if (due.Count == 0) {
				return 0;
			}

			// one log read covering the earliest pending date; each profile counts from its own date
			List<InvoiceFileInfo> entries = null;
			try {
				entries = this._logEntriesSince?.Invoke(due.Min(e => e.SinceUtc))?.ToList();
			} catch (Exception ex) {
				ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
			}

			var notified = 0;
			try {
				foreach (var hit in due) {
					try {
						var unprocessed = 0;
						var total = 0;
						if (entries != null) {
							ProfileInactivityChecker.CountUnprocessedFiles(hit.Profile, entries, hit.SinceUtc, out unprocessed, out total);
						}

						this._send(hit, unprocessed, total);
						var status = hit.Profile.Status;
						if (status == null) {
							status = new ProfileStatus() {ProfileId = hit.Profile.General.Id};
							hit.Profile.Status = status;
						}

						hit.Profile.Status.LastInactivityNotificationTime = utcNow;
						notified++;
						this._log?.Invoke($"Profile ({hit.Days} Tage kein Import, Export) '{hit.Profile.General.Name}' dünner als gewünscht ... {unprocessed} von {total} Dateien (seit {hit.SinceUtc.ToLocalTime()}) nicht verarbeitet");
					} catch (Exception ex) {
						ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
						this._log?.Invoke($"ProfileSyncHosting.RunProfileInactivityMonitor(): {hit.Profile.General.Name} ... {(ex.InnerException ?? ex).Message}");
					}
				}
			} finally {
				if (notified > 0) {
					// persisted once any profile was notified
					this._saveStatuses?.Invoke(profiles);
				}
			}

			return notified;
		}

		private void SetNextCheckUtc(DateTime value) {
			this._nextCheckUtc = value;
		}
	}
}
