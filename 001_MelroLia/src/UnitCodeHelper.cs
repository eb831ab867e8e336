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

		string text = quantityCode.ToString()!;
		string text2 = SharedGlobalStrings.GetStaticInstance().GetString(text);

		if (!string.IsNullOrEmpty(text2))
		{
			return text2;
		}

		if (text.Length == 3 && text.StartsWith("Item"))
		{
			return text.Substring(text.Length - 2).ToLower();
		}

		return text.ToLower();
	}
}
