using AutomaticZugferdGenerator.Localization;
using PrisaRel;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Linq;

namespace AutomaticZugferdGenerator.ViewModels;

/// <summary>
/// One sample invoice in the sample set, with what the last validation run
/// decided about it and the mark put on it afterwards.
/// </summary>
public partial class SampleFile : ObservableObject
{
    /// <summary>The file name, without its folder.</summary>
    public required string Name { get; init; }

    /// <summary>Where the sample invoice lies.</summary>
    public required string Path { get; init; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(Summary), nameof(StatusIsError), nameof(Mark), nameof(MarkIsOk), nameof(MarkIsError), nameof(MarkIsNone))]
    private ConversionResult? result;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(Mark), nameof(MarkIsOk), nameof(MarkIsError), nameof(MarkIsNone))]
    private ExpectedCheck? check;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(Mark), nameof(MarkIsOk), nameof(MarkIsError), nameof(MarkIsNone))]
    private bool confirmed;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(Summary), nameof(StatusIsError))]
    private string? error;

    /// <summary>What the last run reported for this file, in words.</summary>
    public string Summary => Error is not null ? UIStrings.Format("res_Iy9OZ3dEcp8zrN9xRYaKPTHD", Error) :
        Result is null ? UIStrings.Get("res_NXR8xOY6Sp8d1rWvfxAstLWB") : Result.Rejected ? UIStrings.Format("res_wdgqeMMFTH9oSshHW5Wm26aH", Result.RejectionReasons.First()) : UIStrings.Format("res_DP9RxGkN1h8GpiiWAo7jCjee", Result.Model.Lines.Count, Result.Model.Gross.ToString("0.00"));

    /// <summary>The check against the regression list, in words — empty when the file is not on the list yet.</summary>
    public string Mark => Check is null ? string.Empty : !Confirmed ? (!Check.HasExpected ? UIStrings.Get("res_kQ4nVb7TzR2mW8xLpH3sJd5Y") : UIStrings.Format("res_3pVLKaNxWOXRG1puJgH81Vrs", RegressionCheck.OutcomeText(Check.Outcome).Replace(" — ", string.Empty))) : UIStrings.Get(Check.Outcome == Outcome.GueltigRichtig ? "res_cPZ66z7ONImjT1T9XNUFIGBm" : "res_Ab1DDEGsJzWirXNyLhKzO5Mf");

    /// <summary>Whether the last run failed on the file or rejected it.</summary>
    public bool StatusIsError => Error is not null || (Result?.Rejected ?? false);

    /// <summary>Whether the check expects the file to convert.</summary>
    public bool MarkIsOk => Check?.Outcome is Outcome.GueltigRichtig;

    /// <summary>Whether the check holds an expectation other than a conversion.</summary>
    public bool MarkIsError => !MarkIsOk && Check is { HasExpected: true };

    /// <summary>Whether neither of the other marks applies.</summary>
    public bool MarkIsNone => !MarkIsOk && !MarkIsError;
}
