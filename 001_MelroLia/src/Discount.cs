/*
 * Describes a payment discount in one of two forms: free-text payment terms, or a due date,
 * percentage and basis amount. GetIsValid checks that one form is complete. GetAsLine renders
 * whichever parts are present, and GetPaymentTermsPrintable combines both. It returns the
 * validation error, the free text alone, or the generated line.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelroLia;
public class Discount
{
	private DateTime? _DueDate;

	private int _PeriodInDays;

	private decimal? _Percent;

	private decimal? _BasisAmount;

	private string _PaymentTermsDescription = string.Empty;

	private string _Currency = dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345799);

	public string PaymentTermsDescription
	{
		get
		{
			return _PaymentTermsDescription;
		}
		set
		{
			_PaymentTermsDescription = value;
		}
	}

	public DateTime? DueDate
	{
		get
		{
			return _DueDate;
		}
		set
		{
			_DueDate = value;
		}
	}

	public int PeriodInDays
	{
		get
		{
			return _PeriodInDays;
		}
		set
		{
			_PeriodInDays = value;
		}
	}

	public decimal? Percent
	{
		get
		{
			return _Percent;
		}
		set
		{
			_Percent = value;
		}
	}

	public decimal? BasisAmount
	{
		get
		{
			return _BasisAmount;
		}
		set
		{
			_BasisAmount = value;
		}
	}

	public string Currency
	{
		get
		{
			return _Currency;
		}
		set
		{
			_Currency = value;
		}
	}

	/// <summary>
	/// A description that is not blank is enough to pass. Otherwise due date, percent and basis
	/// amount are checked in that order, and only the first missing one sets the message; success
	/// leaves it empty.
	/// </summary>
	public bool GetIsValid(out string errorDescription)
	{
		errorDescription = string.Empty;
		if (!string.IsNullOrWhiteSpace(PaymentTermsDescription))
		{
			return true;
		}
		if (!DueDate.HasValue)
		{
			errorDescription = SharedGlobalStrings.dje_qEE26TUZ3GPMCYQG7M24UZ7YBKRM5MCBGGNRE7USA752AQN8GFWL7ZHJA5V35RJ47BLQX5XXHAFZEA_ejd();
			return false;
		}
		if (!Percent.HasValue)
		{
			errorDescription = SharedGlobalStrings.dje_z6NLPPTKAVDSKWWSA47YNQ36VDQ9WTAJ3DFP56EUKLR5ZLDUX6PUAP6DKMLEA_ejd();
			return false;
		}
		if (!BasisAmount.HasValue)
		{
			errorDescription = SharedGlobalStrings.dje_zREM2XWEPZKCQUM7R8ZYSHS8SXJYV6KC53PRHCBTLRDGSWH84SF44YFRAV2ZA_ejd();
			return false;
		}
		return true;
	}

	public string GetAsLine()
	{
		List<string> list = new List<string>();
		// This uses IsNullOrEmpty, so a whitespace-only description is still added here even
		// though GetIsValid treats it as absent.
		if (!string.IsNullOrEmpty(PaymentTermsDescription))
		{
			list.Add(PaymentTermsDescription + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345804));
		}
		// The computed part is added only when all three values are set. It follows the
		// description when both exist.
		if (Enumerable.All(new bool[3] { DueDate.HasValue, Percent.HasValue, BasisAmount.HasValue }, (bool isSet) => isSet))
		{
			// The basis is rounded to cents first, then the product is rounded again. Example:
			// basis 1234.565 becomes 1234.57, times 2 / 100 = 24.6914, so 24.69.
			decimal value = Math.Round(Math.Round(BasisAmount.Value, 2, MidpointRounding.AwayFromZero) * Percent.Value / 100m, 2, MidpointRounding.AwayFromZero);
			list.Add($"{SharedGlobalStrings.dje_zBP9JQVBFGYU8ZQZ_ejd()}{dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760336735)}{DueDate.Value.ToString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345813), AppData.OriginalCulture)}{dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760336735)}{Percent.Value}{dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345821)}{SharedGlobalStrings.dje_zHEK2XH7Q39NY79A_ejd()}{dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760336735)}{BasisAmount.Value.ToString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345835))}{dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760336735)}{Currency}{dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345840)}{value.ToString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345835))}{dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760336735)}{Currency}{dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345849)}");
		}
		// With no description and an incomplete date/percent/basis set, this yields an empty
		// string.
		return string.Join(string.Empty, list);
	}

	public string GetPaymentTermsPrintable()
	{
		if (!GetIsValid(out var errorDescription))
		{
			return errorDescription;
		}
		// The free text is chosen as-is when there is no due date. It is also chosen when every
		// digit of the formatted due date occurs somewhere in the text; digits are checked one by
		// one, not as a sequence.
		if (!string.IsNullOrEmpty(PaymentTermsDescription) && (!DueDate.HasValue || Enumerable.All(Enumerable.Where(DueDate.Value.ToString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345813)), (char c) => char.IsDigit(c)), (char x) => PaymentTermsDescription.Contains(x))))
		{
			return PaymentTermsDescription;
		}
		// Otherwise the generated line is used, which still starts with the description if one is
		// set.
		return GetAsLine();
	}
}
