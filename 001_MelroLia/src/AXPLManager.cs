/*
 * Holds one process-wide license manager built on LManager4. The first access to Instance
 * constructs it, registers the product ID sets and release date, and reads license files from the
 * app data folder, discarding any error. The constructor points the base OnFileRead hook at
 * OnLicenseFileRead, which passes the event's key to RejectExcludedKeys. ReadLicenseFilesAndNotify
 * rereads the files and then raises LicenseChanged. The remaining members answer demo-mode
 * questions: whether use is still allowed within 30 days, how many days remain, and whether adding
 * profiles stays within the two-profile demo limit.
 */
using System;
using System.Collections.Generic;
using Decryption.Version4;

namespace MelroLia
{
    public class AXPLManager : LManager4
    {
        private static AXPLManager? _instance;
        private static readonly object _instanceLock = new object();

		// Named constant for the longer "demo" period
		// when usage profiles are restricted in
		// number to 2.
		public const int DemoMaxProfiles = 2;

		/// <summary>
		/// Singleton instance of AXPLManager
		/// Creates the instance and reads any license
		/// files from the standard app data
		/// folder for this product.
		/// </summary>
		public static AXPLManager Instance
        {
            get
            {
                // The unlocked check keeps later reads cheap. The check repeated inside the lock
                // stops a second manager being built when two threads both saw null and one was
                // waiting on the lock.
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            var manager = new AXPLManager();
                            try
                            {
                                // The final argument requests no forced server refresh on first
                                // creation.
                                manager.ReadLicenseFiles(AppData.GetAppDataDirectory(), false);
							}
                            catch
                            {
                                // do not allow this to throw;
                                // the caller does not 
                                // have access to the
                                // singleton, so will not
                                // be able to respond, e.g.
                                // ExcelDataManager.
                            }
		                    // The manager is published even if reading failed, so later accesses
		                    // return it without retrying the read.
		                    _instance = manager;
                        }
                    }
                }

                return _instance;
            }
        }

        public event EventHandler? LicenseChanged;

        public void ReadLicenseFilesAndNotify(string folderPath, bool forceServerRefresh = false)
        {
            ReadLicenseFiles(folderPath, forceServerRefresh);
	        // The event fires only after the reread has finished, so subscribers see the new
	        // license state; with no subscribers the null-conditional call does nothing.
	        LicenseChanged?.Invoke(this, EventArgs.Empty);
        }

        static AXPLManager()
        {
            // Runs once, before any instance exists, and installs the static callback for failed
            // server calls. It writes each failure to ErrorLog and swallows errors from the
            // logging itself.
            OnServerCallFailed = (exception, message) =>
            {
                try
                {
                    ErrorLog.Instance.Add(new ErrorLogItem(exception, "OnServerCallFailed: " + message));
                }
                catch
                {
                    // do not allow this to throw
                }
            };
        }

        public AXPLManager()
        {
			// Product IDs recognised by this product.
			FullIdInfo.PID_Demo_30_Days = new string[] { "PID_DEMO_30_DAYS_PLACEHOLDER" };
			FullIdInfo.PID_Users1_Years1 = new string[] { "PID_USERS1_YEARS1_PLACEHOLDER" };
			FullIdInfo.PID_Users1_Years3 = new string[] { "PID_USERS1_YEARS3_PLACEHOLDER" };
			FullIdInfo.PID_Users_1_Lifetime = new string[] { "PID_USERS1_LIFETIME_PLACEHOLDER" };
			FullIdInfo.PID_Users5_Years1 = new string[] { "PID_USERS5_YEARS1_PLACEHOLDER" };
			FullIdInfo.PID_Users5_Years3 = new string[] { "PID_USERS5_YEARS3_PLACEHOLDER" };
			FullIdInfo.PID_Users_5_Lifetime = new string[] { "PID_USERS5_LIFETIME_PLACEHOLDER" };
			FullIdInfo.PID_Users10_Years1 = new string[] { "PID_USERS10_YEARS1_PLACEHOLDER" };
			FullIdInfo.PID_Users10_Years3 = new string[] { "PID_USERS10_YEARS3_PLACEHOLDER" };
			FullIdInfo.PID_Users_10_Lifetime = new string[] { "PID_USERS10_LIFETIME_PLACEHOLDER" };
			FullIdInfo.PID_Users25_Years1 = new string[] { "PID_USERS25_YEARS1_PLACEHOLDER" };
			FullIdInfo.PID_Users25_Years3 = new string[] { "PID_USERS25_YEARS3_PLACEHOLDER" };
			FullIdInfo.PID_Users_25_Lifetime = new string[] { "PID_USERS25_LIFETIME_PLACEHOLDER" };
			FullIdInfo.PID_Users100_Years1 = new string[] { "PID_USERS100_YEARS1_PLACEHOLDER" };
			FullIdInfo.PID_Users100_Years3 = new string[] { "PID_USERS100_YEARS3_PLACEHOLDER" };
			FullIdInfo.PID_Users_100_Lifetime = new string[] { "PID_USERS100_LIFETIME_PLACEHOLDER" };
			FullIdInfo.PID_Site_Years1 = new string[] { "PID_SITE_YEARS1_PLACEHOLDER" };
			FullIdInfo.PID_Site_Years3 = new string[] { "PID_SITE_YEARS3_PLACEHOLDER" };
			FullIdInfo.PID_Site_Lifetime = new string[] { "PID_SITE_LIFETIME_PLACEHOLDER" };
			FullIdInfo.PID_Enterprise_Years1 = new string[] { "PID_ENTERPRISE_YEARS1_PLACEHOLDER" };
			FullIdInfo.PID_Enterprise_Years3 = new string[] { "PID_ENTERPRISE_YEARS3_PLACEHOLDER" };
			FullIdInfo.PID_Enterprise_Lifetime = new string[] { "PID_ENTERPRISE_LIFETIME_PLACEHOLDER" };
			FullIdInfo.PID_UsersC_Years1 = new string[] { "PID_USERSC_YEARS1_PLACEHOLDER" };
			FullIdInfo.PID_UsersC_Years3 = new string[] { "PID_USERSC_YEARS3_PLACEHOLDER" };
			FullIdInfo.PID_UsersC_Lifetime = new string[] { "PID_USERSC_LIFETIME_PLACEHOLDER" };

			ReleaseDate = new DateTime(2024, 7, 10);

	        // From here on, each key reported through OnFileRead is checked against the excluded
	        // prefixes.
	        OnFileRead = OnLicenseFileRead;
        }

		/// <summary>
		/// Rejects a valid license key that starts with
		/// any of the listed (encrypted) key prefixes.
		/// </summary>
		private void RejectExcludedKeys(string key)
        {
            // Only a license currently marked valid can be rejected; an invalid one is left as it
            // is.
            if (!Valid)
                return;
            foreach (var encryptedPrefix in new List<string>())
            {
                var prefix = Decryption.Cryptography.DecryptFromByteArray(Decryption.Cryptography.GetBytesFromHexString(encryptedPrefix), "PREFIX_KEY_PLACEHOLDER");
                if (key.StartsWith(prefix))
                {
                    // The first matching prefix marks the license invalid, records the reason and
                    // stops the search.
                    Valid = false;
                    LastRejectReason = LicenseRejectReason.InvocationError;
                    return;
                }
            }
        }

        private void OnLicenseFileRead(object sender, StringEventArgs e)
        {
            RejectExcludedKeys(e.Key);
        }

		protected override string GetClientUsageIdentifier()
		{
			return AppData.AppNamePlusVersion;
		}


		public bool IsValidOrInDemoPeriod(string appName, DateTime alternativeDate)
        {
	        if (Valid)
		        return true;
	        try
	        {
		        var daysUsed = GetDaysUsed(appName, alternativeDate);
		        // For example, 29 days used still counts as demo (true), while 30 does not. Any
		        // exception from GetDaysUsed counts as not allowed.
		        return daysUsed < 30;
	        }
	        catch
	        {
		        return false;
	        }
        }

        public int DemoDaysRemaining(string appName, DateTime alternativeDate)
        {
            if (Valid)
            {
                // A valid temporary license counts its 30 days from the purchase date, with a
                // floor of 1. For example, a purchase 35 days ago gives 30 − 35 = −5, which
                // becomes 1. Other licenses fall through to the usage-based count.
                if (FullLInfo?.LType == PIDType.TEMPORARY)
                    return Math.Max(1, 30 - (DateTime.Today - FullLInfo.PurchaseDate.Date).Days);
            }

	        var daysUsed = GetDaysUsed(appName, alternativeDate);
	        // This result is not floored: 32 days used gives −2. Unlike IsValidOrInDemoPeriod,
	        // exceptions from GetDaysUsed propagate to the caller.
	        return 30 - daysUsed;
        }

        public bool IsPurchased => LicenseDisplay.IsPurchased(Valid, FullLInfo?.LType);

		/// <summary>
		/// Returns whether in demo or purchased mode,
		/// the add/create profile functions are allowed
		/// to continue, according to the current number
		/// of profiles, and the number being added.
		/// </summary>
		public static bool CanAddProfiles(bool purchased, int currentCount, int added = 1)
        {
	        // With current 1 and added 1 the total is 2, which does not exceed 2, so the result is
	        // true; current 2 and added 1 gives false. A purchased license, or an added count of
	        // zero or less, always passes.
	        return 
				purchased || 
				added <= 0 ||
				!(currentCount + added > DemoMaxProfiles);
        }
    }
}
