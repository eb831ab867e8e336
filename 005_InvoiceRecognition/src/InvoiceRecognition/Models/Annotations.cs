namespace InvoiceRecognition
{
	public enum RuleSourceKind
	{
		Rectangle,
		Label,
		Buyer,
		Table,
		Totals,
		PreviousPayments,
		Type,
		Auto,
	}
}
