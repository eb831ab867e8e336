using System;
using System.Linq;

namespace MelroLia
{
    /// <summary>
    /// Typed, language-independent selector for the date-range preset in Setup-Tasks Step 5.
    /// The persisted form is the enum's English <see cref="Enum.ToString()"/>. It is stable across
    /// languages and separate from the UI resource string. Display labels are never used as keys.
    /// </summary>
    public enum CatchUpPeriodPreset
    {
        /// <summary>
        /// Persisted by name, so renaming a member breaks saved settings; the explicit numbers keep
        /// Custom at 0, the default value.
        /// </summary>
        Custom = 0,
        Today = 1,
        Yesterday = 2,
        Last7Days = 3,
        ThisWeek = 4,
        LastWeek = 5,
        Last30Days = 6,
        ThisMonth = 7,
        LastMonth = 8,
        Next7Days = 9,
        Next30Days = 10,
        NextMonth = 11,
    }
}
