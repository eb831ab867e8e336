/*
 * Reads a PDF's structure into one PdfEnvelopeFacts object by running a fixed sequence of guarded
 * blocks, each filling its own part of the result. The catalog block sets flags from the root
 * dictionary. The attachment block lists the document's attachments and matches each one against
 * the catalog /AF entries by object number or file name. The page block walks a bounded number of
 * pages, counting distinct fonts in page resources and annotation appearances and collecting
 * FileAttachment annotations not already listed. The element helpers at the end resolve indirect
 * references and turn library exceptions into null or empty results, so callers test for absence
 * instead of catching.
 */
using System;
using System.Collections.Generic;
using Patagames.Pdf.Net;
using Patagames.Pdf.Net.BasicTypes;
using Patagames.Pdf.Net.Wrappers;

namespace MelroLia
{
    /// <summary>
    /// Extracts <see cref="PdfEnvelopeFacts"/> from a Patagames <see cref="PdfDocument"/>. The reading is
    /// read-only: attachments are listed via <see cref="PdfDocument.Attachments"/>, stream bytes are never
    /// read and the trailer dictionary is never modified.
    /// </summary>
    public static class PdfEnvelopeReader
    {
        /// <summary>
        /// Caps how many pages ScanPages walks; PageCount still reports the full total. For
        /// example, a 120-page document gets PageCount 120 and PagesScanned 50.
        /// </summary>
        public const int MaxPagesForFontScan = 50;
        /// <summary>
        /// Bounds two recursions. WalkResources stops entering Form XObjects once depth reaches 4,
        /// while ScanActionForMarkers returns only when depth exceeds 4, so it inspects actions at
        /// depths 0 through 4.
        /// </summary>
        public const int MaxFormDepth = 4;

        /// <summary>
        /// Reads all facts. Never throws — per-block errors are collected into
        /// <see cref="PdfEnvelopeFacts.ReadErrors"/>.
        /// </summary>
        public static PdfEnvelopeFacts Read(PdfDocument doc)
        {
            // The result is created before the null check, so a null document still yields a
            // usable object with Failed set.
            var e = new PdfEnvelopeFacts();
            if (doc == null)
            {
                e.Failed = true;
                e.ReadErrors.Add("Document is null.");
                return e;
            }

            // The order matters: Attachments must run before Pages, because ScanPages seeds its
            // duplicate filter from e.EmbeddedFiles. Each block is guarded on its own, so a
            // failure in one does not stop the later blocks.
            Guard(e, "Version", () => { e.PdfVersion = doc.Version; });
            Guard(e, "Encrypt", () => { e.IsEncrypted = IsEncrypted(doc); });
            Guard(e, "Metadata", () => { e.Xmp = doc.Metadata ?? string.Empty; });
            Guard(e, "Catalog", () => ScanCatalog(doc, e));
            Guard(e, "Attachments", () => ScanAttachments(doc, e));
            Guard(e, "Info", () => ScanInfo(doc, e));
            Guard(e, "Pages", () => ScanPages(doc, e));
            return e;
        }

        /// <summary>
        /// Records the inner exception's message when there is one, prefixed with the block label,
        /// e.g. "Pages: ...". Anything the failing block wrote to e before throwing stays there.
        /// </summary>
        private static void Guard(PdfEnvelopeFacts e, string block, Action work)
        {
            try
            {
                work();
            }
            catch (Exception ex)
            {
                e.ReadErrors.Add(block + ": " + (ex.InnerException ?? ex).Message);
            }
        }

        /// <summary>
        /// Uses two tests. A SecurityRevision above 0 counts first; otherwise the presence of
        /// /Encrypt in the trailer decides. An exception in either test is treated as "not
        /// encrypted" for that test only.
        /// </summary>
        private static bool IsEncrypted(PdfDocument doc)
        {
            bool encrypted = false;
            try { encrypted = doc.SecurityRevision > 0; } catch { /* property not available */ }
            if (!encrypted)
            {
                try { encrypted = doc.Trailer != null && doc.Trailer.ContainsKey("Encrypt"); } catch { }
            }
            return encrypted;
        }

        private static void ScanCatalog(PdfDocument doc, PdfEnvelopeFacts e)
        {
            PdfTypeDictionary root = doc.Root;
            if (root == null) return;

            PdfTypeArray af = GetArray(root, "AF");
            // Counts raw array entries, including null or non-dictionary ones that ScanAttachments
            // later skips.
            e.CatalogAfCount = af == null ? 0 : af.Count;

            PdfTypeDictionary names = GetDictionary(root, "Names");
            if (names != null)
            {
                // Only the presence of the key is recorded; the name tree itself is not walked
                // here.
                e.HasEmbeddedFilesNameTree = names.ContainsKey("EmbeddedFiles");
                // HasJavaScript is only ever set to true in this class, never reset. Here, the
                // catalog /AA entry, the open action, page /AA entries and annotation actions can
                // each raise it.
                if (names.ContainsKey("JavaScript"))
                    e.HasJavaScript = true;
            }

            PdfTypeArray intents = GetArray(root, "OutputIntents");
            e.OutputIntentCount = intents == null ? 0 : intents.Count;

            if (root.ContainsKey("AA"))
                e.HasJavaScript = true;

            // An /OpenAction given as a destination array is not a dictionary, so GetDictionary
            // returns null and no action scan happens.
            PdfTypeDictionary openAction = GetDictionary(root, "OpenAction");
            if (openAction != null)
                ScanActionForMarkers(openAction, e, 0);

            PdfTypeDictionary acro = GetDictionary(root, "AcroForm");
            if (acro != null && acro.ContainsKey("XFA"))
                e.HasXfa = true;
        }

        #region Attachments

        /// <summary>
        /// Works in two phases. First it collects the object numbers and UF/F names of the catalog
        /// /AF entries; then it builds one PdfEmbeddedFileFacts per attachment and marks whether
        /// the catalog references it.
        /// </summary>
        private static void ScanAttachments(PdfDocument doc, PdfEnvelopeFacts e)
        {
            var catalogAfRefs = new HashSet<int>();
            var catalogAfPredicates = new List<string>();
            // Has its own try block so that a failure while reading /AF is logged as "Catalog.AF"
            // and the attachment listing still runs.
            try
            {
                PdfTypeArray af = GetArray(doc.Root, "AF");
                if (af != null)
                {
                    for (int i = 0; i < af.Count; i++)
                    {
                        PdfTypeBase item = af[i];
                        if (item == null) continue;
                        PdfTypeIndirect indirect = item as PdfTypeIndirect;
                        if (indirect != null)
                        {
                            // The reference's number is recorded before it is dereferenced. Direct
                            // items that carry an object number are recorded as well.
                            catalogAfRefs.Add(indirect.Number);
                            item = indirect.Direct;
                        }
                        else if (item.ObjectNumber > 0)
                        {
                            catalogAfRefs.Add(item.ObjectNumber);
                        }

                        PdfTypeDictionary filespec = item as PdfTypeDictionary;
                        if (filespec != null)
                        {
                            // Both names are added even when empty; the match below ignores empty
                            // entries.
                            catalogAfPredicates.Add(GetAsString(filespec, "UF"));
                            catalogAfPredicates.Add(GetAsString(filespec, "F"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                e.ReadErrors.Add("Catalog.AF: " + ex.Message);
            }

            PdfAttachmentCollection attachments = doc.Attachments;
            if (attachments == null) return;

            foreach (PdfAttachment att in attachments)
            {
                var item = new PdfEmbeddedFileFacts();
                // Each library property is read in its own try block, so one unreadable field
                // leaves only that field unset.
                try { item.Name = att.Name ?? string.Empty; } catch { }

                PdfFileSpecification spec = null;
                try { spec = att.FileSpecification; } catch { }
                PdfTypeDictionary fsDict = null;
                try { fsDict = spec == null ? null : spec.Dictionary; } catch { }

                if (fsDict != null)
                {
                    item.FileNameF = GetAsString(fsDict, "F");
                    string uf = GetAsString(fsDict, "UF");
                    // UF is preferred over F. For example, UF "résumé.pdf" with F "resume.pdf"
                    // gives FileName "résumé.pdf" and FileNameF "resume.pdf".
                    item.FileName = uf.Length > 0 ? uf : item.FileNameF;
                    item.HasRelationship = fsDict.ContainsKey("AFRelationship");
                    item.Relationship = GetAsName(fsDict, "AFRelationship");
                    item.MimeType = GetAttachmentMime(fsDict);
                    int objNum = 0;
                    try { objNum = fsDict.ObjectNumber; } catch { }
                    item.ObjectNumber = objNum;
                    // The attachment counts as in the catalog /AF when its object number matches,
                    // or when any non-empty /AF name ordinally equals FileName or FileNameF. The
                    // name comparison is case-sensitive.
                    item.InCatalogAf = (objNum > 0 && catalogAfRefs.Contains(objNum))
                        || (catalogAfPredicates.Count > 0 && catalogAfPredicates.Exists(
                                delegate (string p) { return p.Length > 0 && (string.Equals(p, item.FileName, StringComparison.Ordinal) || string.Equals(p, item.FileNameF, StringComparison.Ordinal)); }));
                }

                // Fallback chain for the name: UF, then F, then the specification's FileName, then
                // the attachment's Name.
                if (item.FileName.Length == 0)
                {
                    try { item.FileName = spec == null ? string.Empty : (spec.FileName ?? string.Empty); } catch { }
                }
                if (item.FileName.Length == 0)
                    item.FileName = item.Name;

                // The /EF stream Subtype is tried first; EmbeddedFile.FileType is used only when
                // that gives an empty string.
                if (item.MimeType.Length == 0)
                {
                    try { item.MimeType = spec == null ? string.Empty : (spec.EmbeddedFile == null ? string.Empty : (spec.EmbeddedFile.FileType ?? string.Empty)); }
                    catch { }
                }
                // Size stays 0 when there is no specification or no embedded file.
                try { item.Size = spec == null ? 0 : (spec.EmbeddedFile == null ? (int?)null : spec.EmbeddedFile.FileSize) ?? 0; } catch { }

                e.EmbeddedFiles.Add(item);
            }
        }

        /// <summary>
        /// Prefers the UF stream in /EF over the F stream. Only the #2F escape is decoded, so
        /// "application#2Fpdf" becomes "application/pdf".
        /// </summary>
        private static string GetAttachmentMime(PdfTypeDictionary filespecDict)
        {
            PdfTypeDictionary embedded = GetDictionary(filespecDict, "EF");
            if (embedded == null) return string.Empty;
            PdfTypeDictionary stream = GetDictionary(embedded, "UF") ?? GetDictionary(embedded, "F");
            if (stream == null) return string.Empty;
            string raw = GetAsName(stream, "Subtype");
            return raw.Replace("#2F", "/").Replace("#2f", "/");
        }

        #endregion

        #region Info

        /// <summary>
        /// Copies only these six keys and skips empty values. A key missing from e.Info therefore
        /// means the entry was absent or empty.
        /// </summary>
        private static void ScanInfo(PdfDocument doc, PdfEnvelopeFacts e)
        {
            PdfTypeDictionary info = doc.Info;
            if (info == null) return;
            string[] known = { "Title", "Author", "Producer", "Subject", "Creator", "Keywords" };
            foreach (string key in known)
            {
                string v = GetAsString(info, key);
                if (v.Length > 0)
                    e.Info[key] = v;
            }
        }

        #endregion

        #region Pages / page-tree fonts

        private static void ScanPages(PdfDocument doc, PdfEnvelopeFacts e)
        {
            PdfPageCollection pages = doc.Pages;
            if (pages == null) return;
            int total = pages.Count;
            e.PageCount = total;
            int limit = Math.Min(total, MaxPagesForFontScan);

            // These sets are shared across all pages and across both page resources and appearance
            // streams, so a font is counted once no matter where it appears again. The annotation
            // counts therefore cover only fonts first reached through an appearance stream, in
            // walk order.
            var visitedFonts = new HashSet<int>();
            var visitedForms = new HashSet<int>();
            int fontCount = 0, embCount = 0, annotFontCount = 0, annotEmbCount = 0;

            // Seeded with the numbers of attachments already listed, so a FileAttachment
            // annotation pointing at the same filespec is not added twice.
            var knownAttachmentRefs = new HashSet<int>();
            foreach (PdfEmbeddedFileFacts f in e.EmbeddedFiles)
                if (f.ObjectNumber > 0) knownAttachmentRefs.Add(f.ObjectNumber);

            for (int idx = 0; idx < limit; idx++)
            {
                // Errors are caught per page, so one bad page is logged as "Page n" with a 1-based
                // number and the loop continues.
                try
                {
                    PdfPage page = pages[idx];
                    PdfTypeDictionary pageDict = page == null ? null : page.Dictionary;
                    if (pageDict == null) continue;

                    WalkResources(GetDictionary(pageDict, "Resources"), visitedFonts, visitedForms, ref fontCount, ref embCount, 0);

                    if (pageDict.ContainsKey("AA"))
                        e.HasJavaScript = true;

                    PdfTypeArray annots = GetArray(pageDict, "Annots");
                    if (annots != null)
                    {
                        for (int i = 0; i < annots.Count; i++)
                        {
                            PdfTypeDictionary annot = Direct(annots[i]) as PdfTypeDictionary;
                            if (annot == null) continue;
                            if (annot.ContainsKey("AA"))
                                e.HasJavaScript = true;
                            PdfTypeDictionary aa = GetDictionary(annot, "AA");
                            if (aa != null)
                                foreach (string trigger in aa.Keys)
                                    ScanActionForMarkers(GetDictionary(aa, trigger), e, 0);
                            WalkAppearance(GetDictionary(annot, "AP"), visitedFonts, visitedForms, ref annotFontCount, ref annotEmbCount);
                            // The page number passed on is 1-based.
                            if (GetAsName(annot, "Subtype") == "FileAttachment")
                                ProcessFilespecRef(annot, idx + 1, knownAttachmentRefs, e);
                        }
                    }
                }
                catch (Exception ex)
                {
                    e.ReadErrors.Add("Page " + (idx + 1) + ": " + ex.Message);
                }
            }

            // Set to the limit even when some pages failed inside the loop.
            e.PagesScanned = limit;
            e.FontCount = fontCount + annotFontCount;
            e.EmbeddedFontCount = embCount + annotEmbCount;
            e.AnnotationFontCount = annotFontCount;
            e.AnnotationEmbeddedFontCount = annotEmbCount;
        }

        /// <summary>
        /// Walks the appearance streams of an annotation (each state entry may be a stream or a dictionary
        /// of streams) and counts the fonts of their resources.
        /// </summary>
        private static void WalkAppearance(
            PdfTypeDictionary appearance, HashSet<int> visitedFonts, HashSet<int> visitedForms,
            ref int fontCount, ref int embCount)
        {
            // Checks the normal, rollover and down states. Each state is either one stream or a
            // dictionary of sub-states, such as the on/off states of a checkbox. The form depth
            // restarts at 0 for each appearance stream.
            if (appearance == null) return;

            string[] states = { "N", "R", "D" };
            foreach (string state in states)
            {
                PdfTypeBase item = GetItem(appearance, state);
                PdfTypeStream stream = item as PdfTypeStream;
                if (stream != null)
                {
                    // Resources live in the stream's own dictionary.
                    WalkResources(GetDictionary(TryGetDictionary(stream), "Resources"), visitedFonts, visitedForms, ref fontCount, ref embCount, 0);
                    continue;
                }

                PdfTypeDictionary subStates = item as PdfTypeDictionary;
                if (subStates == null) continue;
                foreach (string key in subStates.Keys)
                {
                    PdfTypeStream stateStream = GetItem(subStates, key) as PdfTypeStream;
                    if (stateStream != null)
                        WalkResources(GetDictionary(TryGetDictionary(stateStream), "Resources"), visitedFonts, visitedForms, ref fontCount, ref embCount, 0);
                }
            }
        }

        /// <summary>
        /// Walks a resource node's /Font entries, recurses into Form XObjects up to <see cref="MaxFormDepth"/>
        /// and ignores Image XObjects (stream bytes are never loaded).
        /// </summary>
        private static void WalkResources(
            PdfTypeDictionary resourcesNode, HashSet<int> visitedFonts, HashSet<int> visitedForms,
            ref int fontCount, ref int embCount, int depth)
        {
            // Counts every font in this node's /Font entry, then, if depth allows, descends into
            // the /Resources of each Form XObject.
            if (resourcesNode == null) return;

            PdfTypeDictionary fontDict = GetDictionary(resourcesNode, "Font");
            if (fontDict != null)
            {
                foreach (string fontKey in fontDict.Keys)
                {
                    PdfTypeBase fontRef = null;
                    try { fontDict.TryGetValue(fontKey, out fontRef); } catch { }
                    PdfTypeIndirect indirectFont = fontRef as PdfTypeIndirect;
                    // The object number comes from the indirect reference, or else from the font
                    // itself. Fonts with no number are never deduplicated and are counted each
                    // time they are met.
                    int objectNumber = indirectFont == null ? 0 : indirectFont.Number;
                    PdfTypeDictionary font = Direct(fontRef) as PdfTypeDictionary;
                    if (font == null) continue;
                    if (objectNumber == 0)
                    {
                        try { objectNumber = font.ObjectNumber; } catch { }
                    }
                    if (objectNumber > 0 && !visitedFonts.Add(objectNumber)) continue;
                    fontCount++;
                    if (IsEmbeddedFont(font)) embCount++;
                }
            }

            // Fonts at this depth have already been counted, so a form at the maximum depth has
            // its fonts counted but its own XObjects are not entered.
            if (depth >= MaxFormDepth) return;

            PdfTypeDictionary xobjDict = GetDictionary(resourcesNode, "XObject");
            if (xobjDict == null) return;

            foreach (string resourceKey in xobjDict.Keys)
            {
                PdfTypeBase item = null;
                try { xobjDict.TryGetValue(resourceKey, out item); } catch { }
                PdfTypeIndirect indirectItem = item as PdfTypeIndirect;
                int objectNumber = indirectItem == null ? 0 : indirectItem.Number;
                // The number is recorded before the subtype check, so image XObjects are
                // remembered too. A form reached twice is walked once, which also stops cycles
                // between indirect forms.
                if (objectNumber > 0 && !visitedForms.Add(objectNumber)) continue;

                PdfTypeBase directItem = Direct(item);
                PdfTypeDictionary xobject = directItem as PdfTypeDictionary;
                // An XObject is normally a stream; its dictionary is taken from the stream.
                if (xobject == null)
                {
                    PdfTypeStream stream = directItem as PdfTypeStream;
                    if (stream != null)
                        xobject = TryGetDictionary(stream);
                }
                if (xobject == null || GetAsName(xobject, "Subtype") != "Form") continue;

                WalkResources(
                    GetDictionary(xobject, "Resources"),
                    visitedFonts,
                    visitedForms,
                    ref fontCount,
                    ref embCount,
                    depth + 1);
            }
        }

        private static PdfTypeDictionary TryGetDictionary(PdfTypeStream stream)
        {
            try { return stream == null ? null : stream.Dictionary; }
            catch { return null; }
        }

        /// <summary>
        /// Accepts only a /FS filespec that has /EF, i.e. one that embeds a file. It skips the
        /// filespec when its number is already known from the attachments or an earlier annotation;
        /// filespecs without a number are never filtered.
        /// </summary>
        private static void ProcessFilespecRef(PdfTypeDictionary annot, int page, HashSet<int> knownRefs, PdfEnvelopeFacts e)
        {
            PdfTypeBase fileItem = null;
            try { annot.TryGetValue("FS", out fileItem); } catch { }
            PdfTypeIndirect indirect = fileItem as PdfTypeIndirect;
            int objectNumber = indirect == null ? 0 : indirect.Number;
            PdfTypeDictionary fsDict = Direct(fileItem) as PdfTypeDictionary;
            if (fsDict == null || GetDictionary(fsDict, "EF") == null) return;
            if (objectNumber > 0 && !knownRefs.Add(objectNumber)) return;

            PdfEmbeddedFileFacts f = new PdfEmbeddedFileFacts
            {
                Page = page,
                ObjectNumber = objectNumber,
                FileNameF = GetAsString(fsDict, "F"),
                HasRelationship = fsDict.ContainsKey("AFRelationship"),
                Relationship = GetAsName(fsDict, "AFRelationship"),
                MimeType = GetAttachmentMime(fsDict)
            };
            string uf = GetAsString(fsDict, "UF");
            f.FileName = uf.Length > 0 ? uf : f.FileNameF;
            // An annotation has no attachment Name, so Name mirrors the chosen file name.
            f.Name = f.FileName;
            e.AnnotationFiles.Add(f);
        }

        /// <summary>
        /// Type3 fonts count as embedded outright. A Type0 font is judged by its first descendant's
        /// descriptor. Any other font counts as embedded when its descriptor has FontFile,
        /// FontFile2 or FontFile3.
        /// </summary>
        private static bool IsEmbeddedFont(PdfTypeDictionary fontDict)
        {
            string subtype = GetAsName(fontDict, "Subtype");
            if (subtype == "Type3") return true;

            PdfTypeDictionary target = fontDict;
            if (subtype == "Type0")
            {
                PdfTypeArray descendants = GetArray(fontDict, "DescendantFonts");
                if (descendants != null && descendants.Count > 0)
                    target = Direct(descendants[0]) as PdfTypeDictionary ?? fontDict;
            }

            PdfTypeDictionary descriptor = GetDictionary(target, "FontDescriptor");
            if (descriptor == null) return false;
            return descriptor.ContainsKey("FontFile") || descriptor.ContainsKey("FontFile2") || descriptor.ContainsKey("FontFile3");
        }
        #endregion

        #region Actions / XFA deep scan

        /// <summary>
        /// Recursively inspects an action dictionary and its /Next chain for JavaScript and Launch markers.
        /// Bounded at <see cref="MaxFormDepth"/>.
        /// </summary>
        private static void ScanActionForMarkers(PdfTypeDictionary dict, PdfEnvelopeFacts e, int depth)
        {
            // With MaxFormDepth 4, a chain of at most five actions is inspected.
            if (dict == null || depth > MaxFormDepth) return;

            string s = GetAsName(dict, "S");
            if (s == "JavaScript")
                e.HasJavaScript = true;
            else if (s == "Launch")
                e.HasLaunchAction = true;

            // /Next may be one action dictionary or an array of them; at each level only the first
            // 8 array entries are followed.
            PdfTypeBase next = GetItem(dict, "Next");
            PdfTypeDictionary single = next as PdfTypeDictionary;
            if (single != null)
            {
                ScanActionForMarkers(single, e, depth + 1);
                return;
            }
            PdfTypeArray nextArr = next as PdfTypeArray;
            if (nextArr != null)
            {
                for (int i = 0; i < nextArr.Count && i < 8; i++)
                    ScanActionForMarkers(Direct(nextArr[i]) as PdfTypeDictionary, e, depth + 1);
            }
        }

        #endregion

        #region Element helpers

        /// <summary>
        /// Resolves an indirect reference to its target. If resolving throws, the item itself is
        /// returned unchanged.
        /// </summary>
        private static PdfTypeBase Direct(PdfTypeBase item)
        {
            if (item == null) return null;
            try
            {
                PdfTypeIndirect ind = item as PdfTypeIndirect;
                if (ind != null)
                    return ind.Direct;
                return item.GetDirect() ?? item;
            }
            catch { return item; }
        }

        /// <summary>
        /// Returns null for a null dictionary, an empty key, a missing or null value, or any
        /// exception; otherwise it returns the value already dereferenced.
        /// </summary>
        private static PdfTypeBase GetItem(PdfTypeDictionary dict, string key)
        {
            if (dict == null || string.IsNullOrEmpty(key)) return null;
            try
            {
                PdfTypeBase item;
                if (!dict.TryGetValue(key, out item) || item == null) return null;
                return Direct(item);
            }
            catch { return null; }
        }

        /// <summary>
        /// A stream value also qualifies here, and its dictionary is returned; this is what lets
        /// callers read /Resources or /Subtype from streams.
        /// </summary>
        private static PdfTypeDictionary GetDictionary(PdfTypeDictionary dict, string key)
        {
            PdfTypeBase item = GetItem(dict, key);
            PdfTypeDictionary direct = item as PdfTypeDictionary;
            if (direct != null) return direct;
            PdfTypeStream stream = item as PdfTypeStream;
            if (stream != null)
            {
                try { return stream.Dictionary; } catch { }
            }
            return null;
        }

        private static PdfTypeArray GetArray(PdfTypeDictionary dict, string key) =>
            GetItem(dict, key) as PdfTypeArray;

        /// <summary>
        /// Prefers a name and falls back to a string. GetAsString below tries them in the opposite
        /// order.
        /// </summary>
        private static string GetAsName(PdfTypeDictionary dict, string key)
        {
            PdfTypeBase item = GetItem(dict, key);
            PdfTypeName name = item as PdfTypeName;
            if (name != null)
            {
                try { return name.Value ?? string.Empty; }
                catch { }
            }
            PdfTypeString pdf = item as PdfTypeString;
            if (pdf != null) return AsString(pdf);
            return string.Empty;
        }

        private static string GetAsString(PdfTypeDictionary dict, string key)
        {
            PdfTypeBase item = GetItem(dict, key);
            PdfTypeString s = item as PdfTypeString;
            if (s != null) return AsString(s);
            PdfTypeName name = item as PdfTypeName;
            if (name != null)
            {
                try { return name.Value ?? string.Empty; }
                catch { }
            }
            return string.Empty;
        }

        /// <summary>
        /// Tries the Unicode reading first; when that is empty or throws, the ANSI reading is used.
        /// </summary>
        private static string AsString(PdfTypeString s)
        {
            try
            {
                string u = s.UnicodeString;
                if (!string.IsNullOrEmpty(u)) return u;
            }
            catch { }
            try { return s.AnsiString ?? string.Empty; }
            catch { return string.Empty; }
        }

        #endregion
    }
}
