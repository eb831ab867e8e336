using System.Globalization;
using AutomaticZugferdGenerator.Localization;
using Xunit;

namespace GUI.Tests;

// The Options switch the language by setting UIStrings.Culture (LocalizationService.SetLanguage).
public class LocalizationTests
{
    [Fact]
    public void Culture_picks_the_german_or_the_english_table()
    {
        var before = UIStrings.Culture;
        try
        {
            UIStrings.Culture = new CultureInfo("de-DE");
            Assert.Equal("Allgemein", UIStrings.Get("Options.Categories.General"));
            Assert.Equal("Bisher geprüfte Rechnungen: 3", UIStrings.Format("UI_PS_EINLERN_DONE", 3));

            UIStrings.Culture = new CultureInfo("en-US");
            Assert.Equal("General", UIStrings.Get("Options.Categories.General"));
            Assert.Equal("Invoices checked so far: 3", UIStrings.Format("UI_PS_EINLERN_DONE", 3));
        }
        finally
        {
            UIStrings.Culture = before;
        }
    }
}
