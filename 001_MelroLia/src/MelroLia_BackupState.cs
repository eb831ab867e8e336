using System;

namespace MelroLia
{
	/// <summary>
	/// Persists points in time of backup-relevant events across sessions: LastProfileChangeUtc
	/// makes changes that happened after the last backup detectable even after an application
	/// restart, and LastAutoBackupUtc records when the last automatic backup was created.
	/// </summary>
	public class BackupState
	{
		/// <summary>
		/// MinValue means "never". It makes the hourly check due at once, and any recorded profile
		/// change counts as newer.
		/// </summary>
		private DateTime lastAutoBackupUtc = DateTime.MinValue;
		private DateTime lastProfileChangeUtc = DateTime.MinValue;

		public DateTime LastAutoBackupUtc
		{
			get { return this.lastAutoBackupUtc; }
			set { this.lastAutoBackupUtc = value; }
		}

		public DateTime LastProfileChangeUtc
		{
			get { return this.lastProfileChangeUtc; }
			set { this.lastProfileChangeUtc = value; }
		}

		public static BackupState Load()
		{
			Serializer serializer = new Serializer(AppData.GetAppDataPath("BackupState.json"));
			serializer.Load(out BackupState loadedState);
			// A null result from the serializer falls back to a fresh state with both times at
			// MinValue.
			return loadedState ?? new BackupState();
		}

		public void Save()
		{
			Serializer serializer = new Serializer(AppData.GetAppDataPath("BackupState.json"));
			// The save result is ignored, so a failed write only loses the stored times.
			serializer.TrySave(this, out string _);
		}
	}
}
