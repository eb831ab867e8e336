/*
 * Checks that settings objects survive a JSON round trip under the shared Serializer.JsonSettings,
 * entirely in memory. RunAll calls one check per type group, and each check returns how many of
 * its tests failed. RoundTrip is the core test: it serializes, deserializes, re-serializes and
 * compares the strings. The version history and processing options get extra checks on the written
 * JSON text. SampleProfiles builds the populated profile that RoundTrip checks.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MelroLia
{
    /// <summary>
    /// Self-test for the JSON serialization round trip of the settings types.
    /// Writes its results to the given log action and nothing to disk.
    /// </summary>
    public static class SerializationSmokeTest
    {
        public static int RunAll(Action<string>? log = null)
        {
            // A null log becomes a no-op, so the checks can call log without null tests.
            log ??= _ => { };
            // Sum of the failure counts returned by the checks, so 0 means every test passed. For
            // example, a history whose round trip passes but whose property check fails adds 0 + 1
            // = 1.
            int failed = 0;

            failed += RoundTrip("Profiles", SampleProfiles(), log);
            failed += RoundTrip("Options", new Options() { }, log);
            // This check and the next can each add up to 2: one for the round trip and one for the
            // text or content checks.
            failed += PvhSmokeTest(log);
            failed += I56PhaseCStep3SmokeTest(log);

            log($"Serialization smoke test finished: {(failed == 0 ? "OK" : "FAILED")} ({failed} failing type(s)).");
            return failed;
        }

        // Round trip of the program version history and check that the expected property names are written.
        private static int PvhSmokeTest(Action<string> log)
        {
            var pvh = new ProgramVersionHistory();
            // The entry is created with DateTimeKind.Utc, which matches the
            // DateTimeZoneHandling.Utc setting.
            pvh.Add("2.5.0.0", new DateTime(2026, 11, 6, 8, 0, 0, DateTimeKind.Utc));

            int failed = RoundTrip("ProgramVersionHistory", pvh, log);
            var json = JsonConvert.SerializeObject(pvh, Formatting.None, Serializer.JsonSettings);
            // Substring tests on compact JSON: each listed name must appear somewhere in the text,
            // but its position and nesting are not checked.
            bool propsOk = json.Contains("PRG_ProgramVersions_xml_json") &&
                           json.Contains("LIST_ProgramVersions_json") &&
                           json.Contains("DAT_ProgramVersions_mit_gespeicherten_Programmversionen_json") &&
                           json.Contains("Programmversion");
            log($"  {(propsOk ? "OK" : "FAILED")}: ProgramVersionHistory XML<->JSON property compat");
            return failed + (propsOk ? 0 : 1);
        }

        // OptionsProcessing mit den TargetFolder-Umleitungslisten (jeweils List<MoveTargetOverride>).
        // Stellt sicher: Round-Trip der Listeninhalte bleibt erhalten und die Eintraege sind nach dem
        // Deserialisieren wieder vorhanden.
        private static int I56PhaseCStep3SmokeTest(Action<string> log)
        {
            var options = new OptionsProcessing() { MoveFilesWithoutInvoiceData = true };
            // This entry and the next share a monitored folder but go into different lists, so the
            // monitored path is checked once and both target paths separately.
            options.IndividualFoldersForFilesCausingErrors.Add(new MoveTargetOverride(@"C:\Monitored\Invalid", @"C:\Target\Invalid"));
            options.IndividualFoldersForFilesNotMatchingFilterCriteria.Add(new MoveTargetOverride(@"C:\Monitored\Invalid", @"C:\Target\NotMatching"));
            options.IndividualFoldersForFilesWithoutInvoiceData.Add(new MoveTargetOverride(@"C:\Monitored\NoInvoice", @"C:\Target\NoInvoice"));

            int failed = RoundTrip("OptionsProcessing (I56/3)", options, log);

            var json = JsonConvert.SerializeObject(options, Formatting.None, Serializer.JsonSettings);
            // JSON escapes each backslash, so C:\Monitored\Invalid appears in the text as
            // C:\\Monitored\\Invalid. The verbatim strings spell out that escaped form.
            bool contentOk = json.Contains(@"C:\\Monitored\\Invalid") && json.Contains(@"C:\\Target\\Invalid") &&
                             json.Contains(@"C:\\Target\\NotMatching") &&
                             json.Contains(@"C:\\Monitored\\NoInvoice") && json.Contains(@"C:\\Target\\NoInvoice");

            OptionsProcessing? deserialized = JsonConvert.DeserializeObject<OptionsProcessing>(json, Serializer.JsonSettings);
            // With ?.Count, a null list makes the comparison false instead of throwing. Requiring
            // exactly one entry also fails if deserializing adds entries beyond the one written.
            bool backCompatOk = deserialized is not null && deserialized.IndividualFoldersForFilesWithoutInvoiceData?.Count == 1
                                && deserialized.IndividualFoldersForFilesWithoutInvoiceData[0].MonitoredFolder == @"C:\Monitored\NoInvoice"
                                && deserialized.IndividualFoldersForFilesWithoutInvoiceData[0].TargetFolder    == @"C:\Target\NoInvoice";

            log($"  {(contentOk && backCompatOk ? "OK" : "FAILED")}: OptionsProcessing content/back-compat");
            return failed + (contentOk && backCompatOk ? 0 : 1);
        }

        // Serialize -> deserialize -> re-serialize and compare the re-serialized strings.
        private static int RoundTrip<T>(string name, T obj, Action<string> log) where T : class
        {
            // Any exception from serializing or deserializing counts as one failure and is logged
            // with the inner message when there is one.
            try
            {
                var json = JsonConvert.SerializeObject(obj, Formatting.Indented, Serializer.JsonSettings);
                var deserialized = JsonConvert.DeserializeObject<T>(json, Serializer.JsonSettings);
                var reserialized = JsonConvert.SerializeObject(deserialized, Formatting.Indented, Serializer.JsonSettings);

                // Both strings use Formatting.Indented, so layout cannot cause a mismatch. Any
                // property that is lost, or comes back with a changed value, makes the second
                // string differ.
                bool ok = json == reserialized;
                log($"  {(ok ? "OK" : "FAILED")}: {name}");
                return ok ? 0 : 1;
            }
            catch (Exception ex)
            {
                log($"  {name}: EXCEPTION - {(ex.InnerException ?? ex).Message}");
                return 1;
            }
        }

        private static Profiles SampleProfiles()
        {
            var profiles = new Profiles();

            // One profile with nested general settings, monitored folders, filter criteria and
            // tasks, so the comparison reaches into several object levels.
            var profile = new Profile();
            profile.General.Name = "Smoke test profile";
            profile.General.ProcessingMode = ProcessingMode.PdfExtractedXml;

            profile.MonitoredFolders.Add(@"C:\Test\Monitored", false);

            profile.Filter.Criteria.Add(new FilterCriteria
            {
                Property = FilterProperty.InvoiceSellerName,
                Operator = FilterOperator.Contains,
                TextValue = "Example Seller"
            });
            // Adds a second kind of criterion that carries a nested DateFilter with its own enums
            // and a numeric value.
            profile.Filter.Criteria.Add(new FilterCriteria
            {
                Property = FilterProperty.FileDateCreated,
                Operator = FilterOperator.NewerThan,
                DateSettings = new DateFilter
                {
                    Operator = DateFilter.ComparisonOperators.NewerThan,
                    Period = DateFilter.Periods.Weeks,
                    Value = 2
                }
            });

            var copyHashed = new TaskSettingsCopy() { Active = true };
            // Sets an enum inside a nested object. StringEnumConverter writes it by name, so the
            // comparison also covers reading the name back.
            copyHashed.StorageManager.ExistsOption = StorageManager.FileExistsOption.SkipTask;

            // Fourteen task entries, one per settings type listed, held as List<TaskSettings>. The
            // round trip matches only if every entry comes back with the same serialized
            // properties.
            var tasks = new List<TaskSettings>
            {
                new TaskSettingsRename() { Active = true },
                new TaskSettingsMove() { Active = true },
                copyHashed,
                new TaskSettingsSaveAttachments() { Active = true },
                new TaskSettingsSaveExtract() { Active = true },
                new TaskSettingsSaveAsPDFFile() { Active = true },
                new TaskSettingsPrint() { Active = true },
                new TaskSettingsPrintAttachments() { Active = true },
                new TaskSettingsSendEmail() { Active = true },
                new TaskSettingsSaveToDatabase() { Active = true, SavePositions = true, EntryExistsOption = TaskSettingsSaveToDatabase.EntryExistsOptions.CancelChain },
                new TaskSettingsDatevExport() { Active = true, Account = "10000", ContraAccount = "70000", TargetFolder = @"D:\DATEV\Buchungsstapel" },
                new TaskSettingsSepaCreditTransfer() { Active = true, TargetFolder = @"D:\GoBD\Zahlungsdateien", DebtorName = "Example GmbH", DebtorIban = "DE000000000000000000000", UseCashDiscount = true, ExecutionMode = TaskSettingsSepaCreditTransfer.ExecutionModes.Immediately },
                new TaskSettingsSaveValidationReport() { Active = true, Format = TaskSettingsSaveValidationReport.ReportFormats.HtmlAndXml, Condition = TaskSettingsSaveValidationReport.Conditions.FindingsOnly },
                new TaskSettingsDelete() { Active = true }
            };
            profile.Tasks.List.AddRange(tasks);

            profiles.Add(profile);
            return profiles;
        }
    }
}
