namespace MelroLia
{
    /// <summary>
    /// A Windows service found for the processor executable (see ProcessorServiceLocator).
    /// </summary>
    public class ProcessorServiceInfo
    {
        public string ServiceName { get; set; }
        public string ImagePath { get; set; }
        public ProcessorServiceStartMode StartMode { get; set; }
        public ProcessorServiceConfigState ConfigState { get; set; }
        /// <summary>Account the service runs under (ObjectName), null if unknown.</summary>
        public string Account { get; set; }
        public bool DelayedAutoStart { get; set; }
    }
}
