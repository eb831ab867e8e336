using System;

namespace MelroLia;

/// <summary>
/// Exception that is thrown when a CSV field that is required is missing.
/// </summary>
public class MissingCSVFieldException : Exception
{
    /// <summary>
    /// Holds only the message; no inner exception or field name is kept.
    /// </summary>
    public MissingCSVFieldException(string message) : base(message)
    {
    }
}
