using System;

namespace MelroLia;

/// <summary>
/// Facts gathered about one embedded file entry; Matches ties a stream name back to this entry.
/// </summary>
public sealed class PdfEmbeddedFileFacts
{
	private bool _hasRelationship;
	/// <summary>
	/// Strings start empty rather than null so unset names never match in Matches.
	/// </summary>
	private string _name = string.Empty;
	private string _fileName = string.Empty;
	private string _fileNameF = string.Empty;
	private string _relationship = string.Empty;
	private string _mimeType = string.Empty;
	private bool _inCatalogAf;
	private long _size;
	private int _page;
	private int _objectNumber;

	/// <summary>The PDF name key of the embedded file entry.</summary>
	public string Name
	{
		get => _name;
		set => _name = value;
	}

	/// <summary>The file name of the embedded file.</summary>
	public string FileName
	{
		get => _fileName;
		set => _fileName = value;
	}

	public string FileNameF
	{
		get => _fileNameF;
		set => _fileNameF = value;
	}

	public bool HasRelationship
	{
		get => _hasRelationship;
		set => _hasRelationship = value;
	}

	public string Relationship
	{
		get => _relationship;
		set => _relationship = value;
	}

	/// <summary>IANA MIME type identifying the file content.</summary>
	public string MimeType
	{
		get => _mimeType;
		set => _mimeType = value;
	}

	/// <summary>Whether the entry is listed in Catalog/AF.</summary>
	public bool InCatalogAf
	{
		get => _inCatalogAf;
		set => _inCatalogAf = value;
	}

	/// <summary>File size in bytes.</summary>
	public long Size
	{
		get => _size;
		set => _size = value;
	}

	public int Page
	{
		get => _page;
		set => _page = value;
	}

	/// <summary>PDF object number of the embedded file stream.</summary>
	public int ObjectNumber
	{
		get => _objectNumber;
		set => _objectNumber = value;
	}

	/// <summary>Whether this facts entry matches the specified stream name.</summary>
	public bool Matches(string name)
	{
		// A null or empty name never matches, even an entry whose names are all unset.
		if (string.IsNullOrEmpty(name))
		{
			return false;
		}

		// Any one of the three names suffices; comparison ignores case, so "Data.XML" matches
		// "data.xml".
		return SameName(FileName, name)
			|| SameName(FileNameF, name)
			|| SameName(Name, name);
	}

	private static bool SameName(string candidate, string name)
	{
		return !string.IsNullOrEmpty(candidate)
			&& string.Equals(candidate, name, StringComparison.OrdinalIgnoreCase);
	}
}
