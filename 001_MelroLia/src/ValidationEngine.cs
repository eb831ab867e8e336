using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Saxon.Api;

namespace MelroLia
{
    /// <summary>
    /// Validiert XML ohne Cloud-Upload - je nach verfügbarem Regelwerk:
    /// <list type="bullet">
    /// <item>XRechnung (UBL/CII): KoSIT-Szenarien (XSD, danach Schematron mit Saxon-HE)</item>
    /// <item>ZUGFeRD 2.x: Profil-Regelwerk (XSD, danach Schematron mit Saxon-HE)</item>
    /// <item>ZUGFeRD 1.0: keine Validierung möglich</item>
    /// </list>
    /// All results are converted into the unified <see cref="ValidationResult"/>.
    /// </summary>
    public sealed class ValidationEngine
    {
        public const int DefaultTimeoutSeconds = 60;
        public const int DefaultMaxFindings = 300;

        // Profilschlüssel (wie GetZugferdProfile sie liefert) und AFRelationship-Werte der eingebetteten Rechnung
        public const string ProfileMinimum = "minimum";
        public const string ProfileBasicWl = "basicwl";
        public const string ProfileBasic = "basic";
        public const string ProfileEn16931 = "en16931";
        public const string ProfileExtended = "extended";
        public const string ProfileXRechnung = "xrechnung";
        public const string FxRelationshipData = "Data";
        public const string FxRelationshipSource = "Source";
        public const string FxRelationshipAlternative = "Alternative";

        private readonly string directory;
        private readonly Lazy<ValidationCatalog> catalog;
        private int timeoutSeconds = DefaultTimeoutSeconds;
        private int maxFindings = DefaultMaxFindings;

        private readonly Saxon.Api.Processor processor = new Saxon.Api.Processor();
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, Lazy<XsltExecutable>> xsltCache =
            new System.Collections.Concurrent.ConcurrentDictionary<string, Lazy<XsltExecutable>>(StringComparer.OrdinalIgnoreCase);
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, Lazy<XmlSchemaSet>> schemaCache =
            new System.Collections.Concurrent.ConcurrentDictionary<string, Lazy<XmlSchemaSet>>(StringComparer.OrdinalIgnoreCase);
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, Lazy<XPathExecutable>> xpathCache =
            new System.Collections.Concurrent.ConcurrentDictionary<string, Lazy<XPathExecutable>>(StringComparer.Ordinal);

        /// <param name="validationDirectory">
        /// Verzeichnis mit scenarios.xml und den Prüfregeln.
        /// </param>
        public ValidationEngine(string validationDirectory)
        {
            directory = validationDirectory;
            catalog = new Lazy<ValidationCatalog>(() => LoadCatalog());
        }

        private static readonly XNamespace SvrlNamespace = (XNamespace)"http://purl.oclc.org/dsdl/svrl";

        private static readonly Lazy<ValidationEngine> instance =
            new Lazy<ValidationEngine>(() => new ValidationEngine(Path.Combine(AppContext.BaseDirectory, "validation")));

        public static ValidationEngine Instance { get { return instance.Value; } }

        /// <summary>Verzeichnis mit scenarios.xml und den Prüfregeln.</summary>
        public string ValidationDirectory { get { return directory; } }

        public int TimeoutSeconds
        {
            get { return timeoutSeconds; }
            set { timeoutSeconds = value; }
        }

        public int MaxFindings
        {
            get { return maxFindings; }
            set { maxFindings = value; }
        }

        /// <summary>True, wenn scenarios.xml vorhanden ist (Paket installiert).</summary>
        public bool IsAvailable
        {
            get { return File.Exists(ValidationCatalog.GetScenariosPath(ValidationDirectory)); }
        }

        public ValidationCatalog Catalog { get { return catalog.Value; } }

        /// <summary>Version der gebundenen Prüf-Engines (Saxon-HE).</summary>
        public static string EngineVersion
        {
            get
            {
                var assembly = typeof(Saxon.Api.Processor).Assembly.GetName().Version;
                return "Saxon-HE " + (assembly == null ? string.Empty : assembly.ToString(3));
            }
        }

        /// <summary>
        /// Validiert ein XML-Dokument. Blockiert bis zur (im Hintergrund
        /// ausgeführten) Prüfung oder dem Timeout.
        /// </summary>
        public ValidationResult Validate(byte[] xml, string displayName = null)
        {
            if (xml == null || xml.Length == 0)
            {
                return ValidationResult.NotChecked(ValidationNotCheckedReason.NoXml, string.Empty);
            }
            if (!IsAvailable)
            {
                return ValidationResult.NotChecked(
                    ValidationNotCheckedReason.RuleSetMissing, ValidationDirectory);
            }

            var stopwatch = Stopwatch.StartNew();
            Task<ValidationResult> task;
            try
            {
                task = Task.Run(() => ValidateCore(xml, displayName));
                int seconds = Math.Max(5, TimeoutSeconds);
                if (!task.Wait(TimeSpan.FromSeconds(seconds)))
                {
                    // Prüfung läuft weiter; Folgefehler verschlucken (Task.Exception gelesen)
                    task.ContinueWith(t => { var ignored = t.Exception; },
                        TaskContinuationOptions.OnlyOnFaulted);
                    var notChecked = ValidationResult.NotChecked(
                        ValidationNotCheckedReason.EngineError,
                        seconds + "\u00a0s Zeitlimit überschritten.");
                    notChecked.DurationMs = stopwatch.Elapsed.TotalMilliseconds;
                    return notChecked;
                }
                var result = task.Result;
                result.DurationMs = stopwatch.Elapsed.TotalMilliseconds;
                return result;
            }
            catch (Exception ex)
            {
                var aggregate = ex as AggregateException;
                var inner = aggregate == null ? ex : (aggregate.InnerException ?? aggregate);
                ErrorLog.Instance.Add(new ErrorLogItem(inner, displayName ?? string.Empty));
                var notChecked = ValidationResult.NotChecked(
                    ValidationNotCheckedReason.EngineError, inner.Message);
                notChecked.DurationMs = stopwatch.Elapsed.TotalMilliseconds;
                return notChecked;
            }
        }

        private ValidationResult ValidateCore(byte[] xml, string displayName)
        {
            var result = new ValidationResult
            {
                TimestampUtc = DateTime.UtcNow,
                Engine = EngineVersion,
                XmlSha256 = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(xml))
                    .ToLowerInvariant()
            };

            XdmNode document = BuildDocument(xml, displayName);
            var root = EvaluateSingle(document, "/*", null) as XdmNode;
            if (root == null)
            {
                result.NotCheckedReason = ValidationNotCheckedReason.UnsupportedFormat;
                result.Message = @"Kein gültiges XML-Dokument.";
                return result;
            }

            string localName = root.NodeName.LocalName;
            string namespaceUri = root.NodeName.Uri ?? string.Empty;
            result.DocumentType = localName;

            KositDocumentKind kind;
            if (namespaceUri.StartsWith(
                "urn:oasis:names:specification:ubl:", StringComparison.Ordinal))
            {
                result.Syntax = "UBL";
                result.Customization = EvaluateString(document,
                    "/*/cbc:CustomizationID", new Dictionary<string, string>
                    { ["cbc"] = @"urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2" });
                kind = localName == "CreditNote" ? KositDocumentKind.UblCreditNote : KositDocumentKind.UblInvoice;
            }
            else if (localName == "CrossIndustryInvoice"
                     && namespaceUri == "urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100")
            {
                result.Syntax = "CII";
                result.Customization = EvaluateString(document,
                    "/*/*[local-name()='ExchangedDocumentContext']"
                    + "/*[local-name()='GuidelineSpecifiedDocumentContextParameter']"
                    + "/*[local-name()='ID']",
                    new Dictionary<string, string>
                    {
                        ["rsm"] = "urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100",
                        ["ram"] = "urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100"
                    });
                kind = KositDocumentKind.Cii;
            }
            else if (localName == "CrossIndustryDocument")
            {
                result.Syntax = "CII";
                result.NotCheckedReason = ValidationNotCheckedReason.Zugferd10;
                return result;
            }
            else
            {
                result.NotCheckedReason = ValidationNotCheckedReason.UnsupportedFormat;
                result.Message = "Dokumenttyp nicht unterstützt: " + namespaceUri + " / " + localName;
                return result;
            }

            var collector = new ValidationEngine.FindingCollector(result, Math.Max(1, MaxFindings));
            if (kind == KositDocumentKind.Cii && IsZugferdCustomization(result.Customization))
            {
                ValidateZugferd(xml, document, result, collector);
            }
            else
            {
                ValidateXRechnung(xml, document, kind, result, collector);
            }
            return result;
        }

        /// <summary>True, wenn die Customization-ID nach ZUGFeRD 2.x aussieht.</summary>
        public static bool IsZugferdCustomization(string customization)
        {
            string lower = (customization ?? string.Empty).Trim().ToLowerInvariant();
            return lower.Contains("factur-x") || lower.Contains("zugferd")
                   || lower == "urn:zugferd.de:2p0";
        }

        /// <summary>Ableitung des ZUGFeRD-Profils aus der Customization-ID.</summary>
        public static string GetZugferdProfile(string customization)
        {
            string lower = (customization ?? string.Empty).Trim().ToLowerInvariant();
            if (lower == "urn:zugferd.de:2p0") return "en16931";
            string profile = lower.Substring(lower.LastIndexOf(':') + 1);
            switch (profile)
            {
                case "minimum":
                    return "minimum";
                case "basicwl":
                case "basic-wl":
                case "basic wl":
                    return "basicwl";
                case "basic":
                    return "basic";
                case "en16931":
                case "comfort":
                    return "en16931";
                case "extended":
                    return "extended";
                default:
                    if (profile.Contains("basicwl")) return "basicwl";
                    if (profile.Contains("minimum")) return "minimum";
                    if (profile.Contains("extended")) return "extended";
                    if (profile.Contains("en16931") || profile.Contains("comfort")) return "en16931";
                    if (profile.Contains("basic")) return "basic";
                    return string.Empty;
            }
        }

        private void ValidateZugferd(byte[] xml, XdmNode document, ValidationResult result, ValidationEngine.FindingCollector collector)
        {
            string profile = GetZugferdProfile(result.Customization);
            ZugferdProfileRules rules = Catalog.GetZugferdProfile(profile)
                                        ?? Catalog.GetZugferdProfile("en16931");
            result.Scenario = "ZUGFeRD 2.0 " + rules.DisplayName;
            result.PackageVersion = Catalog.GetPackageVersion("zugferd");

            string customization = result.Customization.ToLowerInvariant();
            if (string.IsNullOrEmpty(profile))
            {
                collector.Add(CreateNotice(
                    "KLNR-004", ValidationSeverity.Information,
                    result.Customization, result.Scenario));
            }
            else if (customization.Contains("minimum"))
            {
                collector.Add(CreateNotice(
                    "KLNR-002", ValidationSeverity.Warning,
                    result.Customization, result.Scenario));
            }

            result.RuleSets.Add(Catalog.GetResourceDisplayName(rules.SchemaPath));
            if (ValidateSchema(xml, rules.SchemaPath, "XML-Schema", collector))
            {
                collector.Complete(true);
                return;
            }

            result.RuleSets.Add(Catalog.GetResourceDisplayName(rules.SchematronPath));
            RunSchematron(document, rules.SchematronPath,
                "ZUGFeRD-" + rules.DisplayName.Replace(' ', '-'), null, collector);
            collector.Complete(false);
        }

        private void ValidateXRechnung(byte[] xml, XdmNode document, KositDocumentKind kind, ValidationResult result, ValidationEngine.FindingCollector collector)
        {
            result.PackageVersion = Catalog.GetPackageVersion("xrechnung");
            KositScenario matched = null;
            foreach (var scenario in Catalog.Scenarios)
            {
                if (scenario.Kind == kind && !string.IsNullOrWhiteSpace(scenario.Match)
                    && Matches(document, scenario.Match, scenario.Namespaces))
                {
                    matched = scenario;
                    break;
                }
            }
            bool isFallback = false;
            if (matched == null)
            {
                matched = Catalog.FindFallbackScenario(kind, result.Customization);
                isFallback = true;
            }
            if (matched == null)
            {
                result.NotCheckedReason = ValidationNotCheckedReason.UnsupportedFormat;
                result.Message = @"Kein passender XRechnung-Prüfschritt für Dokumenttyp " + kind;
                return;
            }

            result.Scenario = matched.Name;
            if (isFallback)
            {
                // Unbekannte Version: als Fallback geprüft.
                bool isXRechnung = result.Customization.Contains("xoev-de:kosit:standard:xrechnung_", StringComparison.OrdinalIgnoreCase);
                collector.Add(CreateNotice(
                    isXRechnung ? "KLNR-002" : "KLNR-004",
                    isXRechnung ? ValidationSeverity.Warning : ValidationSeverity.Information,
                    result.Customization, matched.Name));
            }

            bool schemaFailed = false;
            foreach (var schemaPath in matched.SchemaPaths)
            {
                result.RuleSets.Add(Catalog.GetResourceDisplayName(schemaPath));
                if (ValidateSchema(xml, schemaPath, "XML-Schema", collector))
                    schemaFailed = true;
            }
            if (schemaFailed)
            {
                collector.Complete(true);
                return;
            }

            foreach (var schematronPath in matched.SchematronPaths)
            {
                result.RuleSets.Add(Catalog.GetResourceDisplayName(schematronPath));
                string source = Path.GetFileNameWithoutExtension(schematronPath)
                    .Replace("-model", string.Empty);
                RunSchematron(document, schematronPath, source,
                    matched.CustomLevels, collector);
            }
            collector.Complete(false);
        }

        private static ValidationFinding CreateNotice(string ruleId, ValidationSeverity severity, string text, string scenario)
        {
            return new ValidationFinding
            {
                RuleId = ruleId,
                Rule = ruleId,
                Severity = severity,
                Source = @"Schematron",
                Location = @"/",
                Text = text + " (" + scenario + ")"
            };
        }

        /// <summary>Validiert das XML gegen ein XSD; liefert true bei Schemafehlern.</summary>
        private bool ValidateSchema(byte[] xml, string schemaPath, string source, ValidationEngine.FindingCollector collector)
        {
            XmlSchemaSet schemas = GetSchemaSet(schemaPath);
            bool hasErrors = false;
            var settings = new XmlReaderSettings
            {
                ValidationType = ValidationType.Schema,
                Schemas = schemas,
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
            settings.ValidationEventHandler += (sender, e) =>
            {
                bool isError = e.Severity == XmlSeverityType.Error;
                if (isError) hasErrors = true;
                collector.Add(new ValidationFinding
                {
                    RuleId = "XML-Schema", Rule = "XML-Schema",
                    Severity = isError ? ValidationSeverity.Error : ValidationSeverity.Warning,
                    Source = source,
                    Location = ValidationTexts.GetSchemaLocation(
                        e.Exception?.LineNumber ?? 0,
                        e.Exception?.LinePosition ?? 0),
                    Text = e.Message ?? string.Empty
                });
            };

            using (var stream = new MemoryStream(xml, writable: false))
            using (var reader = XmlReader.Create(stream, settings))
            {
                while (reader.Read()) { }
            }
            return hasErrors;
        }

        private XmlSchemaSet GetSchemaSet(string schemaPath)
        {
            return schemaCache.GetOrAdd(schemaPath, key => new Lazy<XmlSchemaSet>(() => ValidationEngine.LoadSchemaSet(key))).Value;
        }

        private static XmlSchemaSet LoadSchemaSet(string schemaPath)
        {
            var set = new XmlSchemaSet { XmlResolver = new LocalFileResolver() };
            set.ValidationEventHandler += OnSchemaSetValidation;
            // Importierte Schemadokumente liegen neben dem Verzeichnis des Haupt-XSD unter ../common.
            // Ohne sie wird nur die einzelne Schemadatei geladen.
            string commonDirectory = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(schemaPath) ?? string.Empty, "..", "common"));
            if (Directory.Exists(commonDirectory))
            {
                foreach (string file in Directory.EnumerateFiles(commonDirectory, "*.dje_1").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                {
                    if (ShouldLoadCommonSchema(file)) AddSchema(set, file);
                }
                foreach (string file in Directory.EnumerateFiles(commonDirectory, "*.dje_0").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                    AddSchema(set, file);
            }
            AddSchema(set, schemaPath);
            set.Compile();
            return set;
        }

        private static void OnSchemaSetValidation(object sender, ValidationEventArgs e)
        {
            if (e.Severity == XmlSeverityType.Error)
            {
                throw e.Exception ?? new XmlSchemaException(e.Message);
            }
        }

        private static void AddSchema(XmlSchemaSet set, string file)
        {
            var reader = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = new LocalFileResolver() };
            using (var schemaReader = XmlReader.Create(file, reader))
            {
                set.Add(null, schemaReader);
            }
        }

        private static bool ShouldLoadCommonSchema(string file)
        {
            try
            {
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    byte[] buffer = new byte[4096];
                    int count = stream.Read(buffer, 0, buffer.Length);
                    return Encoding.UTF8.GetString(buffer, 0, count).Contains("ram:dje_zZJCFXJ3XZZ_vzdlnngHTPw==", StringComparison.OrdinalIgnoreCase);
                }
            }
            catch
            {
                return false;
            }
        }

        private void RunSchematron(XdmNode document, string schematronPath, string source, IReadOnlyDictionary<string, ValidationSeverity> customLevels, ValidationEngine.FindingCollector collector)
        {
            Xslt30Transformer transformer = GetXslt(schematronPath).Load30();
            transformer.GlobalContextItem = document;
            var destination = new XdmDestination();
            transformer.ApplyTemplates(document, destination);

            foreach (var finding in ParseSvrl(destination.XdmNode?.OuterXml ?? string.Empty, source))
            {
                if (customLevels != null && customLevels.TryGetValue(finding.RuleId, out ValidationSeverity level))
                    finding.Severity = level;
                collector.Add(finding);
            }
        }

        private XsltExecutable GetXslt(string file)
        {
            return xsltCache.GetOrAdd(file, CreateXsltLoader).Value;
        }

        /// <summary>
        /// Parses an SVRL document. fired-rule elements are skipped intentionally.
        /// </summary>
        public static List<ValidationFinding> ParseSvrl(string svrl, string source)
        {
            var findings = new List<ValidationFinding>();
            if (string.IsNullOrWhiteSpace(svrl)) return findings;
            string rule, ruleId;
            ValidationSeverity severity;
            foreach (var element in XDocument.Parse(svrl).Descendants().Where(e => e.Name == ValidationEngine.SvrlNamespace + "dje_xaXDMbtC1L2uqq1jGNvSlw==" || e.Name == ValidationEngine.SvrlNamespace + "dje_G9cSnxRvGU29HC_vY3Mfeg=="))
            {
                ruleId = element.Attribute("ID")?.Value?.Trim() ?? string.Empty;
                string flag = element.Attribute("dje_3PWSVpdyR0m/CRikWh7uW2Pg==")?.Value?.Trim().ToLowerInvariant() ?? string.Empty;
                string location = element.Attribute("location")?.Value ?? string.Empty;
                var text = NormalizeWhitespace(string.Join(" ",
                    element.Elements(ValidationEngine.SvrlNamespace + "dje_w4nfqLaYL0uNPPdfbTGsHA==").Select(t => t.Value)));
                bool isError = flag == "dje_gpRx3NyVKCvou4iCk+I0qg==" || flag == "dje_PBLzAUiSmkCFL9VsfqBytA==";
                rule = ExtractRule(text) ?? ruleId;
                if (ruleId.Length == 0) ruleId = rule ?? string.Empty;
                severity = isError ? ValidationSeverity.Error
                                     : (flag == "dje_zUGGlvhhrk2m7CWFBYxw9Q==" || flag == "dje_abNLXvTE+0WacnrN0VTS9w==") ? ValidationSeverity.Warning
                                     : (flag == "dje_0Bkn1NIH+0OZwNAC1ZdCvA==" || flag == "dje_rbFIjXnbOU2NRmocPmRtNA==") ? ValidationSeverity.Information
                                     : ValidationSeverity.Error;
                findings.Add(new ValidationFinding
                {
                    RuleId = ruleId, Rule = rule ?? ruleId,
                    Severity = severity, Location = location,
                    Text = text, Source = source
                });
            }
            return findings;
        }

        public static string ExtractRule(string text)
        {
            if (string.IsNullOrEmpty(text) || text[0] != '[') return null;
            int end = text.IndexOf(']');
            if (end <= 1 || end > 40) return null;
            string candidate = text.Substring(1, end - 1).Trim();
            return candidate.Length > 0 && candidate.IndexOf(' ') < 0 ? candidate : null;
        }

        private static string NormalizeWhitespace(string text)
        {
            return string.Join(" ", (text ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }

        private XdmNode BuildDocument(byte[] xml, string displayName)
        {
            DocumentBuilder builder = processor.NewDocumentBuilder();
            builder.BaseUri = new Uri("dje_SPUSwTKFnkuIR2KEMucaQg==" + Uri.EscapeDataString(Path.GetFileName(string.IsNullOrWhiteSpace(displayName) ? "dje_QZRfhPC32USu5TFbDIPIUg==" : displayName)));
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (var stream = new MemoryStream(xml, writable: false))
            using (var reader = XmlReader.Create(stream, settings))
            {
                return builder.Build(reader);
            }
        }

        private XPathSelector CreateSelector(XdmNode context, string expression, IReadOnlyDictionary<string, string> namespaces)
        {
            string key = expression + "dje_Nm7EnBsuFUK3WAKN3JU8WQ==" + (namespaces == null ? string.Empty
                : string.Join(",", namespaces.OrderBy(pair => pair.Key).Select(pair => pair.Key + "=" + pair.Value)));
            Lazy<XPathExecutable> executable = xpathCache.GetOrAdd(key, _ => new Lazy<XPathExecutable>(() =>
            {
                XPathCompiler compiler = processor.NewXPathCompiler();
                if (namespaces != null)
                    foreach (var entry in namespaces)
                        compiler.DeclareNamespace(entry.Key, entry.Value);
                return compiler.Compile(expression);
            }));
            XPathSelector selector = executable.Value.Load();
            selector.ContextItem = context;
            return selector;
        }

        private bool Matches(XdmNode context, string expression, IReadOnlyDictionary<string, string> namespaces)
        {
            return CreateSelector(context, expression, namespaces).EffectiveBooleanValue();
        }

        private XdmItem EvaluateSingle(XdmNode context, string expression, IReadOnlyDictionary<string, string> namespaces)
        {
            return CreateSelector(context, expression, namespaces).EvaluateSingle();
        }

        private string EvaluateString(XdmNode context, string expression, IReadOnlyDictionary<string, string> namespaces)
        {
            return (EvaluateSingle(context, expression, namespaces)?.StringValue ?? string.Empty).Trim();
        }

        private ValidationCatalog LoadCatalog()
        {
            return ValidationCatalog.Load(ValidationDirectory);
        }

        private Lazy<XsltExecutable> CreateXsltLoader(string path)
        {
            return new Lazy<XsltExecutable>(() => {
                XsltCompiler compiler = processor.NewXsltCompiler();
                compiler.BaseUri = new Uri(path);
                return compiler.Compile(new Uri(path));
            });
        }

        /// <summary>Lässt beim Laden der Schemas nur lokale Dateien zu.</summary>
        private sealed class LocalFileResolver : XmlUrlResolver
        {
            public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
            {
                if (absoluteUri == null || absoluteUri.Scheme != Uri.UriSchemeFile)
                {
                    throw new InvalidOperationException("Externe Ressource nicht erlaubt: " + absoluteUri?.ToString());
                }
                return base.GetEntity(absoluteUri, role, ofObjectToReturn);
            }
        }

        /// <summary>Zählt die Meldungen und übernimmt höchstens die erlaubte Anzahl ins Ergebnis.</summary>
        private sealed class FindingCollector
        {
            private readonly ValidationResult result;
            private readonly int limit;
            public int Errors;
            public int Warnings;
            public int Informations;

            public FindingCollector(ValidationResult result, int limit)
            {
                this.result = result;
                this.limit = limit;
            }

            public void Add(ValidationFinding finding)
            {
                switch (finding.Severity)
                {
                    case ValidationSeverity.Error:
                        Errors++;
                        break;
                    case ValidationSeverity.Warning:
                        Warnings++;
                        break;
                    default:
                        Informations++;
                        break;
                }
                if (result.Findings.Count < limit)
                {
                    result.Findings.Add(finding);
                    return;
                }
                result.FindingsTruncated++;
            }

            public void Complete(bool schemaFailed)
            {
                result.ErrorCount = Errors;
                result.WarningCount = Warnings;
                result.InformationCount = Informations;
                result.Finalize(schemaFailed);
            }
        }
    }
}
