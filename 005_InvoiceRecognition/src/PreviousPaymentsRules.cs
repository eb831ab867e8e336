using System.Collections.Generic;

namespace InvoiceRecognition;

/// <summary>
/// The header label columns and the sum label words that mark previous payments.
/// </summary>
public sealed class PreviousPaymentsRules
{public List<string> HeaderLabels {get; set;} = ["Zahlungen/Betrag"];public List<string> SumLabels {get; set;} = ["Bezahlt/Betrag"];
}
