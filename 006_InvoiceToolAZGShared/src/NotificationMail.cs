/*
 * Immutable outgoing mail with a recipient list, subject and body.
 */
using System.Collections.Generic;

namespace PrisaRel;
public sealed record NotificationMail(IReadOnlyList<string> To, string Subject, string Body);
