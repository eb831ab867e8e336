using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Decryption.Version4;

namespace PrisaRel
{
    public class AZGLManager : LManager4
    {
        private static AZGLManager instance;

        private static readonly object syncRoot;

        private static string licenseFolder;

        public const int DemoDays = 30;

        private EventHandler licenseChanged;

        static AZGLManager()
        {
            AZGLManager.syncRoot = new object();
            LManager4.OnServerCallFailed = (exception, message) => ErrorLog.Write("AZGLManager.OnServerCallFailed: " + message, exception);
        }

        public AZGLManager()
        {
            this.InitializeInstance();
        }

        public event EventHandler LicenseChanged
        {
            add
            {
                EventHandler eventHandler = this.licenseChanged;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this.licenseChanged, value2, eventHandler2);
                } while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler eventHandler = this.licenseChanged;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this.licenseChanged, value2, eventHandler2);
                } while (eventHandler != eventHandler2);
            }
        }

        public static string LicenseFolder
        {
            get
            {
                return AZGLManager.licenseFolder;
            }
            set
            {
                AZGLManager.licenseFolder = value;
            }
        }

        public static AZGLManager Instance
        {
            get
            {
                if (AZGLManager.instance == null)
                {
                    lock (AZGLManager.syncRoot)
                    {
                        if (AZGLManager.instance == null)
                        {
                            AZGLManager azglmanager = new AZGLManager();
                            try
                            {
                                azglmanager.ReadLicenseFiles(AZGLManager.LicenseFolder, false);
                            }
                            catch (Exception e)
                            {
                                ErrorLog.Write(StringDecryptor.Decrypt(523412375), e);
                            }
                            AZGLManager.instance = azglmanager;
                        }
                    }
                }
                return AZGLManager.instance;
            }
        }

        public void ReadLicenseFilesAndNotify(string folderPath, bool forceServerRefresh = false)
        {
            this.ReadLicenseFiles(folderPath, forceServerRefresh);
            this.licenseChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsValidOrInDemoPeriod(DateTime alternativeDate, string? registryKeyOverride = null)
        {
            if (this.Valid)
            {
                return true;
            }
            try
            {
                return this.DaysUsed(alternativeDate, registryKeyOverride) < AZGLManager.DemoDays;
            }
            catch
            {
                return false;
            }
        }

        public int DaysUsed(DateTime alternativeDate, string? registryKeyOverride = null)
        {
            // the demo days are counted per application name; the override names another counter
            return this.GetDaysUsed(registryKeyOverride ?? AppInfo.LicenseAppName, alternativeDate);
        }

        public int DemoDaysRemaining(DateTime alternativeDate, string? registryKeyOverride = null)
        {
            if (this.Valid && this.FullLInfo?.LType == PIDType.TEMPORARY)
            {
                return Math.Max(1, AZGLManager.DemoDays - (DateTime.Today - this.FullLInfo.PurchaseDate.Date).Days);
            }
            return AZGLManager.DemoDays - this.DaysUsed(alternativeDate, registryKeyOverride);
        }

        public bool IsPurchased
        {
            get
            {
                return LicenseDisplay.IsPurchased(this.Valid, this.FullLInfo?.LType);
            }
        }

        public bool IsLifetime
        {
            get
            {
                PLInfo fullLInfo = this.FullLInfo;
                return fullLInfo != null && fullLInfo.LType.ToString().Contains(StringDecryptor.Decrypt(523412565), StringComparison.Ordinal);
            }
        }

        protected override string? GetClientUsageIdentifier()
        {
            return AppInfo.AppNamePlusVersion;
        }

        public static int VirtualizationSelfCheck()
        {
            // the probe loop the virtualised build ran: 0 + 1 + ... + 999
            int sum = 0;
            for (int i = 0; i < 1000; i++)
            {
                sum += i;
            }
            return sum;
        }

        private void HandleMessage(string message)
        {
            ErrorLog.Write("AZGLManager: " + message, null);
        }

        private void OnStringEvent(object sender, StringEventArgs args)
        {
            if (this.LastRejectReason != LicenseRejectReason.None)
            {
                this.HandleMessage(LicenseDisplay.GetRejectLogText(this.LastRejectReason, this.LastRejectDate, this.LastServerStatusCode));
            }
        }

        private void InitializeInstance()
        {
            this.OnFileRead = this.OnStringEvent;
        }
    }
}
