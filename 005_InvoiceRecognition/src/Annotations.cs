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
		// Described by the GUI's extraction page (PS_DatenextrahierungPage.DescribeSource).
		Fixed,
		Pattern,
		Profile,
	}
}
