/*
 * Collects discounts, skips any whose serialized JSON equals one already held, and exposes them
 * read-only. It also picks the largest discount amount and joins the printable forms.
 */
using System.Collections.Generic;
using System.Linq;

namespace MelroLia;
public class DiscountProvider
{
	private List<Discount> _discounts = new List<Discount>();

	public void Add(Discount discount)
	{
		string jsonDiscount = Serializer.GetAsJSON(discount);
		// Two separate instances with equal serialized content count as duplicates.
		if (Enumerable.Any(_discounts, (Discount existing) => Serializer.GetAsJSON(existing) == jsonDiscount))
		{
			return;
		}
		_discounts.Add(discount);
	}

	public IReadOnlyList<Discount> GetAll()
	{
		return _discounts.AsReadOnly();
	}

	public Discount GetHighestDiscount()
	{
		if (!Enumerable.Any(_discounts))
		{
			return null;
		}
		// Ranks by BasisAmount / 100 × Percent. A null part gives null, which sorts last, and
		// among equal amounts the earliest added wins.
		return Enumerable.First(Enumerable.OrderByDescending(_discounts, delegate(Discount item)
		{
			decimal? number = item.BasisAmount / 100m;
			return number * item.Percent;
		}));
	}

	public string GetDiscountsPrintable()
	{
		if (!Enumerable.Any(_discounts))
		{
			return string.Empty;
		}
		// Output is in insertion order; an invalid discount contributes its error text.
		return string.Join(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760333257), Enumerable.Select(_discounts, (Discount item) => item.GetPaymentTermsPrintable()));
	}
}
