/*
 * Maps an optional ZUGFeRD quantity code to display text, preferring a localized string looked up
 * by the enum member's name.
 */
using s2industries.ZUGFeRD;

namespace MelroLia;

public class UnitCodeHelper
{
	public static string GetUnitCodeAsString(QuantityCodes? quantityCode)
	{
		if (!quantityCode.HasValue)
		{
			return string.Empty;
		}

		string codeName = quantityCode.ToString()!;
		string localized = SharedGlobalStrings.GetStaticInstance().GetString(codeName);

		if (!string.IsNullOrEmpty(localized))
		{
			return localized;
		}

		if (codeName.Length == 3 && codeName.StartsWith("Item"))
		{
			return codeName.Substring(codeName.Length - 2).ToLower();
		}

		// Fallback when no localized text exists: the enum name itself, lowercased.
		return codeName.ToLower();
	}
}
