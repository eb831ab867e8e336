/*
 * Edits the seller profile as plain strings bound to the settings form. Load copies a SellerConfig
 * into the properties, and ApplyTo writes them back trimmed and normalized. Completeness reports
 * how many required fields are filled, for use while the form is being edited.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using InvoiceCore;

namespace AutomaticZugferdGenerator.ViewModels;

/// <summary>
/// Editor for the seller profile (<see cref="SellerConfig"/>) in the settings.
/// </summary>
public partial class SellerEditor : ObservableObject
{
    [ObservableProperty] private string name = string.Empty;
    [ObservableProperty] private string street = string.Empty;
    [ObservableProperty] private string postcode = string.Empty;
    [ObservableProperty] private string city = string.Empty;
    [ObservableProperty] private string country = "DE";
    [ObservableProperty] private string vatId = string.Empty;
    [ObservableProperty] private string contactName = string.Empty;
    [ObservableProperty] private string contactPhone = string.Empty;
    [ObservableProperty] private string contactEmail = string.Empty;
    [ObservableProperty] private string electronicAddress = string.Empty;
    [ObservableProperty] private string iban = string.Empty;
    [ObservableProperty] private string bic = string.Empty;
    [ObservableProperty] private string bankName = string.Empty;
    [ObservableProperty] private string accountHolder = string.Empty;
    /// <summary>
    /// Kept as text so the form accepts any input; ApplyTo parses it and falls back to 30.
    /// </summary>
    [ObservableProperty] private string defaultPaymentDays = "30";

    public void Load(SellerConfig s)
    {
        Name = s.Name; Street = s.Street; Postcode = s.Postcode; City = s.City; Country = s.Country;
        VatId = s.VatId; ContactName = s.ContactName; ContactPhone = s.ContactPhone;
        ContactEmail = s.ContactEmail; ElectronicAddress = s.ElectronicAddress;
        Iban = s.Iban; Bic = s.Bic; BankName = s.BankName; AccountHolder = s.AccountHolder;
        DefaultPaymentDays = s.DefaultPaymentDays.ToString();
    }

    /// <summary>
    /// Counts seven base fields, or eleven for XRechnung with contact and electronic address added,
    /// and treats whitespace-only as empty. Example: only Name and City filled with xrechnung true
    /// gives (2, 11).
    /// </summary>
    public (int Filled, int Total) Completeness(bool xrechnung)
    {
        var fields = new List<string> { Name, Street, Postcode, City, Country, VatId, Iban };
        if (xrechnung)
            fields.AddRange(new[] { ContactName, ContactPhone, ContactEmail, ElectronicAddress });

        return (fields.Count(f => !string.IsNullOrWhiteSpace(f)), fields.Count);
    }

    public void ApplyTo(SellerConfig s)
    {
        s.Name = Name.Trim(); s.Street = Street.Trim(); s.Postcode = Postcode.Trim();
        // The country code is stored upper-case, so "de " becomes "DE".
        s.City = City.Trim(); s.Country = Country.Trim().ToUpperInvariant();
        // All spaces are removed from the VAT id, and below from the IBAN, so "DE 123 456" is
        // stored as "DE123456".
        s.VatId = VatId.Replace(" ", string.Empty).Trim();
        s.ContactName = ContactName.Trim(); s.ContactPhone = ContactPhone.Trim();
        s.ContactEmail = ContactEmail.Trim(); s.ElectronicAddress = ElectronicAddress.Trim();
        s.Iban = Iban.Replace(" ", string.Empty).Trim(); s.Bic = Bic.Trim();
        s.BankName = BankName.Trim(); s.AccountHolder = AccountHolder.Trim();
        // Non-numeric, zero or negative input falls back to 30: "14" gives 14, while "0" or "abc"
        // gives 30.
        s.DefaultPaymentDays = int.TryParse(DefaultPaymentDays, out var d) && d > 0 ? d : 30;
    }
}
