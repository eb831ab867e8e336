using ClosedXML.Excel;
using PrisaRel;
using Xunit;

namespace AZG.Tests.Pdf;

/// <summary>The log report is written as an xlsx workbook with one row per log entry.</summary>
public class LogReportTests
{
    [Fact]
    public void WritesLogRowsIntoTheirOutcomeSheets()
    {
        var path = Path.Combine(Path.GetTempPath(), $"azg-logreport-{Guid.NewGuid():N}.xlsx");
        try
        {
            LogReport.Save(new[]
            {
                new LogEntry { Profile = "Eingang", File = "r1.pdf", InvoiceNo = "R-1", Gross = 119m, Outcome = FileOutcome.Delivered },
                new LogEntry { Profile = "Eingang", File = "r2.pdf", InvoiceNo = "R-2", Outcome = FileOutcome.Rejected },
            }, path, new LogReportLabels { Overview = "0", SheetDelivered = "1", SheetReview = "2", SheetRejected = "3", SheetOther = "4" });

            using var workbook = new XLWorkbook(path);
            var delivered = workbook.Worksheet(2);
            Assert.Equal("R-1", delivered.Cell(2, 5).GetString());
            Assert.Equal(119d, delivered.Cell(2, 6).GetDouble());
            Assert.True(delivered.Cell(3, 5).IsEmpty());
            Assert.Equal("R-2", workbook.Worksheet(4).Cell(2, 5).GetString());
        }
        finally
        {
            File.Delete(path);
        }
    }
}
