/*
 * Declares a sealed Paragraph subtype that adds no members.
 */
namespace InvoiceRecognition.Services.Intelligence;

internal sealed class EmptyNode : Paragraph
{
}
