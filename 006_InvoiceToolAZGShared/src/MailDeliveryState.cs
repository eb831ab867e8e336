using System;

namespace PrisaRel;

/// <summary>
/// Why outgoing mail is failing, stored as JSON.
/// </summary>
public sealed class MailDeliveryState
{
    /// <summary>
    /// Set once when a fresh state is created; later failures keep it.
    /// </summary>
    public DateTime FirstFailureUtc
    {
        get;
        set;
    }

    public DateTime LastFailureUtc
    {
        get;
        set;
    }

    public String LastError
    {
        get;
        set;
    } = String.Empty;

    public Int32 Failures
    {
        get;
        set;
    }
}
