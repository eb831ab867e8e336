using System;
using Avalonia.Markup.Xaml;

namespace AutomaticZugferdGenerator.Localization
{
    /// <summary>
    /// Markup extension for the texts of <see cref="UIStrings"/>:
    /// <c>Text="{loc:Loc Common.Ok}"</c>.
    /// </summary>
    public class Loc : MarkupExtension
    {
        public Loc()
        {
        }

        public Loc(string key)
        {
            Key = key;
        }

        /// <summary>Key in the string tables.</summary>
        public string Key { get; set; } = string.Empty;

        public override object ProvideValue(IServiceProvider serviceProvider) => UIStrings.Get(Key);
    }
}
