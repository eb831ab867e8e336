/*
 * Checks a PDF carrying an embedded invoice XML against the expected PDF/A envelope and hybrid
 * invoice XMP metadata. Apply decides whether a check can run and then calls Evaluate. Evaluate
 * reads the XMP packet through ParseXmp, picks the embedded XML attachment, and appends one
 * finding per deviation while filling a PdfEnvelopeInfo summary. Apply copies those findings into
 * the ValidationResult and updates its counters, so Evaluate can also run on its own with a
 * caller-owned list. XMP reading first tries a real XML parse and falls back to regex scanning of
 * prefixed tags when that fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace MelroLia
{
    public static class PdfEnvelopeCheck
    {
        /// <summary>
        /// Evaluate compares the declared extension schema URI with this value ordinally, so the
        /// exact string, including its trailing '#', is required; IsEnvelopeNamespace also accepts
        /// it outright.
        /// </summary>
        public const string FxNamespaceUri = "urn:factur-x:pdfa:CrossIndustryDocument:invoice:1p0#";

        public const string ZugferdNamespaceUri = "urn:zugferd:pdfa:CrossIndustryDocument:invoice:1p0#";

        /// <summary>
        /// Properties in this namespace feed only Part and Conformance; ParseXmpValue handles them
        /// before the envelope namespace test.
        /// </summary>
        public const string PdfAIdNamespaceUri = "http://www.aiim.org/pdfa/ns/id/";

        /// <summary>
        /// Namespace of the namespaceURI and prefix properties that ParseSchemaDescriptions and
        /// DescriptionValue look for.
        /// </summary>
        public const string PdfASchemaNamespaceUri = "http://www.aiim.org/pdfa/ns/schema#";

        public const string PdfAExtensionNamespaceUri = "http://www.aiim.org/pdfa/ns/extension/";

        public const string DcNamespaceUri = "http://purl.org/dc/elements/1.1/";

        public const string PdfNamespaceUri = "http://ns.adobe.com/pdf/1.3/";

        public const string XmpNamespaceUri = "http://ns.adobe.com/xap/1.0/";

        /// <summary>
        /// This name also appears in HybridDocumentFileNames, so it passes the name lists but draws
        /// its own warning when used as the attachment name.
        /// </summary>
        public const string LegacyZugferd20FileName = "zugferd-invoice.xml";

        /// <summary>
        /// Matched ordinally, so case matters: "invoice" draws a DocumentType warning.
        /// </summary>
        public static readonly string[] HybridDocumentTypes = new[] { "INVOICE", "CREDITNOTE", "DEBITNOTE", "CORRECTION" };

        /// <summary>
        /// Both sides are compared after Normalize, so spacing, hyphens, underscores and case do
        /// not matter; "basic-wl" matches "BASIC WL".
        /// </summary>
        public static readonly string[] HybridConformanceLevels = new[] { "MINIMUM", "BASIC WL", "BASIC", "EN16931", "EN16931", "EXTENDED", "XRECHNUNG" };

        public static readonly string[] HybridDocumentFileNames = new[] { "factur-x.xml", "zugferd-invoice.xml", "xrechnung.xml" };

        /// <summary>
        /// Version list used only when the invoice is not XRechnung.
        /// </summary>
        public static readonly string[] HybridVersions = new[] { "1.0", "2.01", "2.02", "2.03", "2.04" };

        public static void Apply(ValidationResult result, PdfEnvelopeFacts facts, bool isPdf, string embeddedFileName, OptionsValidation options)
        {
            // With no result there is nothing to record on, so the method returns silently.
            if (result == null)
            {
                return;
            }

            try
            {
                // The gates run in this order, and each leaves a status explaining why no check
                // ran: not a PDF, disabled by options, XML not checked, PDF unreadable.
                if (!isPdf)
                {
                    result.PdfEnvelope = PdfEnvelopeInfo.NotApplicable();
                    return;
                }

                // A null options object does not disable the check.
                if (options != null && !options.CheckPdfEnvelope)
                {
                    result.PdfEnvelope = PdfEnvelopeInfo.NotChecked("PDF envelope conformance checking is disabled.");
                    return;
                }

                if (!result.IsChecked)
                {
                    result.PdfEnvelope = PdfEnvelopeInfo.NotChecked("The XML was not applicable for validation.");
                    return;
                }

                if (facts == null || facts.Failed)
                {
                    // Read errors are joined with "; "; when there are none, the message ends at
                    // "parsed".
                    string errorText = facts == null
                        ? string.Empty
                        : string.Join("; ", facts.ReadErrors);
                    result.PdfEnvelope = PdfEnvelopeInfo.NotChecked("The PDF could not be parsed" + (errorText.Length == 0 ? string.Empty : ": " + errorText));
                    return;
                }

                List<ValidationFinding> findings = new List<ValidationFinding>();
                // Evaluate gets a fresh list here, so the findings it returns are exactly the ones
                // to merge below.
                PdfEnvelopeInfo envelope = Evaluate(facts, GetXmlProfile(result), embeddedFileName, findings);
                result.PdfEnvelope = envelope;

                // With no findings, the result's counters and status stay as they are and Finalize
                // is not called.
                if (findings.Count == 0)
                {
                    return;
                }

                // Each finding is added to the result and counted under its severity; anything
                // other than Error or Warning counts as information, which matches Evaluate's own
                // tally.
                foreach (ValidationFinding finding in findings)
                {
                    result.Findings.Add(finding);
                    switch (finding.Severity)
                    {
                        case ValidationSeverity.Error:
                            result.ErrorCount++;
                            break;
                        case ValidationSeverity.Warning:
                            result.WarningCount++;
                            break;
                        default:
                            result.InformationCount++;
                            break;
                    }
                }

                // Finalize is rerun because the counts changed; the argument is whether the status
                // is currently SchemaError.
                result.Finalize(result.Status == ValidationStatus.SchemaError);
            }
            catch (Exception ex)
            {
                // A failure while logging is swallowed so that the envelope status below is still
                // set.
                try
                {
                    ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
                }
                catch
                {
                }

                // Any exception inside the check becomes a not-checked status carrying the
                // exception message instead of propagating to the caller.
                result.PdfEnvelope = PdfEnvelopeInfo.NotChecked("The PDF envelope check failed internally: " + ex.Message);
            }
        }

        /// <summary>Derives the profile key from the customization ID of the validated XML; a customization naming XRechnung yields the XRechnung key.</summary>
        public static string GetXmlProfile(ValidationResult result)
        {
            // A null result or customization becomes empty. The XRechnung key is matched as a
            // case-insensitive substring, so any casing of it inside the customization yields that
            // key; otherwise GetZugferdProfile decides.
            string customization = result == null ? string.Empty : (result.Customization ?? string.Empty);
            if (customization.IndexOf(ValidationEngine.ProfileXRechnung, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return ValidationEngine.ProfileXRechnung;
            }

            return ValidationEngine.GetZugferdProfile(customization);
        }

        /// <summary>Maps a profile key to the matching conformance level name; any other key yields an empty string.</summary>
        public static string GetProfileDisplayName(string profileKey)
        {
            // Keys are compared exactly and with case. The names returned use the spelling of
            // HybridConformanceLevels, so Evaluate can compare them with the XMP ConformanceLevel
            // through Normalize.
            string profile = profileKey ?? string.Empty;
            if (profile == ValidationEngine.ProfileMinimum)
            {
                return "MINIMUM";
            }

            if (profile == ValidationEngine.ProfileBasicWl)
            {
                return "BASIC WL";
            }

            if (profile == ValidationEngine.ProfileBasic)
            {
                return "BASIC";
            }

            if (profile == ValidationEngine.ProfileEn16931)
            {
                return "EN16931";
            }

            if (profile == ValidationEngine.ProfileExtended)
            {
                return "EXTENDED";
            }

            if (profile == ValidationEngine.ProfileXRechnung)
            {
                return "XRECHNUNG";
            }

            return string.Empty;
        }

        /// <summary>Evaluates the envelope facts against the expected PDF/A envelope and hybrid invoice metadata, appending a finding per deviation, and returns the summarised envelope information.</summary>
        public static PdfEnvelopeInfo Evaluate(PdfEnvelopeFacts facts, string xmlProfile, string embeddedFileName, List<ValidationFinding> findings)
        {
            // Null arguments are replaced so the rest can run without null checks; with a null
            // findings list, the deviations show only in the returned counts.
            if (facts == null)
            {
                facts = new PdfEnvelopeFacts();
            }

            if (findings == null)
            {
                findings = new List<ValidationFinding>();
            }

            if (xmlProfile == null)
            {
                xmlProfile = string.Empty;
            }

            // The caller's list may already hold findings, so only those added from this count on
            // are tallied into info.
            int findingsBefore = findings.Count;
            XmpData xmp = ParseXmp(facts.Xmp);
            // AnnotationFontsNotEmbedded is clamped at zero. AnnotationFilePages lists each page
            // once in sorted order, e.g. pages 3, 1, 3 give "1, 3".
            PdfEnvelopeInfo info = new PdfEnvelopeInfo
            {
                PdfVersion = facts.PdfVersionText,
                Encrypted = facts.IsEncrypted,
                HasXmp = !string.IsNullOrWhiteSpace(facts.Xmp),
                PdfAPart = xmp.Part,
                PdfAConformance = xmp.Conformance,
                HasExtensionSchema = xmp.SchemaDeclared,
                ExtensionSchemaUri = xmp.SchemaUri,
                ExtensionSchemaPrefix = xmp.SchemaPrefix,
                HasFxValues = xmp.HasFxValues,
                FxDocumentType = xmp.DocumentType,
                FxConformanceLevel = xmp.ConformanceLevel,
                FxDocumentFileName = xmp.DocumentFileName,
                FxVersion = xmp.Version,
                EmbeddedFileCount = facts.EmbeddedFiles.Count,
                HasOutputIntent = facts.OutputIntentCount > 0,
                FontCount = facts.FontCount,
                EmbeddedFontCount = facts.EmbeddedFontCount,
                AnnotationFontsNotEmbedded = Math.Max(0, facts.AnnotationFontCount - facts.AnnotationEmbeddedFontCount),
                AnnotationFileCount = facts.AnnotationFiles.Count,
                AnnotationFilePages = string.Join(", ", facts.AnnotationFiles.Select(f => f.Page).Distinct().OrderBy(p => p)),
                PageCount = facts.PageCount,
                PagesScanned = facts.PagesScanned,
                HasJavaScript = facts.HasJavaScript,
                HasLaunchAction = facts.HasLaunchAction,
                HasXfa = facts.HasXfa
            };

            // The requested name is tried first; the fallbacks below apply only when it is not
            // found.
            PdfEmbeddedFileFacts embedded = facts.FindEmbeddedFile(embeddedFileName);
            if (embedded == null)
            {
                // Fall back to the only embedded file, or else to the first embedded XML file.
                embedded = facts.EmbeddedFiles.Count == 1 ? facts.EmbeddedFiles[0] : null;
                if (embedded == null)
                {
                    embedded = facts.EmbeddedFiles.FirstOrDefault(f => f.FileName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase));
                }
            }

            // The envelope file name is the chosen attachment's name, else the requested name,
            // else empty, so it is never null for the length checks below.
            string envelopeFileName = embedded == null ? null : embedded.FileName;
            if (string.IsNullOrEmpty(envelopeFileName))
            {
                envelopeFileName = embeddedFileName ?? string.Empty;
            }

            info.EmbeddedFileName = envelopeFileName;
            // Without an attachment, the relationship and MIME type are empty and InCatalogAf is
            // false.
            info.EmbeddedRelationship = embedded?.Relationship ?? string.Empty;
            info.EmbeddedMimeType = embedded?.MimeType ?? string.Empty;
            info.EmbeddedInCatalogAf = embedded == null ? false : embedded.InCatalogAf;

            // Part is compared as the exact trimmed text read from pdfaid:part.
            bool pdfA3 = xmp.Part == "3";
            bool pdfA4 = xmp.Part == "4";
            if (!pdfA3 && !pdfA4)
            {
                // Anything other than PDF/A-3 or PDF/A-4 is an error. The text joins whatever was
                // found, e.g. part "2", conformance "B" and version "1.7" give "2 / B / 1.7 / XMP
                // metadata".
                AddFinding(findings, PdfEnvelopeRuleIds.Missing, ValidationSeverity.Error, Join(new[] { xmp.Part, xmp.Conformance, facts.PdfVersionText, info.HasXmp ? "XMP metadata" : string.Empty }), "XMP metadata", "Missing hybrid invoice metadata");
            }
            else if (pdfA3 && xmp.Conformance != "A" && xmp.Conformance != "B" && xmp.Conformance != "U")
            {
                // PDF/A-3 accepts conformance A, B or U; any other value, including empty, gives a
                // warning.
                AddFinding(findings, PdfEnvelopeRuleIds.Missing, ValidationSeverity.Warning, Join(new[] { xmp.Part, xmp.Conformance, facts.PdfVersionText, "XMP metadata" }), "XMP metadata", "Missing hybrid invoice metadata");
            }
            else if (pdfA4 && xmp.Conformance != "F")
            {
                // PDF/A-4 is expected with conformance F.
                AddFinding(findings, PdfEnvelopeRuleIds.Missing, ValidationSeverity.Warning, Join(new[] { xmp.Part, xmp.Conformance, facts.PdfVersionText, "XMP metadata" }), "XMP metadata", "Missing hybrid invoice metadata");
            }

            // An encrypted document gives a warning with empty text.
            if (facts.IsEncrypted)
            {
                AddFinding(findings, PdfEnvelopeRuleIds.Encrypted, ValidationSeverity.Warning, string.Empty, "PDF", "Document information");
            }

            // XRechnung is recognized from the XML profile or from the XMP ConformanceLevel, e.g.
            // "x-rechnung" normalizes to "XRECHNUNG". This flag switches the Version rule and the
            // relationship profile below.
            bool invoiceXml = xmlProfile == ValidationEngine.ProfileXRechnung || Normalize(xmp.ConformanceLevel) == "XRECHNUNG";

            if (!xmp.HasFxValues)
            {
                // Without any fx value, the remaining hybrid metadata checks are skipped. The text
                // separates a declared schema that lacks values from no schema at all.
                AddFinding(findings, PdfEnvelopeRuleIds.Extension, ValidationSeverity.Warning, xmp.SchemaDeclared ? "no fx:DocumentType" : "no extension schema", "XMP metadata", "Missing hybrid invoice metadata");
            }
            else
            {
                if (!xmp.SchemaDeclared)
                {
                    AddFinding(findings, PdfEnvelopeRuleIds.Extension, ValidationSeverity.Warning, string.Empty, "XMP metadata", "Missing hybrid invoice metadata");
                }
                else
                {
                    // URI and prefix must match exactly, with case; a prefix other than "fx" warns
                    // even when the URI is right.
                    if (!string.Equals(xmp.SchemaUri, FxNamespaceUri, StringComparison.Ordinal))
                    {
                        AddFinding(findings, PdfEnvelopeRuleIds.ExtensionSchemaUri, ValidationSeverity.Warning, xmp.SchemaUri, "XMP metadata", "Missing hybrid invoice metadata");
                    }

                    if (!string.Equals(xmp.SchemaPrefix, "fx", StringComparison.Ordinal))
                    {
                        AddFinding(findings, PdfEnvelopeRuleIds.ExtensionPrefix, ValidationSeverity.Warning, xmp.SchemaPrefix, "XMP metadata", "Missing hybrid invoice metadata");
                    }
                }

                if (!HybridDocumentTypes.Contains(xmp.DocumentType, StringComparer.Ordinal))
                {
                    AddFinding(findings, PdfEnvelopeRuleIds.DocumentType, ValidationSeverity.Warning, xmp.DocumentType, "XMP metadata", "Missing hybrid invoice metadata");
                }

                // A missing level normalizes to empty, matches no listed level, and therefore also
                // warns.
                if (!HybridConformanceLevels.Any(l => Normalize(l) == Normalize(xmp.ConformanceLevel)))
                {
                    AddFinding(findings, PdfEnvelopeRuleIds.ConformanceLevel, ValidationSeverity.Warning, xmp.ConformanceLevel, "XMP metadata", "Missing hybrid invoice metadata");
                }

                // File names are matched ignoring case; an empty DocumentFileName warns.
                if (!HybridDocumentFileNames.Contains(xmp.DocumentFileName, StringComparer.OrdinalIgnoreCase) && !string.Equals(xmp.DocumentFileName, LegacyZugferd20FileName, StringComparison.OrdinalIgnoreCase))
                {
                    AddFinding(findings, PdfEnvelopeRuleIds.DocumentFileName, ValidationSeverity.Warning, xmp.DocumentFileName, "XMP metadata", "Missing hybrid invoice metadata");
                }

                if (invoiceXml)
                {
                    // For XRechnung, any version made of digits, a dot and two digits passes, e.g.
                    // "2.03" or "3.00", while "1.0" and "2.3" warn.
                    if (!IsHybridVersion(xmp.Version))
                    {
                        AddFinding(findings, PdfEnvelopeRuleIds.Version, ValidationSeverity.Warning, xmp.Version, "XMP metadata", "Missing hybrid invoice metadata");
                    }
                }
                else if (!HybridVersions.Contains(xmp.Version, StringComparer.Ordinal))
                {
                    // Outside XRechnung, a version missing from HybridVersions warns here, and a
                    // listed version other than "1.0" warns in the next branch, so only "1.0"
                    // passes.
                    AddFinding(findings, PdfEnvelopeRuleIds.Version, ValidationSeverity.Warning, xmp.Version, "XMP metadata", "Missing hybrid invoice metadata");
                }
                else if (xmp.Version != "1.0")
                {
                    AddFinding(findings, PdfEnvelopeRuleIds.Version, ValidationSeverity.Warning, xmp.Version, "XMP metadata", "Missing hybrid invoice metadata");
                }

                // Checked only when both names are known, ignoring case, e.g. attachment
                // "factur-x.xml" against fx:DocumentFileName "xrechnung.xml" gives "factur-x.xml /
                // xrechnung.xml".
                if (xmp.DocumentFileName.Length > 0 && envelopeFileName.Length > 0 && !string.Equals(xmp.DocumentFileName, envelopeFileName, StringComparison.OrdinalIgnoreCase))
                {
                    AddFinding(findings, PdfEnvelopeRuleIds.FileNameMismatch, ValidationSeverity.Warning, Join(new[] { envelopeFileName, xmp.DocumentFileName }), "XML attachment", "Missing hybrid invoice metadata");
                }

                // Skipped when the XML profile has no display name or the XMP level is empty;
                // otherwise the two are compared after Normalize.
                string profileName = GetProfileDisplayName(xmlProfile);
                if (profileName.Length > 0 && xmp.ConformanceLevel.Length > 0 && Normalize(xmp.ConformanceLevel) != Normalize(profileName))
                {
                    AddFinding(findings, PdfEnvelopeRuleIds.ProfileMismatch, ValidationSeverity.Warning, Join(new[] { xmp.ConformanceLevel, profileName }), "XMP metadata", "Missing hybrid invoice metadata");
                }
            }

            // These checks need a located attachment; with none, only the name checks further down
            // can fire.
            if (embedded != null)
            {
                if (!embedded.InCatalogAf)
                {
                    // An attachment missing from the catalog's associated files is an error rather
                    // than a warning.
                    AddFinding(findings, PdfEnvelopeRuleIds.NotInCatalogAf, ValidationSeverity.Error, envelopeFileName, "file attachments", "Missing hybrid invoice metadata");
                }

                // The relationship rule uses the XML profile if known, else XRechnung when the XMP
                // level says so, else an empty key, which allows all three relationships.
                string[] allowedRelationships = GetAllowedRelationships(xmlProfile.Length > 0 ? xmlProfile : invoiceXml ? ValidationEngine.ProfileXRechnung : string.Empty);
                string expectedRelationships = string.Join(", ", allowedRelationships);
                // When no relationship is set, the text is an empty slot followed by the allowed
                // list. When the relationship is not allowed, the text is the actual value
                // followed by the list. Values are compared ordinally.
                if (!embedded.HasRelationship)
                {
                    AddFinding(findings, PdfEnvelopeRuleIds.Relationship, ValidationSeverity.Warning, Join(new[] { string.Empty, expectedRelationships }), "XML attachment", "Missing hybrid invoice metadata");
                }
                else if (!allowedRelationships.Contains(embedded.Relationship, StringComparer.Ordinal))
                {
                    AddFinding(findings, PdfEnvelopeRuleIds.Relationship, ValidationSeverity.Warning, Join(new[] { embedded.Relationship, expectedRelationships }), "XML attachment", "Missing hybrid invoice metadata");
                }
            }

            if (envelopeFileName.Length > 0)
            {
                // This test comes before the list check because the name is also in
                // HybridDocumentFileNames and would otherwise pass. It warns and names
                // factur-x.xml, while a name outside the list is an error.
                if (string.Equals(envelopeFileName, LegacyZugferd20FileName, StringComparison.OrdinalIgnoreCase))
                {
                    AddFinding(findings, PdfEnvelopeRuleIds.LegacyFileName, ValidationSeverity.Warning, Join(new[] { envelopeFileName, "factur-x.xml" }), "XML attachment", "Missing hybrid invoice metadata");
                }
                else if (!HybridDocumentFileNames.Contains(envelopeFileName, StringComparer.OrdinalIgnoreCase))
                {
                    AddFinding(findings, PdfEnvelopeRuleIds.LegacyFileName, ValidationSeverity.Error, envelopeFileName, "XML attachment", "Missing hybrid invoice metadata");
                }
            }

            if (facts.FontCount > facts.EmbeddedFontCount)
            {
                // The text gives the unembedded count, total fonts, pages scanned, page count and,
                // when any, the unembedded annotation fonts. For example, 10 fonts with 7
                // embedded, 2 of 5 pages scanned and 1 annotation font give "3 / 10 / 2 / 5 / 1".
                AddFinding(findings, PdfEnvelopeRuleIds.UnembeddedFonts, ValidationSeverity.Warning, Join(new[] { (facts.FontCount - facts.EmbeddedFontCount).ToString(), facts.FontCount.ToString(), facts.PagesScanned.ToString(), facts.PageCount.ToString(), info.AnnotationFontsNotEmbedded <= 0 ? string.Empty : info.AnnotationFontsNotEmbedded.ToString() }), info.AnnotationFontsNotEmbedded > 0 ? "Unembedded fonts, incl. annotations" : "Unembedded fonts", "Document information");
            }

            // Only annotation attachments without a relationship count. The list is materialized
            // so the repeated Count calls do not rerun the filter. The text gives the total, the
            // unregistered count and their sorted distinct pages.
            IEnumerable<PdfEmbeddedFileFacts> annotationFiles = facts.AnnotationFiles.Where(f => !f.HasRelationship).ToList();
            if (annotationFiles.Count() > 0)
            {
                AddFinding(findings, PdfEnvelopeRuleIds.UnregisteredPage, ValidationSeverity.Warning, Join(new[] { facts.AnnotationFiles.Count.ToString(), annotationFiles.Count().ToString(), string.Join(", ", annotationFiles.Select(f => f.Page).Distinct().OrderBy(p => p)) }), "file attachments", "Document information");
            }

            if (facts.HasJavaScript || facts.HasLaunchAction)
            {
                // One finding covers both kinds; an empty slot marks the absent one, e.g. only a
                // launch action gives " / Launch action".
                AddFinding(findings, PdfEnvelopeRuleIds.JavaScript, ValidationSeverity.Warning, Join(new[] { facts.HasJavaScript ? "JavaScript" : string.Empty, facts.HasLaunchAction ? "Launch action" : string.Empty }), "document actions", "Document information");
            }

            if (facts.HasXfa)
            {
                // XFA content is reported as a warning with no text.
                AddFinding(findings, PdfEnvelopeRuleIds.Xfa, ValidationSeverity.Warning, string.Empty, "XMP metadata", "Document information");
            }

            // The mismatch list is stored on info even when empty; a non-empty list adds a finding
            // at information level.
            string infoXmpMismatch = GetInfoXmpMismatch(facts.Info, xmp);
            info.InfoXmpMismatch = infoXmpMismatch;
            if (infoXmpMismatch.Length > 0)
            {
                AddFinding(findings, PdfEnvelopeRuleIds.InfoXmpMismatch, ValidationSeverity.Information, infoXmpMismatch, "document information", "Document information");
            }

            // A missing output intent is reported only for PDF/A-3 or PDF/A-4, and only as
            // information.
            if (facts.OutputIntentCount == 0 && (pdfA3 || pdfA4))
            {
                AddFinding(findings, PdfEnvelopeRuleIds.OutputIntent, ValidationSeverity.Information, string.Empty, "document catalog", "Document information");
            }

            // Only this call's findings are tallied into info, so FinalizeStatus runs on complete
            // counts.
            for (int i = findingsBefore; i < findings.Count; i++)
            {
                switch (findings[i].Severity)
                {
                    case ValidationSeverity.Error:
                        info.ErrorCount++;
                        break;
                    case ValidationSeverity.Warning:
                        info.WarningCount++;
                        break;
                    default:
                        info.InformationCount++;
                        break;
                }
            }

            info.FinalizeStatus();
            return info;
        }

        /// <summary>Returns the relationship values accepted for the embedded invoice XML of the given profile key.</summary>
        public static string[] GetAllowedRelationships(string profileKey)
        {
            // Keys are compared exactly; an unknown or empty key gets the same three values as
            // BASIC, EN16931 and EXTENDED.
            string profile = profileKey ?? string.Empty;
            if (profile == ValidationEngine.ProfileMinimum || profile == ValidationEngine.ProfileBasicWl)
            {
                return new[] { ValidationEngine.FxRelationshipData };
            }

            if (profile == ValidationEngine.ProfileXRechnung)
            {
                return new[] { ValidationEngine.FxRelationshipSource };
            }

            if (profile == ValidationEngine.ProfileBasic || profile == ValidationEngine.ProfileEn16931 || profile == ValidationEngine.ProfileExtended)
            {
                return new[] { ValidationEngine.FxRelationshipSource, ValidationEngine.FxRelationshipAlternative, ValidationEngine.FxRelationshipData };
            }

            return new[] { ValidationEngine.FxRelationshipSource, ValidationEngine.FxRelationshipAlternative, ValidationEngine.FxRelationshipData };
        }

        private static void AddFinding(List<ValidationFinding> findings, string ruleId, ValidationSeverity severity, string text, string location, string source)
        {
            // RuleId and Rule both carry the rule id; a null text, location or source is stored as
            // empty.
            findings.Add(new ValidationFinding
            {
                RuleId = ruleId,
                Rule = ruleId,
                Severity = severity,
                Text = text ?? string.Empty,
                Location = location ?? string.Empty,
                Source = source ?? string.Empty
            });
        }

        private static string Join(string[] parts)
        {
            // Any " / " inside a part becomes "/", so the separator stays unambiguous; null parts
            // become empty slots, e.g. {"a / b", null, "c"} gives "a/b /  / c".
            return string.Join(" / ", parts.Select(part => (part ?? string.Empty).Replace(" / ", "/")));
        }

        public static string Normalize(string value)
        {
            // Spaces, hyphens and underscores are removed before other whitespace is trimmed and
            // the text is upper-cased, so " en-16931 " and "EN_16931" both give "EN16931".
            return (value ?? string.Empty).Replace(" ", string.Empty).Replace("-", string.Empty).Replace("_", string.Empty).Trim().ToUpperInvariant();
        }

        private static bool IsHybridVersion(string version)
        {
            // The version needs digits, one dot and exactly two digits: "2.03" matches, "1.0" and
            // "2.3" do not, and null or empty fails.
            return !string.IsNullOrEmpty(version) && Regex.IsMatch(version, "^\\d+\\.\\d{2}$");
        }

        /// <summary>Compares the document information entries Title, Author, Subject and Keywords with their XMP counterparts and returns the names of the mismatching entries, comma separated; an empty string denotes no mismatch.</summary>
        public static string GetInfoXmpMismatch(IReadOnlyDictionary<string, string> info, XmpData xmp)
        {
            // A null dictionary, null XMP data or an empty dictionary means no mismatch.
            if (info == null || xmp == null || info.Count == 0)
            {
                return string.Empty;
            }

            // Entries are compared in a fixed order, so the output reads e.g. "Title, Keywords".
            // Author is compared with dc:creator and Subject with dc:description.
            List<string> mismatches = new List<string>();
            CompareInfoXmp("Title", xmp.DcTitle, info, mismatches);
            CompareInfoXmp("Author", xmp.DcCreator, info, mismatches);
            CompareInfoXmp("Subject", xmp.DcDescription, info, mismatches);
            CompareInfoXmp("Keywords", xmp.PdfKeywords, info, mismatches);
            return string.Join(", ", mismatches);
        }

        private static string Collapse(string value)
        {
            // Runs of whitespace become one space and the ends are trimmed, so "Invoice  42\n"
            // equals "Invoice 42".
            return Regex.Replace(value ?? string.Empty, "\\s+", " ").Trim();
        }

        private static bool IsEnvelopeNamespace(string namespaceUri)
        {
            if (string.IsNullOrEmpty(namespaceUri))
            {
                return false;
            }

            // Beyond the two exact URIs, any URI containing "/pdfa/" or "factur", ignoring case,
            // counts as an envelope namespace.
            if (string.Equals(namespaceUri, PdfAExtensionNamespaceUri, StringComparison.Ordinal) || string.Equals(namespaceUri, FxNamespaceUri, StringComparison.Ordinal))
            {
                return true;
            }

            string uri = namespaceUri.ToLowerInvariant();
            return uri.Contains("/pdfa/") || uri.Contains("factur");
        }

        /// <summary>Reads the PDF/A identification, the hybrid invoice values and the Dublin Core, PDF and XMP basic properties from an XMP packet; if the packet cannot be parsed as XML, the values are scanned by pattern instead.</summary>
        public static XmpData ParseXmp(string xmp)
        {
            XmpData data = new XmpData();
            // For a blank packet, every value stays empty and ParseError stays false.
            if (string.IsNullOrWhiteSpace(xmp))
            {
                return data;
            }

            try
            {
                // With no resolver and DTDs prohibited, the packet cannot pull in external
                // content. Comments and processing instructions, such as packet wrappers, are
                // dropped.
                XmlDocument document = new XmlDocument { XmlResolver = null };
                XmlReaderSettings settings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null,
                    IgnoreComments = true,
                    IgnoreProcessingInstructions = true
                };

                // Leading U+FEFF characters are removed before the text is read.
                using (XmlReader reader = XmlReader.Create(new StringReader(xmp.TrimStart('\uFEFF')), settings))
                {
                    document.Load(reader);
                }

                // Property values are read by walking the tree; schema declarations are then read
                // separately from every matching element in the document.
                ParseXmpElement(document.DocumentElement, data);
                ParseSchemaDescriptions(document, data);
            }
            catch
            {
                // Any exception sets ParseError and rescans the raw text by pattern. The scan
                // overwrites the part, conformance and fx values that the XML pass may have set
                // before it failed.
                data.ParseError = true;
                ParseXmpFallback(xmp, data);
            }

            return data;
        }

        private static void ParseXmpElement(XmlElement element, XmpData data)
        {
            if (element == null)
            {
                return;
            }

            // Attributes are read first, which covers properties written in attribute form on a
            // description element.
            foreach (XmlAttribute attribute in element.Attributes)
            {
                ParseXmpValue(attribute.NamespaceURI, attribute.LocalName, attribute.Value, element, data);
            }

            List<XmlElement> children = element.ChildNodes.OfType<XmlElement>().ToList();
            if (children.Count == 0)
            {
                // A leaf element supplies its own trimmed text as the value.
                ParseXmpValue(element.NamespaceURI, element.LocalName, element.InnerText, element, data);
            }
            else
            {
                // When the first child is an Alt, Bag or Seq that holds a Description element,
                // that Description's text becomes the element's value.
                XmlElement bag = children.First().ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "Description");
                if (bag != null)
                {
                    string bagKind = children.First().LocalName;
                    if (bagKind == "Alt" || bagKind == "Bag" || bagKind == "Seq")
                    {
                        ParseXmpValue(element.NamespaceURI, element.LocalName, bag.InnerText, element, data);
                    }
                }
            }

            // Children are visited in every case, so properties are found at any depth.
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                ParseXmpElement(child, data);
            }
        }

        private static void ParseXmpValue(string namespaceUri, string localName, string value, XmlElement element, XmpData data)
        {
            value = (value ?? string.Empty).Trim();
            // pdfaid values keep the first non-empty value. They return here so they never reach
            // the envelope namespace test, whose "/pdfa/" pattern their URI also contains.
            if (namespaceUri == PdfAIdNamespaceUri)
            {
                if (localName == "part" && data.Part.Length == 0)
                {
                    data.Part = value;
                }
                else if (localName == "conformance" && data.Conformance.Length == 0)
                {
                    data.Conformance = value;
                }
                return;
            }

            if (IsEnvelopeNamespace(namespaceUri))
            {
                // fx values have no first-wins guard, so a later occurrence replaces an earlier
                // one, and even an empty value sets HasFxValues.
                if (localName == "DocumentType")
                {
                    data.DocumentType = value;
                    data.HasFxValues = true;
                }
                else if (localName == "ConformanceLevel")
                {
                    data.ConformanceLevel = value;
                    data.HasFxValues = true;
                }
                else if (localName == "DocumentFileName")
                {
                    data.DocumentFileName = value;
                    data.HasFxValues = true;
                }
                else if (localName == "Version")
                {
                    data.Version = value;
                    data.HasFxValues = true;
                }
            }
            else if (namespaceUri == DcNamespaceUri)
            {
                // Dublin Core, PDF and XMP basic properties keep the first non-empty value found
                // in document order.
                if (localName == "title" && data.DcTitle.Length == 0)
                {
                    data.DcTitle = value;
                }
                else if (localName == "creator" && data.DcCreator.Length == 0)
                {
                    data.DcCreator = value;
                }
                else if (localName == "description" && data.DcDescription.Length == 0)
                {
                    data.DcDescription = value;
                }
            }
            else if (namespaceUri == PdfNamespaceUri)
            {
                if (localName == "Producer" && data.PdfProducer.Length == 0)
                {
                    data.PdfProducer = value;
                }
                else if (localName == "Keywords" && data.PdfKeywords.Length == 0)
                {
                    data.PdfKeywords = value;
                }
            }
            else if (namespaceUri == XmpNamespaceUri && localName == "CreatorTool" && data.XmpCreatorTool.Length == 0)
            {
                data.XmpCreatorTool = value;
            }
        }

        private static void ParseSchemaDescriptions(XmlDocument document, XmpData data)
        {
            // Every element named Description or li in any namespace is considered. The first one
            // that declares an envelope namespace sets the schema fields, and later ones are
            // ignored.
            foreach (XmlElement description in document.GetElementsByTagName("*").OfType<XmlElement>().Where(e => e.LocalName == "Description" || e.LocalName == "li").ToList())
            {
                string schema = DescriptionValue(description, PdfASchemaNamespaceUri, "namespaceURI");
                // Elements without a namespaceURI property are skipped; a missing prefix is taken
                // as empty.
                if (schema == null)
                {
                    continue;
                }

                string prefix = DescriptionValue(description, PdfASchemaNamespaceUri, "prefix") ?? string.Empty;
                if (IsEnvelopeNamespace(schema) && !data.SchemaDeclared)
                {
                    data.SchemaDeclared = true;
                    data.SchemaUri = schema.Trim();
                    data.SchemaPrefix = prefix.Trim();
                }
            }
        }

        private static string DescriptionValue(XmlElement description, string namespaceUri, string localName)
        {
            // The search checks attributes first, then each child element. For a child named Bag,
            // it also checks that child's attributes and direct children. The first match wins.
            foreach (XmlAttribute attribute in description.Attributes)
            {
                if (attribute.NamespaceURI == namespaceUri && attribute.LocalName == localName)
                {
                    return attribute.Value;
                }
            }

            foreach (XmlElement child in description.ChildNodes.OfType<XmlElement>())
            {
                if (child.NamespaceURI == namespaceUri && child.LocalName == localName)
                {
                    return child.InnerText;
                }

                if (child.LocalName == "Bag")
                {
                    foreach (XmlAttribute attribute in child.Attributes)
                    {
                        if (attribute.NamespaceURI == namespaceUri && attribute.LocalName == localName)
                        {
                            return attribute.Value;
                        }
                    }

                    foreach (XmlElement li in child.ChildNodes.OfType<XmlElement>())
                    {
                        if (li.NamespaceURI == namespaceUri && li.LocalName == localName)
                        {
                            return li.InnerText;
                        }
                    }
                }
            }

            // Returning null, unlike an empty string, tells the caller that the property is
            // absent.
            return null;
        }

        private static void ParseXmpFallback(string xmp, XmpData data)
        {
            // The patterns need the literal prefixes pdfaid, fx and pdfaSchema and bare start tags
            // without attributes. Each scan takes the first match and trims it.
            data.Part = Scan(@"<pdfaid:part>([^<]*)</pdfaid:part>", xmp);
            data.Conformance = Scan(@"<pdfaid:conformance>([^<]*)</pdfaid:conformance>", xmp);
            data.DocumentType = Scan(@"<fx:DocumentType>([^<]*)</fx:DocumentType>", xmp);
            data.DocumentFileName = Scan(@"<fx:DocumentFileName>([^<]*)</fx:DocumentFileName>", xmp);
            data.Version = Scan(@"<fx:Version>([^<]*)</fx:Version>", xmp);
            data.ConformanceLevel = Scan(@"<fx:ConformanceLevel>([^<]*)</fx:ConformanceLevel>", xmp);
            // HasFxValues is set when any of the four scanned values is non-empty.
            data.HasFxValues = data.DocumentType.Length > 0 || data.DocumentFileName.Length > 0 || data.Version.Length > 0 || data.ConformanceLevel.Length > 0;
            string schemaUri = Scan(@"<pdfaSchema:namespaceURI>([^<]*)</pdfaSchema:namespaceURI>", xmp);
            // The schema is recorded only when the scanned URI is an envelope namespace. Its
            // prefix is scanned separately from anywhere in the packet.
            if (IsEnvelopeNamespace(schemaUri))
            {
                data.SchemaDeclared = true;
                data.SchemaUri = schemaUri;
                data.SchemaPrefix = Scan(@"<pdfaSchema:prefix>([^<]*)</pdfaSchema:prefix>", xmp);
            }
        }

        private static void CompareInfoXmp(string keyName, string xmpValue, IReadOnlyDictionary<string, string> info, List<string> mismatches)
        {
            string infoValue;
            // Keys absent from the dictionary are skipped; the lookup uses the dictionary's own
            // comparer.
            if (!info.TryGetValue(keyName, out infoValue))
            {
                return;
            }

            // A blank value on either side does not count as a mismatch.
            if (string.IsNullOrWhiteSpace(infoValue) || string.IsNullOrWhiteSpace(xmpValue))
            {
                return;
            }

            if (!string.Equals(Collapse(infoValue), Collapse(xmpValue), StringComparison.Ordinal))
            {
                mismatches.Add(keyName);
            }
        }

        private static string Scan(string pattern, string xmp)
        {
            // Returns empty when the pattern does not match; otherwise returns the trimmed first
            // capture group.
            Match match = Regex.Match(xmp, pattern, RegexOptions.CultureInvariant);
            if (!match.Success)
            {
                return string.Empty;
            }

            return match.Groups[1].Value.Trim();
        }

        /// <summary>Holds the envelope properties found in an XMP metadata packet.</summary>
        public sealed class XmpData
        {
            /// <summary>
            /// Set once an envelope namespace declaration is found, by either parse path.
            /// </summary>
            public bool SchemaDeclared;

            /// <summary>
            /// True once any of DocumentType, ConformanceLevel, DocumentFileName or Version was
            /// seen.
            /// </summary>
            public bool HasFxValues;

            /// <summary>
            /// Set when the XML parse threw and the pattern scan supplied the values.
            /// </summary>
            public bool ParseError;

            /// <summary>
            /// String fields start empty so callers can test Length and compare without null
            /// checks.
            /// </summary>
            public string Part = string.Empty;

            public string Conformance = string.Empty;

            public string SchemaUri = string.Empty;

            public string SchemaPrefix = string.Empty;

            public string DocumentType = string.Empty;

            public string ConformanceLevel = string.Empty;

            public string DocumentFileName = string.Empty;

            public string Version = string.Empty;

            public string DcTitle = string.Empty;

            public string DcCreator = string.Empty;

            public string DcDescription = string.Empty;

            public string PdfKeywords = string.Empty;

            public string PdfProducer = string.Empty;

            public string XmpCreatorTool = string.Empty;
        }
    }
}
