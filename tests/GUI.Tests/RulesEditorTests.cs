using InvoiceRecognition;
using PrisaRel;
using Xunit;

namespace GUI.Tests;

/// <summary>The rules editor stops at a hidden-text placeholder: RulesEditorViewModel's constructor parses a hidden
/// colour (and its folder load asks for a hidden file pattern). What computes: a region as the editor stores it (page points,
/// top down, RulesEditorViewModel.OnOverlayEditedAsync) in the seller's rules fills the field on the processor's next read.</summary>
public class RulesEditorTests
{
    [Fact]
    public void A_region_drawn_for_a_missed_field_fills_it_on_the_next_read()
    {
        var flow = new Workflow();
        var file = Path.Combine(flow.Samples, "muster.pdf");
        var path = ExtractionRules.PathIn(flow.Samples);
        PdfEngine.Initialize();
        Assert.True(string.IsNullOrEmpty(InvoicePipeline.Read(file, ExtractionRules.Load(path)).Model.OrderText));

        var rules = ExtractionRules.Load(path);
        rules.Regions["OrderReference"] = new RegionRule { Page = 1, X = 335, Y = 180, Width = 220, Height = 16 };
        rules.Save(path);

        Assert.Equal("Bestellnummer: PO-4711", InvoicePipeline.Read(file, ExtractionRules.Load(path)).Model.OrderText);
    }
}
