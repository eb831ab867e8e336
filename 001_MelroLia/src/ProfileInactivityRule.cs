using Newtonsoft.Json;

namespace MelroLia {
	/// <summary>
	/// Profile inactivity rule: highlight and/or notify for profiles with no activity for at least
	/// <see cref="Days"/>, with the notification recipients in <see cref="Recipients"/>.
	/// </summary>
	public sealed class ProfileInactivityRule {
		public ProfileInactivityRule() {
		}

		public bool HighlightEnabled {
			get;
			init;
		}

		public bool NotifyEnabled {
			get;
			init;
		}

		/// <summary>
		/// Inactivity threshold in whole days; the rule covers profiles idle for this many days or
		/// more.
		/// </summary>
		public int Days {
			get;
			init;
		}

		/// <summary>
		/// Defaults to an empty string rather than null when an initializer leaves it unset.
		/// </summary>
		public string Recipients {
			get;
			init;
		} = string.Empty;
	}

	/// <summary>
	/// Immutable presentation row describing a profile's inactivity.
	/// </summary>
	public sealed class ProfileInactivityRow {
		public ProfileInactivityRow() {
		}

		public int ProfileId {
			get;
			init;
		}

		public string Name {
			get;
			init;
		} = string.Empty;

		public int DaysSince {
			get;
			init;
		}

		public int PeriodDays {
			get;
			init;
		}

		public string LastMatchText {
			get;
			init;
		} = string.Empty;
	}
}
