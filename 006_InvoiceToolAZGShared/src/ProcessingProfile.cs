using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using InvoiceRecognition;
using MelroLia;
using Product = MelroLia.Product;

namespace PrisaRel
{
    /// <summary>
    /// What batch produces from a set of PDF invoices.
    /// </summary>
    public sealed class ProcessingProfile
    {
        /// <summary>
        /// Unique id, preserved across copies and restarts, so a
        /// profile's identity survives everything except an actual
        /// delete.
        /// </summary>
        public string Id             { get; set; } = Guid.NewGuid().ToString();


        // ─── Identity ───────────────────────────────────────────────────
        public string   Name { get; set; } = string.Empty;
        public string   Comment { get; set; } = string.Empty;
        public bool      Enabled { get; set; } = true;
        public DateTime  CreationTime { get; set; } = DateTime.Now;
        public string   Color { get; set; } = string.Empty;
        public bool     ShowColor  { get; set; }

        // ─── Training ───────────────────────────────────────────────────
        public string   SampleFolder { get; set; } = string.Empty;

        // ─── Processing ─────────────────────────────────────────────────
        public string InputFolder    { get; set; } = string.Empty;
        public string OutputFolder   { get; set; } = string.Empty;
        /// <summary>Empty means &lt;InputFolder&gt;\Errors.</summary>
        public string ErrorFolder    { get; set; } = string.Empty;
        /// <summary>Warnings are held here until reviewed.
        /// Empty means &lt;InputFolder&gt;\Review.</summary>
        public string ReviewFolder   { get; set; } = string.Empty;
        /// <summary>Empty means &lt;InputFolder&gt;\Processed.</summary>
        public string ProcessedFolder { get; set; } = string.Empty;
        public string FilePattern    { get; set; } = "*.pdf";
        public OutputFormat OutputFormat { get; set; }
        /// <summary>Invoices with extraction warnings go to the review
        /// folder instead of the output folder.</summary>
        public bool RejectWarnings   { get; set; } = true;

        /// <summary>Also output invoices whose PDF is digitally signed.
        /// Off by default.</summary>
        public bool ProcessSignedInvoices { get; set; }

        /// <summary>
        /// Single-token substring that must appear on page 1 of the
        /// invoice text. Deprecated – only read to migrate old settings
        /// (see <see cref="MigratePageOneContains"/>); leave empty.
        /// </summary>
        public string PageOneContains { get; set; } = string.Empty;

        public FilterSet Filter { get; set; } = new FilterSet();

        public FilterMismatchAction FilterMismatchAction { get; set; }
        public string FilterMismatchFolder { get; set; } = string.Empty;

        /// <summary>How many confirmed examples the fingerprint check
        /// wants before it trusts this profile's comparison. Once
        /// reached, the safety check stops.</summary>
        public int TrainingCount     { get; set; } = 5;

        /// <summary>Confirmed examples on hand, counted from the
        /// sample folder's review-confirmed markers — the same count
        /// the comparison trains on.
        ///
        /// Deliberately not persisted: the marker files are the
        /// record, so the number the settings window shows and the
        /// number the comparison uses cannot disagree.</summary>
        [JsonIgnore]
        public int TrainingDone => ConfirmedSampleCount();

        /// <summary>How many confirmed examples the sample folder
        /// currently holds — the same figure the check trains on.</summary>
        public int ConfirmedSampleCount()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(SampleFolder)
                    || !Directory.Exists(SampleFolder))
                    return 0;

                return Directory.GetFiles(SampleFolder, "*.pdf",
                                          SearchOption.TopDirectoryOnly)
                                .Count(pdf => File.Exists(
                                           RegressionCheck.ConfirmedPathFor(pdf, SampleFolder)));
            }
            catch
            {
                // A sample folder that cannot be read must read as
                // "no examples" rather than crashing the window that
                // shows the training state.
                return 0;
            }
        }

        /// <summary>
        /// Locked profiles cannot be edited or deleted until unlocked.
        /// </summary>
        public bool   Locked { get; set; }
        public string LockReason { get; set; } = string.Empty;

        [JsonIgnore]
        public bool InTraining => TrainingDone < TrainingCount;

        [JsonIgnore]
        public string EffectiveErrorFolder =>
            String.IsNullOrWhiteSpace(ErrorFolder)
                  ? Path.Combine(InputFolder, Product.Folders.Errors)
                  : ErrorFolder;

        [JsonIgnore]
        public string EffectiveReviewFolder =>
            String.IsNullOrWhiteSpace(ReviewFolder)
                  ? Path.Combine(InputFolder, Product.Folders.Review)
                  : ReviewFolder;

        [JsonIgnore]
        public string EffectiveProcessedFolder =>
            string.IsNullOrWhiteSpace(ProcessedFolder)
                  ? Path.Combine(InputFolder, Product.Folders.Processed)
                  : ProcessedFolder;

        [JsonIgnore]
        public string ExtractionRulesPath =>
            ExtractionRules.PathIn(SampleFolder);

        public List<ProfileTask> Tasks { get; set; } = new();

        // ─── Persistence ────────────────────────────────────────────────

        public ProcessingProfile() { }


        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            WriteIndented               = true,
            Converters                  = { new JsonStringEnumConverter() },
            Encoder                     = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            ReadCommentHandling         = JsonCommentHandling.Skip,
            AllowTrailingCommas         = true,
            PropertyNameCaseInsensitive = true,
        };

        public string ToJson() => JsonSerializer.Serialize(this, JsonOptions);

        public static ProcessingProfile FromJson(string json)
        {
            var profile = JsonSerializer.Deserialize<ProcessingProfile>(json, JsonOptions)
                          ?? throw new InvalidDataException("Profile file is empty.");
            // Done here so every load path shares the same migration.
            profile.MigratePageOneContains();
            return profile;
        }

        /// <summary>
        /// Convert the legacy <see cref="PageOneContains"/> string into a
        /// Property = Text / Operator = Contains criterion in
        /// <see cref="Filter"/>.
        ///
        /// Idempotent — once migrated the source is cleared, so repeated
        /// loads are safe.
        /// </summary>
        public void MigratePageOneContains()
        {
            if (String.IsNullOrWhiteSpace(PageOneContains))
                return;

            Filter.Criteria.Add(new FilterCriteria
            {
                Property  = FilterProperty.DocumentText,
                Operator  = FilterOperator.Contains,
                TextValue = PageOneContains.Trim(),
            });
            PageOneContains = string.Empty;
        }

        public void CopyFrom(ProcessingProfile other)
        {
            this.Id = other.Id;
            this.Name                   = other.Name;
            this.Comment                = other.Comment;
            this.Enabled                = other.Enabled;
            this.CreationTime           = other.CreationTime;
            this.Color                  = other.Color;
            this.ShowColor              = other.ShowColor;
            this.SampleFolder           = other.SampleFolder;
            this.InputFolder            = other.InputFolder;
            this.OutputFolder           = other.OutputFolder;
            this.ErrorFolder            = other.ErrorFolder;
            this.ReviewFolder           = other.ReviewFolder;
            this.ProcessedFolder        = other.ProcessedFolder;
            this.FilePattern            = other.FilePattern;
            this.OutputFormat           = other.OutputFormat;
            this.RejectWarnings         = other.RejectWarnings;
            this.ProcessSignedInvoices  = other.ProcessSignedInvoices;
            this.PageOneContains        = other.PageOneContains;
            this.Filter                 = ProfileFilter.Clone(other.Filter);
            this.FilterMismatchAction   = other.FilterMismatchAction;
            this.FilterMismatchFolder   = other.FilterMismatchFolder;
            this.TrainingCount          = other.TrainingCount;
            // TrainingDone is deliberately not copied: it is counted from
            // the sample folder and persisted nowhere.
            this.Locked                 = other.Locked;
            this.LockReason             = other.LockReason;
            this.Tasks                  = other.Tasks.Select(t => t.Clone()).ToList();
        }

        public ProcessingProfile Clone() => FromJson(ToJson());

        public ExtractionRules LoadExtractionRules()
        {
            if (!File.Exists(ExtractionRulesPath))
                throw new FileNotFoundException("Extraction rules file not found.", ExtractionRulesPath);
            return ExtractionRules.Load(ExtractionRulesPath);
        }

        /// <summary>
        /// Soft warnings about the profile's structure — never blocking, because
        /// a profile is legitimately saved before it has anything to learn from.
        ///
        /// A profile with no extraction rules runs and produces nothing at all,
        /// indistinguishable from "the PDFs were empty", so it is named here.
        /// </summary>
        public List<string> ReadinessWarnings()
        {
            var warnings = new List<string>();

            if (string.IsNullOrWhiteSpace(SampleFolder) || !Directory.Exists(SampleFolder))
                return warnings;   // a missing folder is already a Validate() error

            if (!File.Exists(ExtractionRulesPath))
            {
                warnings.Add(
                    "No extraction rules have been trained yet, so this profile has nothing to match against. "
                  + "Run the training sequence, or the profile will process nothing.");
            }
            else if (RulesAreEmpty())
            {
                warnings.Add(
                    "The extraction rules file is empty, so this profile has nothing to match against. "
                  + "Run the training sequence, or the profile will process nothing.");
            }

            return warnings;
        }

        private bool RulesAreEmpty()
        {
            try   { return ExtractionRules.Load(ExtractionRulesPath).IsEmpty; }
            catch { return false; }
        }

        public List<string> Validate()
        {
            var errors = new List<string>();

            if (String.IsNullOrWhiteSpace(Name))
                errors.Add("Profile name is required.");
            if (String.IsNullOrWhiteSpace(SampleFolder) || !Directory.Exists(SampleFolder))
                errors.Add("Sample folder must point to an existing directory.");
            if (String.IsNullOrWhiteSpace(InputFolder) || !Directory.Exists(InputFolder))
                errors.Add("Input folder must point to an existing directory.");
            if (String.IsNullOrWhiteSpace(OutputFolder))
                errors.Add("Output folder is required.");

            // Writing output into the input folder would make every output
            // file an input again, so the configuration is refused.
            if (!String.IsNullOrWhiteSpace(InputFolder)
                && !String.IsNullOrWhiteSpace(OutputFolder)
                && string.Equals(Path.GetFullPath(InputFolder).TrimEnd('\\'),
                                 Path.GetFullPath(OutputFolder).TrimEnd('\\'),
                                 StringComparison.OrdinalIgnoreCase))
                errors.Add("The output folder must differ from the input folder, or every "
                         + "invoice would be processed as its own output.");
            if (TrainingCount < 0)
                errors.Add("Training count must be 0 or greater.");
            if (FilterMismatchAction == FilterMismatchAction.CustomFolder
                && String.IsNullOrWhiteSpace(FilterMismatchFolder))
                errors.Add("Filter-mismatch custom folder is required.");

            foreach (var task in Tasks)
                errors.AddRange(task.Validate());

            return errors;
        }


    }
}
