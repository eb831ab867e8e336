namespace InvoiceCore
{
    /// <summary>
    /// Diese Klasse enthält die beiden Werte Prozentsatz und die Anzahl der Tage, innerhalb dieser Zeit Zahlungen unter Anwendung von 
    /// Skonto abgewickelt werden müssen
    /// </summary>
    public sealed record CashDiscount(int Days, decimal Percent, string Text);
}
