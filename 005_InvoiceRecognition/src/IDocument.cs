/*
 * Contract for a disposable invoice document that exposes its source name, page count, metadata,
 * bookmarks, attachments, form fields and pages by index.
 */
using System;
using System.Collections.Generic;

internal interface IInvoiceDocument : IDisposable
{
	string SourceName { get; }
	int PageCount();
	DocumentInfo Info();
	IReadOnlyList<NamedIndex> Bookmarks();
	IReadOnlyList<ResourceKey> Attachments();
	IReadOnlyList<FormField2> GetFormFields();
	IInvoicePage GetPage(int pageIndex);
}
