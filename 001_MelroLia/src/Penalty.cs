/*
 * Models a payment penalty either as free text or as a due date, percent and basis amount in a
 * currency, and validates and formats it for printing. PenaltyProvider holds penalties, drops any
 * whose JSON matches one already held, and joins their printable forms with line breaks.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelroLia
{
  public class Penalty
  {
    private string paymentTermsDescription = string.Empty;
    private DateTime? dueDate;
    private int periodInDays;
    private decimal? percent;
    private decimal? basisAmount;
    private string currency = "EUR";

    public string PaymentTermsDescription
    {
      get { return paymentTermsDescription; }
      set { paymentTermsDescription = value; }
    }
    public DateTime? DueDate
    {
      get { return dueDate; }
      set { dueDate = value; }
    }
    public int PeriodInDays
    {
      get { return periodInDays; }
      set { periodInDays = value; }
    }
    public decimal? Percent
    {
      get { return percent; }
      set { percent = value; }
    }
    public decimal? BasisAmount
    {
      get { return basisAmount; }
      set { basisAmount = value; }
    }
    public string Currency
    {
      get { return currency; }
      set { currency = value; }
    }

    /// <summary>
    /// Free text alone makes the penalty valid; otherwise the due date, percent and basis amount
    /// are all needed, and the first one missing, in that order, sets the error text.
    /// </summary>
    public bool GetIsValid(out string errorDescription)
    {
      errorDescription = string.Empty;
      if (!string.IsNullOrWhiteSpace(PaymentTermsDescription))
        return true;
      if (!DueDate.HasValue)
      {
        errorDescription = SharedGlobalStrings.PenaltyHasNoDueDate;
        return false;
      }
      if (!Percent.HasValue)
      {
        errorDescription = SharedGlobalStrings.PenaltyHasNoPercent;
        return false;
      }
      if (!BasisAmount.HasValue)
      {
        errorDescription = SharedGlobalStrings.PenaltyHasNoBasisAmount;
        return false;
      }
      return true;
    }

    public string GetAsLine()
    {
      List<string> result = new List<string>();
      if (!string.IsNullOrEmpty(PaymentTermsDescription))
        result.Add(PaymentTermsDescription + "\r\n");
      bool[] bs = new bool[] { DueDate.HasValue, Percent.HasValue, BasisAmount.HasValue };
      // The structured part is added only when all three values are present; the date is written
      // as yyyy-MM-dd in AppData.OriginalCulture.
      if (bs.All((x) => x))
        result.Add($"{SharedGlobalStrings.From}\r\n{DueDate.Value.ToString("yyyy-MM-dd", AppData.OriginalCulture)}\r\n{Percent.Value} % {SharedGlobalStrings.PercentOf}\r\n{BasisAmount.Value}\r\n{Currency}");
      return string.Join(string.Empty, result);
    }

    public string GetPaymentTermsPrintable()
    {
      if (!GetIsValid(out string errorDescription))
        return errorDescription;
      if (!string.IsNullOrEmpty(PaymentTermsDescription))
      {
        // The text is returned alone when there is no due date, or when each digit of the
        // formatted due date appears somewhere in it; digits are checked one by one, so their
        // order does not matter. Otherwise the text is followed by the structured line.
        if (!DueDate.HasValue || DueDate.Value.ToString("yyyy-MM-dd").Where((x) => char.IsDigit(x)).All((x) => PaymentTermsDescription.Contains(x)))
          return PaymentTermsDescription;
      }
      return GetAsLine();
    }
  }
  public class PenaltyProvider
  {
    private List<Penalty> penalties = new List<Penalty>();

    public PenaltyProvider()
    {
    }

    public void Add(Penalty penalty)
    {
      // prevent double entry:
      string json = MelroLia.Serializer.GetAsJSON(penalty);
      // Copies with equal values count as duplicates, and each call serializes every penalty
      // already held.
      if (penalties.Any((x) => MelroLia.Serializer.GetAsJSON(x) == json))
        return;
      penalties.Add(penalty);
    }

    public Penalty GetFirstPenalty()
    {
      if (!penalties.Any())
        return null;
      // Penalties with no due date sort before dated ones.
      return penalties.OrderBy((x) => x.DueDate).First();
    }

    public string GetPenaltiesPrintable()
    {
      if (!penalties.Any())
        return string.Empty;
      // An invalid penalty contributes its error text instead of its terms.
      return string.Join("\r\n", penalties.Select((x) => x.GetPaymentTermsPrintable()));
    }
  }
}
