/*
 * A free-text note tied to a line by LineId; both default empty.
 */
namespace MelroLia;

public class LineItemNote
{
    public string LineId { get; set; } = string.Empty;

    public string Note { get; set; } = string.Empty;
}
