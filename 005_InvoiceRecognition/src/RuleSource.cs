using System.Collections.Generic;

namespace InvoiceRecognition;

/// <summary>
/// Where a mined field's labels were read from: the kind of source, its labels, where and on which page.
/// </summary>
public sealed record RuleSource(RuleSourceKind Kind, IReadOnlyList<string> Labels, string Where, int Page);
