using System.Collections.Generic;
using System.Linq;

namespace MelroLia;

/// <summary>
/// "Don't ask again" persistence for modal prompts. Shared + settings-backed so the
/// same prompt ID means the same thing from MDCC and StagingBrowser alike.
///
/// Usage pattern at a prompt site:
///     if (!SuppressedPrompts.IsSuppressed(SuppressedPrompts.FilterMixedSeparators))
///     {
///         var result = DevExpress.XtraEditors.XtraMessageBox.Show(
///             message, caption,
///             MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1,
///             ref suppressed);   // checkbox → `suppressed` true when clicked on any button
///         if (suppressed) SuppressedPrompts.Suppress(SuppressedPrompts.FilterMixedSeparators);
///         // …rest of the prompt
///     }
/// </summary>
public static class SuppressedPrompts
{
    /// <summary>
    /// These values are stored in the settings list and matched ordinally, so changing one makes
    /// earlier opt-outs stop applying.
    /// </summary>
    public const string FilterMixedSeparators = "FilterMixedSeparators";
    public const string FilterNegativeOrGroup = "FilterNegativeOrGroup";
    public const string FilterGenericOrGroup  = "FilterGenericOrGroup";
    public const string EarlierStopProfiles   = "EarlierStopProfiles";

    /// <summary>Is the user already opted out of this prompt?</summary>
    public static bool IsSuppressed(string promptId, Settings settings = null)
    {
        settings ??= Settings.Instance;
        // A missing list counts as not suppressed; comparing with true turns the nullable result
        // into false.
        return settings.SuppressedPrompts?.Any(p => string.Equals(p, promptId, System.StringComparison.Ordinal)) == true;
    }

    /// <summary>Record that this user wants this prompt skipped. Persists immediately.</summary>
    public static void Suppress(string promptId, Settings settings = null)
    {
        var target = settings ?? Settings.Instance;
        // The list is created before the guard, so even an ignored call leaves a caller-supplied
        // instance with an empty list.
        target.SuppressedPrompts ??= new List<string>();
        // Null or empty IDs and duplicates are dropped, so this method adds each ID at most once.
        if (string.IsNullOrEmpty(promptId) || IsSuppressed(promptId, target)) return;
        target.SuppressedPrompts.Add(promptId);
        if (settings == null) target.Save();     // static helper owns the save when caller passed null;
                                                 // caller-supplied instances are by convention
                                                 // persisted by whichever process owns them.
    }

    /// <summary>Number of suppressed prompts — for display in a settings dialog.</summary>
    public static int Count(Settings settings = null) =>
        (settings ?? Settings.Instance).SuppressedPrompts?.Count ?? 0;

    /// <summary>Reset: clear all suppressions.</summary>
    public static void ResetAll(Settings settings = null)
    {
        var target = settings ?? Settings.Instance;
        // With nothing to clear, returning early skips an unneeded save.
        if (target.SuppressedPrompts == null || target.SuppressedPrompts.Count == 0) return;
        target.SuppressedPrompts.Clear();
        if (settings == null) target.Save();
    }
}
