namespace MelroLia
{
    /// <summary>Kind of a token of a log search query (see LogSearchQuery).</summary>
    public enum TokenKind
    {
        And,
        Or,
        Not,
        LeftParen,
        RightParen,
        Literal
    }
}
