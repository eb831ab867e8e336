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
            VirtualizationRuntime.CreateMachine().Execute(VirtualizationRuntime.GetBytecode(), ">J%DU^;%=^", null);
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
            object[] array = new object[3];
            array[0] = this;
            array[1] = folderPath;
            array[2] = forceServerRefresh;
            VirtualizationRuntime.CreateMachine().Execute(VirtualizationRuntime.GetBytecode(), "b.G0o^;%=W", array);
        }

        public bool IsValidOrInDemoPeriod(DateTime alternativeDate, string? registryKeyOverride = null)
        {
            object[] array = new object[3];
            array[0] = this;
            array[1] = alternativeDate;
            array[2] = registryKeyOverride;
            return (bool)VirtualizationRuntime.CreateMachine().Evaluate(VirtualizationRuntime.GetBytecode(), "$G3gY^;%=a", array);
        }

        public int DaysUsed(DateTime alternativeDate, string? registryKeyOverride = null)
        {
            object[] array = new object[3];
            array[0] = this;
            array[1] = alternativeDate;
            array[2] = registryKeyOverride;
            return (int)VirtualizationRuntime.CreateMachine().Evaluate(VirtualizationRuntime.GetBytecode(), "27pB/^;%=`", array);
        }

        public int DemoDaysRemaining(DateTime alternativeDate, string? registryKeyOverride = null)
        {
            object[] array = new object[3];
            array[0] = this;
            array[1] = alternativeDate;
            array[2] = registryKeyOverride;
            return (int)VirtualizationRuntime.CreateMachine().Evaluate(VirtualizationRuntime.GetBytecode(), "DS*Eh^;%=Z", array);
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
            object[] args = new object[]
            {
                this
            };
            return (string)VirtualizationRuntime.CreateMachine().Evaluate(VirtualizationRuntime.GetBytecode(), "ot.`E^;%=k", args);
        }

        public static int VirtualizationSelfCheck()
        {
            return (int)VirtualizationRuntime.CreateMachine().Evaluate(VirtualizationRuntime.GetBytecode(), "#.qCU^;%=j", null);
        }

        private void HandleMessage(string message)
        {
            object[] array = new object[2];
            array[0] = this;
            array[1] = message;
            VirtualizationRuntime.CreateMachine().Execute(VirtualizationRuntime.GetBytecode(), "f=SQ'^;%=c", array);
        }

        private void OnStringEvent(object sender, StringEventArgs args)
        {
            object[] array = new object[3];
            array[0] = this;
            array[1] = sender;
            array[2] = args;
            VirtualizationRuntime.CreateMachine().Execute(VirtualizationRuntime.GetBytecode(), "K=eY(^;%=e", array);
        }

        private void InitializeInstance()
        {
            object[] args = new object[]
            {
                this
            };
            VirtualizationRuntime.CreateMachine().Execute(VirtualizationRuntime.GetBytecode(), "-+g[t^;%=R", args);
        }
    }
}
