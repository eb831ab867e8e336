/*
 * Pairs a referenced document's identifier with its reference type code.
 */
namespace MelroLia
{
    public class PrintableReferencedDocument
    {
        public string ReferenceTypeCode { get; set; }
        public string ID { get; set; }
    }
}
