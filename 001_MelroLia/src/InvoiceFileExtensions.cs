/*
 * Names the two invoice file kinds; each lowercase name equals its extension text.
 */
namespace MelroLia
{
    public enum InvoiceFileExtensions
    {
        pdf,
        xml
    }
}
