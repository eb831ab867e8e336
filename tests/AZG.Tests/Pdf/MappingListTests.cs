using ClosedXML.Excel;
using MelroLia;
using Xunit;

namespace AZG.Tests.Pdf;

/// <summary>A managed list kept as an Excel file is read through FlexCel by the CSV mapping.</summary>
public class MappingListTests
{
    [Fact]
    public void MappingReadsTheResultColumnOfTheMatchingXlsxRow()
    {
        string file = Path.Combine(Path.GetTempPath(), $"azg-mapping-{Guid.NewGuid():N}.xlsx");
        using (var book = new XLWorkbook())
        {
            var sheet = book.AddWorksheet("Kunden");
            sheet.Cell(1, 1).Value = "Kundennummer"; sheet.Cell(1, 2).Value = "Kostenstelle";
            sheet.Cell(2, 1).Value = "10001"; sheet.Cell(2, 2).Value = "KST-Nord";
            sheet.Cell(3, 1).Value = "10002"; sheet.Cell(3, 2).Value = "KST-Sued";
            book.SaveAs(file);
        }
        var key = new ManagedListColumn { Id = Guid.NewGuid(), Name = "Kundennummer", DataSource = ManagedListColumn.DataSources.SourceFile, FileColumnIndex = 0 };
        var value = new ManagedListColumn { Id = Guid.NewGuid(), Name = "Kostenstelle", DataSource = ManagedListColumn.DataSources.SourceFile, FileColumnIndex = 1 };
        var list = new ManagedList { Id = Guid.NewGuid(), Name = "Kunden", FilePath = file, FirstRowIsHeader = true, Columns = new() { key, value } };
        var mapping = new CSVMapping { Id = Guid.NewGuid(), Name = "Kostenstelle", ManagedListId = list.Id, ResultColumnId = value.Id,
            FilterMappings = new() { new CSVFilterMapping { ColumnId = key.Id, MatchPlaceholder = "10002" } } };
        Options.Instance.ManagedLists.Items.Add(list);
        Options.Instance.CSVMappings.Items.Add(mapping);
        var info = new InvoiceFileInfo(file, 1, out _);
        try
        {
            Assert.Equal("Ziel/KST-Sued", MappingReplacer.ReplaceMappings($"Ziel/mapping:'{mapping.Id}'", info, DateTime.Now));
            mapping.FilterMappings[0].MatchPlaceholder = "99999";
            Assert.Throws<MappingNoMatchException>(() => MappingReplacer.ReplaceMappings($"mapping:'{mapping.Id}'", info, DateTime.Now));
        }
        finally
        {
            Options.Instance.ManagedLists.Items.Remove(list);
            Options.Instance.CSVMappings.Items.Remove(mapping);
            File.Delete(file);
        }
    }
}
