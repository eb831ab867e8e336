namespace AutomaticZugferdGenerator.Localization
{
    /// <summary>
    /// Keys and fixed texts of the main window (MainWindowViewModel): the
    /// string table of the obfuscated build, written anew from the code that reads it.
    /// </summary>
    internal static class Dje
    {
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JR7 = "Main.LogFilter";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JR5 = "Main.LogEntries";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JRD = "Main.Status.Starting";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JYX = "Main.Tab.Delivered";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JYL = "Main.Tab.Review";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JYW = "Main.Tab.Rejected";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JZ0 = "Main.Tab.Other";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_2V5BZFBA_Z45AP_9VSVQO7X6H91_SJB8159KMZZ79 = "Main.External.Running";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_2V5BZFBA_Z45AP_9VSVQO7OW9PDK_M_WS8DZZNP5RA9KXJI = "Main.External.Paused";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_2V5BZFBA_Z45AP_9VSVQOEO1_LYQFUIR4HF10UOUGOP8C = "Main.External.WaitingForLicense";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_2V5BZFBA_Z45AP_9VSVQOIDLE = "Main.External.Idle";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_2V5BZFBA_Z45AP_9VSVQOERROR = "Main.External.Error";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_2V5BZFBA_Z45AP_9VSVQOUEJDP4MV6KSOI3_D_17XG9Y = "Main.External.Unknown";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_2V5BZFBA_EEQ02XD6RMMR0AN1L97F5CNZMU = "Main.Tip.Service";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_2V5BZFBA_94PA5XEDNCDEMH025082NCCZKS = "Main.Tip.Process";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_2V5BZFBA_CBZ6LY81QOY3NJ62ZZ0UXDT0ZS = "Main.Tip.ProcessWithParent";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JYM = "Log pruning failed";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JXT = "Main.ReviewButton";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JX8 = "Main.DraftsButton";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JRV = "Main.Status.WaitingForLicense";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JXC = "Main.Status.Running";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JRM = "Main.Status.Stopped";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JNI = "Main.ProfileStatus";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JO7 = "Main.Locked.One";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JO0 = "Main.Locked.Many";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JIA = " (";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JIX = ")";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JOE = "Main.LogSearchSummary";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JS1 = "Main.NewProfileName";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JX9 = "Main.CopySuffix";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JXU = "Main.Confirm.Title";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JVD = "Main.Confirm.DeleteProfile";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JVL = "Main.Confirm.DeleteAllProfiles";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JWO = "Automatic ZUGFeRD Generator";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JXA = "Main.DemoProfileLimit";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JN7 = "Main.Export.Done";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JLT = "Profile export failed: ";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JLY = "Main.Export.Failed";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JLI = "Profile import failed: ";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JLG = "Main.Import.Unreadable";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JN8 = "Main.Import.Done";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JSU = "Main.Locked.Title";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JES = ": ";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JQ3 = "Main.Malfunction.Hint";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JMK = "dd.MM.yyyy HH:mm";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JOG = "Main.MailFailure.One";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JOQ = "Main.MailFailure.Many";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JQJ = "Main.MailFailure.Title";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JPE = "Main.MailFailure.Details";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JO_ = "Main.Malfunction.Title";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JOS = "Main.Malfunction.Details";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JMI = "dd.MM.yyyy";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JPL = "Main.License.Lifetime";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JPV = "Main.License.ValidUntil";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JPZ = "Main.License.ExpiresToday";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JQ7 = "Main.License.ExpiresTomorrow";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JQB = "Main.License.ExpiresIn";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JPM = "Main.License.Expired";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JPQ = "Main.License.Demo";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JPG = "Main.License.DemoExpired";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JPH = "Main.License.DemoExpiredWarning";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JRI = " – ";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JVS = "Main.Confirm.ClearErrorLogs";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JR_ = "Main.Status.CheckRequested";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JVO = "Main.Confirm.ClearLog";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JNK = "Automatic ZUGFeRD Generator";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JLK = "Main.ProfileMissing";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JP2 = "Main.Requeued";
        public const string zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JPW = "Main.AddedToSamples";
    }
}
