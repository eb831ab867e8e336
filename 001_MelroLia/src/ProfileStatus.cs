/*
 * Stores a profile's persisted timestamps and catch-up range, and formats them as display text,
 * with DateTime.MinValue marking a time that was never set.
 */
using System;
using System.Globalization;

namespace MelroLia {
	public class ProfileStatus {
		public int ProfileId {
			get;
			set;
		}

		public DateTime LastApplicationTime {
			get;
			set;
		} = DateTime.MinValue;

		public DateTime LastCaughtUpTime {
			get;
			set;
		} = DateTime.MinValue;

		/// <summary>
		/// These two bounds are the defaults of CaughtUpFrom and CaughtUpTo and stand for an
		/// unbounded range; GetLastCaughtUpTime tells them apart by equality only.
		/// </summary>
		public static DateTime cUnlimitedCaughtUpFrom = DateTime.MinValue;

		public static DateTime cUnlimitedCaughtUpTo = DateTime.MaxValue;

		public DateTime CaughtUpFrom {
			get;
			set;
		} = ProfileStatus.cUnlimitedCaughtUpFrom;

		public DateTime CaughtUpTo {
			get;
			set;
		} = ProfileStatus.cUnlimitedCaughtUpTo;

		public DateTime LastCatchUpMatchInvoiceDate {
			get;
			set;
		} = DateTime.MinValue;

		/// <summary>
		/// When the last inactivity notification was recorded for the profile (UTC), or
		/// <see cref="DateTime.MinValue"/> if there was none. Set by
		/// <see cref="ProfileInactivityMonitor"/>.
		/// </summary>
		public DateTime LastInactivityNotificationTime {
			get;
			set;
		} = DateTime.MinValue;

		public string GetLastApplicationTime(CultureInfo originalCultureInfo) {
			// A never-set time yields empty text rather than a formatted MinValue.
			if (this.LastApplicationTime == DateTime.MinValue) {
				return "";
			}

			return TimeHelper.ToLocal(this.LastApplicationTime).ToString(originalCultureInfo);
		}

		public string GetLastCaughtUpTime(CultureInfo originalCultureInfo) {
			// The text stays empty when LastCaughtUpTime is unset or when exactly one bound is
			// unlimited, since neither branch below matches that mix.
			var text = "";
			if (this.LastCaughtUpTime != DateTime.MinValue && this.CaughtUpFrom != ProfileStatus.cUnlimitedCaughtUpFrom && this.CaughtUpTo != ProfileStatus.cUnlimitedCaughtUpTo) {
				// The range bounds are formatted as stored, without the local-time conversion
				// applied to LastCaughtUpTime.
				text = $"{TimeHelper.ToLocal(this.LastCaughtUpTime).ToString(originalCultureInfo)}[{this.CaughtUpFrom.ToString("yyyyMMdd_HHmmss", originalCultureInfo)} bis {this.CaughtUpTo.ToString("yyyyMMdd_HHmmss", originalCultureInfo)}]";
				return text;
			}

			if (this.LastCaughtUpTime != DateTime.MinValue && this.CaughtUpFrom == ProfileStatus.cUnlimitedCaughtUpFrom && this.CaughtUpTo == ProfileStatus.cUnlimitedCaughtUpTo) {
				text = TimeHelper.ToLocal(this.LastCaughtUpTime).ToString(originalCultureInfo) + "[" + SharedGlobalStrings.Unbegrenzt + "]";
			}

			return text;
		}
	}
}
