using MelroLia;
using Xunit;

namespace AZG.Tests.MelroLia;

public class DatevExportTests
{
    [Fact]
    public void Bookings_AreAppendedToTheMonthlyBatch_AndFoundAgain()
    {
        string dir = Path.Combine(Path.GetTempPath(), "azg-datev-" + Guid.NewGuid().ToString("N"));
        var options = new OptionsDatev { ConsultantNumber = "29098", ClientNumber = "55003", FiscalYearStartMonth = 7 };
        var date = new DateTime(2025, 3, 14);
        try
        {
            string path = DatevExport.AppendBookings(dir, date, options, new List<DatevBookingRow>
            {
                new DatevBookingRow { GrossAmount = 119.00m, DebitCredit = "H", Account = "70001", ContraAccount = "3400",
                    TaxKey = DatevExport.GetTaxKeyForRate(19m, TaskSettingsDatevExport.Directions.Incoming), DocumentDate = date, DocumentField1 = "RE-1", BookingText = "Lieferant \"A\"" }
            }, new DateTime(2025, 3, 20));
            DatevExport.AppendBookings(dir, date, options, new List<DatevBookingRow> { new DatevBookingRow { GrossAmount = 10m, DocumentDate = date, DocumentField1 = "RE-2" } }, DateTime.Now);

            Assert.Equal(Path.Combine(dir, DatevExport.GetFileName(date)), path);
            string[] lines = File.ReadAllLines(path, System.Text.Encoding.Latin1);
            Assert.Equal(4, lines.Length);
            Assert.StartsWith("\"EXTF\";700;21;\"Buchungsstapel\";13;20250320", lines[0]);
            Assert.Contains(";29098;55003;20240701;4;20250301;20250331;", lines[0]);
            Assert.Equal("119,00;\"H\";\"EUR\";;;;70001;3400;\"9\";1403;\"RE-1\";\"\";;\"Lieferant \"\"A\"\"\"", lines[2]);
            Assert.True(DatevExport.ContainsBooking(path, "RE-2", date));
            Assert.False(DatevExport.ContainsBooking(path, "RE-1", date.AddDays(1)));
            Assert.Equal("2", DatevExport.GetTaxKeyForRate(7m, TaskSettingsDatevExport.Directions.Outgoing));
        }
        finally
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }
    }
}
