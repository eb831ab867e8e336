/*
 * Converts version 1 profile JSON into version 2 Profile objects, splitting one source profile
 * into up to three parts by processing mode. ConvertProfilesFile finds the profile tokens,
 * reserves ids and names across the whole file, and passes each V1 profile to ConvertProfile;
 * other objects are deserialized as they are. ConvertProfile reads the task groups into
 * descriptors through ParseMappings, decides which parts are needed and sorts each descriptor into
 * part buckets. It then deserializes a fresh Profile for each part and fills it with tasks from
 * BuildTask. Ids and names come through callbacks, so a caller can share one counter and one name
 * set across many profiles.
 */
#nullable enable
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelroLia;

static public partial class V1ProfileConverter
{
    /// <summary>
    /// Group names and the JSON keys under "Groups" that are read for each. The array order sets
    /// the descriptor order in ParseMappings, and so the order of tasks inside each part.
    /// </summary>
    private static readonly (string Name, string[] Keys)[] s_mappings = 
    [
        ("SaveAttachments", ["SaveAttachments"]),
        ("Print"          , ["Print"]),
        ("Rename"         , ["Rename"]),
        ("Copy"           , ["Copy"]),
        ("EMail"          , ["EMail"]),
        ("SaveExtract"    , ["SaveExtract"]),
        ("SaveAsPDFFile"  , ["SaveAsPDFFile"]),
        ("Move"           , ["Move"]),
        ("Delete"         , ["Delete"])
    ];

    /// <summary>
    /// Groups whose active XML-source settings go to the XmlFromPdf part as well as the Xml part,
    /// rather than to the criteria part.
    /// </summary>
    private static readonly HashSet<string> s_renameTaskGroups = new()
    {
        "Rename", "Move", "Copy",
        "SaveAttachments", "EMail"
    };

    #region Detection

    /// <summary>
    /// A token counts as V1 when it has a "Groups" object without a "List" key and at least one
    /// mapped key under it holds an object. For example, Groups = { "Print": {} } is V1, while
    /// Groups = { "List": [...] } is not.
    /// </summary>
    public static bool IsV1Profile(JToken? profile)
    {
        if (profile is JObject obj
            && obj["Groups"] is JObject { } groups
            && groups["List"] is null)
            return s_mappings.SelectMany(m => m.Keys).Any(key => groups[key] is JObject);

        return false;
    }

    public static bool ContainsV1Profiles(JToken root)
        => GetProfileTokens(root).Any(IsV1Profile);

    /// <summary>
    /// Accepts either a bare array of profiles or an object with a "List" array. Any other shape
    /// yields an empty sequence, not an error.
    /// </summary>
    public static IEnumerable<JToken> GetProfileTokens(JToken root)
    {
        if (root is JArray a) return a;
        if (root is JObject { } o && o["List"] is JArray list) return list;
        return Enumerable.Empty<JToken>();
    }

    #endregion

    /// <summary>
    /// sourceProfileCount counts every token found, including ones later skipped on error.
    /// splitProfileCount counts only V1 profiles that produced more than one part.
    /// </summary>
    public static Profiles ConvertProfilesFile(JObject root, 
                                               out int sourceProfileCount, 
                                               out int splitProfileCount, 
                                               List<string>? warnings = null)
    {
        // The id counter starts from the file's MaxProfileId and is then raised to the highest
        // General.Id among the profiles. With MaxProfileId 5 and profile ids 3 and 7, maxId
        // becomes 7 and the first newId() returns 8, so new parts never reuse an existing id.
        int maxId = (root["MaxProfileId"] is JValue { Type: JTokenType.Integer } maxToken) ? maxToken.Value<int>() : 0;

        var v1Profiles = GetProfileTokens(root).ToList();
        foreach (JToken tokenMax in v1Profiles)
        {
            maxId = Math.Max(maxId, tokenMax["General"]?["Id"] is JValue { Type: JTokenType.Integer } id ? id.Value<int>() : 0);
        }

        int newId() => ++maxId;

        var result = new Profiles();
        sourceProfileCount = v1Profiles.Count;
        splitProfileCount = 0;

        // One serializer is shared by every profile and task conversion in this file.
        var serializer = JsonSerializer.Create(Serializer.JsonSettings);

        // Sorting settings are optional. A value that fails to deserialize leaves the Profiles
        // defaults in place instead of aborting the conversion.
        try
        {
            if (root[nameof(Profiles.SortingDirection)] is not null)
            {
                result.SortingDirection = root[nameof(Profiles.SortingDirection)]!.ToObject<Profiles.SortingDirections>(serializer);
            }

            if (root[nameof(Profiles.SortingCriterion)] is not null)
            {
                result.SortingCriterion = root[nameof(Profiles.SortingCriterion)]!.ToObject<Profiles.SortingCriteria>(serializer);
            }
        }
        catch
        {
        }

        // Every source name is registered before any conversion starts. A split part of an early
        // profile therefore cannot take a name that a later profile already uses. Comparison
        // ignores case under the current culture.
        HashSet<string> registeredNames = new(v1Profiles.Select(t => t["General"]?["Name"]?.ToString() ?? string.Empty),
                                               StringComparer.CurrentCultureIgnoreCase);

        foreach (JToken token in v1Profiles)
        {
            try
            {
                // Non-V1 objects are taken over as they are. Tokens that are not objects are
                // dropped silently.
                if (IsV1Profile(token))
                {

                    var group = ConvertProfile((JObject)token, 
                                               newId,
                                               name => registeredNames.Contains(name),
                                               name => registeredNames.Add(name), 
                                               serializer);
                    if (group.Parts.Count > 1)
                        splitProfileCount++;
                    result.List.AddRange(group.Parts);
                    warnings?.AddRange(group.Warnings);
                }
                else if (token is JObject)
                {
                    var profile = token.ToObject<Profile>(serializer);
                    if (profile is not null)
                        result.List.Add(profile);
                }
            }
            catch (Exception ex)
            {
                warnings?.Add($"Profil '{token["General"]?["Name"]}' konnte nicht konvertiert werden: {(ex.InnerException ?? ex).Message}");
            }
        }

        // maxId now also covers the ids handed out to split parts.
        result.MaxId = maxId;
        return result;
    }

    /// <summary>
    /// When called without callbacks, ids default to 0 and names are checked only within this
    /// single profile's own parts.
    /// </summary>
    public static V1ProfileGroup ConvertProfile(JObject v1Profile, 
                                                Func<int> newId, 
                                                Func<string, bool>? isNameTaken = null, 
                                                Action<string>? registerName = null, 
                                                JsonSerializer? serializer = null)
    {
        if (serializer == null)
            serializer = JsonSerializer.Create(Serializer.JsonSettings);

        if (newId == null)
            newId = () => 0;

        var usedNames = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
        
        if (isNameTaken == null)
            isNameTaken = name => usedNames.Contains(name);
        
        if (registerName == null)
            registerName = name => usedNames.Add(name);

        var flags = ParseMappings(v1Profile["Groups"] as JObject);

        // needPdf is set when PDF export is active. needXmlFromPdf is set when an active XML
        // setting of a rename-type group or an active attachment print exists. needPdfHost is set
        // for active XML print or PDF-save, or for an active extract, which run in the criteria
        // part.
        bool needPdf = flags.Any(g => g.Source == V1SourceType.Pdf && g.State == TaskState.Backup);
        bool needXmlFromPdf = flags.Any(g => g.State == TaskState.Backup &&
                                             ((g.Source == V1SourceType.Xml && s_renameTaskGroups.Contains(g.Group)) ||
                                              g.Source == V1SourceType.Attachments));
        bool needPdfHost = flags.Any(g => g.State == TaskState.Backup &&
                                          ((g.Source == V1SourceType.Xml && (g.Group is "Print" or "SaveAsPDFFile")) ||
                                           g.Source == V1SourceType.Extract));

        // A host part is required. If neither Pdf nor XmlFromPdf would exist, a Pdf part is forced
        // so that TargetsForCriteria always has a bucket to fill.
        if (!needPdf && !needXmlFromPdf && needPdfHost)
            needPdf = true;

        // XML settings that are Backup or Sent, and active attachment or extract settings, all
        // need an Xml part.
        bool needXml = flags.Any(g => IsRenameableTaskKey(g) ||
                                      ((g.Source == V1SourceType.Attachments || g.Source == V1SourceType.Extract) && g.State == TaskState.Backup));

        // Parts are added in the fixed order XmlFromPdf, Pdf, Xml. A profile with no usable
        // settings still produces a single Pdf part.
        List<V1ProfileTypeEnum> profileTypes = [];

        if (needXmlFromPdf)
            profileTypes.Add(V1ProfileTypeEnum.XmlFromPdf);
        if (needPdf)
            profileTypes.Add(V1ProfileTypeEnum.Pdf);
        if (needXml)
            profileTypes.Add(V1ProfileTypeEnum.Xml);
        if (profileTypes.Count == 0)
            profileTypes.Add(V1ProfileTypeEnum.Pdf);

        var bucket = profileTypes
            .ToDictionary(t => t, _ => new List<(V1ProfileTypeGroupDescriptor Flag, bool IsActive)>());

        // The criteria part is Pdf when one exists, otherwise XmlFromPdf. Because of the forced
        // Pdf above, this type is always among profileTypes when host-dependent flags exist.
        V1ProfileTypeEnum criteriaFilter = profileTypes.Contains(V1ProfileTypeEnum.Pdf) ? V1ProfileTypeEnum.Pdf : V1ProfileTypeEnum.XmlFromPdf;
        foreach (var flag in flags)
        {
            // An active flag may land in several parts. For example, an XML Rename in Backup state
            // goes to both XmlFromPdf and Xml, each as an active task.
            if (flag.State != TaskState.Ignored)
            {
                var targets = TargetsForCriteria(flag, criteriaFilter);
                foreach (var target in targets)
                {
                    if (bucket.TryGetValue(target, out var list))
                        list.Add((flag, true));
                }
                continue;
            }

            // An ignored flag is kept as an inactive task only if it carries configuration. It
            // goes into the first existing part in its preference order, so at most one copy is
            // added.
            if (HasConfiguration(flag))
            {
                foreach (var t in EligibleProfileTypes(flag))
                {
                    if (bucket.TryGetValue(t, out var list))
                    {
                        list.Add((flag, false));
                        break;
                    }
                }
            }
        }

        string nameRoot = v1Profile["General"]?["Name"]?.ToString() ?? string.Empty;

        var result = new V1ProfileGroup
        {
            SourceName = nameRoot,
            IsFromV1 = true
        };

        // Groups and MaxProfileId are removed so that the per-part deserialization sees only
        // general profile data. The clone leaves the input object untouched.
        var source = (JObject)v1Profile.DeepClone();
        source.Remove("Groups");
        source.Remove("MaxProfileId");

        // The XmlFromPdf part is silenced only when a Pdf part exists alongside it.
        bool silenceXmlFromPdf = profileTypes.Contains(V1ProfileTypeEnum.XmlFromPdf) && profileTypes.Contains(V1ProfileTypeEnum.Pdf);

        for (int p = 0; p < profileTypes.Count; p++)
        {
            // Each part is deserialized separately, so no part shares nested objects with another.
            // Part 0 keeps the source Id; the following parts draw new ones.
            var part = source.ToObject<Profile>(serializer) ?? new Profile();
            part.Version = 2;
            var type = profileTypes[p];

            part.General.ProcessingMode = type switch { V1ProfileTypeEnum.Xml => ProcessingMode.Xml,
                                                  V1ProfileTypeEnum.XmlFromPdf => ProcessingMode.PdfExtractedXml, 
                                                  _ => ProcessingMode.Pdf };

            // Example files are narrowed to those the part's processing mode accepts. A missing
            // list becomes empty.
            part.ExampleFiles = (part.ExampleFiles ?? new()).Where(n => ProcessingModeHelper.Accepts(part.General.ProcessingMode, n)).ToList();
                
            if (profileTypes.Count == 1)
            {
                part.General.Name = nameRoot;
            }
            else
            {
                if (p > 0)
                    part.General.Id = newId();
                // Split parts get the source name plus a mode suffix, made unique against every
                // name registered so far.
                part.General.Name = UniqueName(nameRoot + " " + GetSuffixFromProfileType(type), isNameTaken);
            }

            // Registering right after naming prevents later parts, and later profiles sharing the
            // callbacks, from taking the same name.
            registerName(part.General.Name);

            if (type == V1ProfileTypeEnum.XmlFromPdf && silenceXmlFromPdf)
            {
                // Additional XML extraction profiles should be silent.
                // These internal parts should not play audio or stop subsequent criteria processing.
                part.General.StopProcessingAfterApplying = false;

                if (part.Notification is not null)
                {
                    part.Notification.NotifyOnSuccess = false;
                    part.Notification.NotifyOnNoMatch = false;
                    part.Notification.PlaySound = false;
                }
            }

            foreach (var (flag, isActive) in bucket[type])
            {
                // A task that fails to build is reported and skipped, and the rest of the part is
                // still built. A null task comes from an unmapped group name and is dropped.
                TaskSettings? task;
                try
                {
                    task = BuildTask(flag, part.General.ProcessingMode, serializer);
                }
                catch (Exception ex)
                {
                    result.Warnings.Add($"Profil '{nameRoot}': Task '{flag.Group} {GetSourceLabel(flag.Source)}' konnte nicht konvertiert werden: {(ex.InnerException ?? ex).Message}");
                    continue;
                }
                if (task is null) continue;

                task.Active = isActive;
                part.Tasks.List.Add(task);
            }

            result.Parts.Add(part);
        }

        return result;
    }

    #region Helpers

    /// <summary>
    /// One configured settings object from a V1 group: the group name, which sub-section it came
    /// from, its parsed state and the raw settings.
    /// </summary>
    private sealed class V1ProfileTypeGroupDescriptor
    {
        public string Group = null!;
        public V1SourceType Source;
        public TaskState State;
        public JObject Settings = null!;
    }

    /// <summary>
    /// Per group, SaveExtract reads only its order-confirmation export. Every other group reads
    /// ExportXml as the PDF source and XmlSupplierRename as the XML source. Print also reads
    /// PdfSupplierRename as the attachments source.
    /// </summary>
    private static List<V1ProfileTypeGroupDescriptor> ParseMappings(JObject? groups)
    {
        List<V1ProfileTypeGroupDescriptor> flags = [];

        if (groups is null)
            return flags;

        foreach (var (name, keys) in s_mappings)
        {
            foreach (string key in keys)
            {
                if (groups[key] is not JObject obj)
                    continue;

                if (name == "SaveExtract")
                    AddFlag(name, V1SourceType.Extract, obj["XmlOrderConfirmationExport"]);
                else
                {
                    AddFlag(name, V1SourceType.Pdf, obj["ExportXml"]);
                    AddFlag(name, V1SourceType.Xml, obj["XmlSupplierRename"]);

                    if (name == "Print")
                        AddFlag(name, V1SourceType.Attachments, obj["PdfSupplierRename"]);
                }
            }
        }
        return flags;

        // Missing or non-object sections add nothing. The Sent state is kept only for the XML
        // source and becomes Ignored for every other source.
        void AddFlag(string group
            , V1SourceType source
            , JToken? raw)
        {
            if (raw is not JObject settings)
                return;

            var state = ReadState(settings["Active"]);

            if (state == TaskState.Sent && source != V1SourceType.Xml)
                state = TaskState.Ignored;

            flags.Add(new V1ProfileTypeGroupDescriptor { Group = group, Source = source, State = state, Settings = settings });
        }
    }

    /// <summary>
    /// Bookkeeping keys are stripped, and null-valued properties are removed so the target type
    /// keeps its own defaults for them.
    /// </summary>
    private static TaskSettings? BuildTask(V1ProfileTypeGroupDescriptor flag, ProcessingMode mode, JsonSerializer serializer)
    {
        JObject body = (JObject)flag.Settings.DeepClone();
        body.Remove("Active");
        body.Remove("LastChange");
        body.Remove("LastManualMoveRenameAction");

        foreach (JProperty empty in body.Properties().Where(p => p.Value.Type == JTokenType.Null).ToList())
            empty.Remove();

        TaskSettings task;
        switch (flag.Group)
        {
            case "Rename":
            {
                var t = body.ToObject<TaskSettingsRename>(serializer)!;
                SetStorage(t.StorageManager, TaskType.Rename);
                task = t;
                break;
            }

            case "Move":
            {
                var t = body.ToObject<TaskSettingsMove>(serializer)!;
                SetStorage(t.StorageManager, TaskType.Move);
                task = t;
                break;
            }

            case "Copy":
            {
                var t = body.ToObject<TaskSettingsCopy>(serializer)!;
                SetStorage(t.StorageManager, TaskType.Copy);
                task = t;
                break;
            }
            
            case "SaveAttachments":
            {
                var t = body.ToObject<TaskSettingsSaveAttachments>(serializer)!;
                SetStorage(t.StorageManager, TaskType.SaveAttachments);
                task = t;
                break;
            }
            
            case "SaveExtract":
            {
                var t = body.ToObject<TaskSettingsSaveExtract>(serializer)!;
                SetStorage(t.StorageManager, TaskType.SaveExtract);
                task = t;
                break;
            }
            
            case "SaveAsPDFFile":
            {
                var t = body.ToObject<TaskSettingsSaveAsPDFFile>(serializer)!;
                SetStorage(t.StorageManager, TaskType.SaveAsPDFFile);
                task = t;
                break;
            }

            // Attachment printing becomes its own task type. Ordinary printing turns on
            // PrintVisualization only for XML-source settings placed in a Pdf-mode part.
            case "Print":
            {
                if (flag.Source == V1SourceType.Attachments)
                {
                    task = body.ToObject<TaskSettingsPrintAttachments>(serializer)!;
                    break;
                }
                var t = body.ToObject<TaskSettingsPrint>(serializer)!;
                t.PrintVisualization = (mode == ProcessingMode.Pdf) && flag.Source == V1SourceType.Xml;
                task = t;
                break;
            }
            
            case "EMail":
                task = body.ToObject<TaskSettingsSendEmail>(serializer)!;
                break;

            case "Delete":
                task = body.ToObject<TaskSettingsDelete>(serializer)!;
                break;

            // Group names with no case return null, and the caller skips them.
            default:
                return null;
        }

        // A fresh Guid per call means the same flag copied into two parts yields two tasks with
        // different ids.
        task.Id = Guid.NewGuid();
        return task;

        // The storage manager is optional in the deserialized task, so its type is set only when
        // it exists.
        void SetStorage(StorageManager? st, TaskType tt)
        {
            if (st is not null) st.TaskType = tt;
        }
    }

    private static bool IsRenameableTaskKey(V1ProfileTypeGroupDescriptor p)
        => p.Source == V1SourceType.Xml && p.State != TaskState.Ignored;

    /// <summary>
    /// Checks the given object's XmlSupplierRename child for any of three address fields holding a
    /// non-blank string.
    /// </summary>
    internal static bool IsEmailAttachmentsXmlSupplierRename(JObject obj)
        => IsNonEmptyString(obj["XmlSupplierRename"]?["EMailAdress"])
           || IsNonEmptyString(obj["XmlSupplierRename"]?["EMail Customer adress"])
           || IsNonEmptyString(obj["XmlSupplierRename"]?["EMail Customer adress CC"]);

    /// <summary>
    /// Decides whether an ignored flag still carries settings worth keeping as an inactive task.
    /// Each group checks its own fields, and unknown groups never qualify.
    /// </summary>
    private static bool HasConfiguration(V1ProfileTypeGroupDescriptor flag)
    {
        JObject settings = flag.Settings;

        switch (flag.Group)
        {
            case "Rename":
            case "SaveAttachments":
            case "SaveAsPDFFile":
            case "Move":
            case "Copy":
                return IsEmailAttachmentsXmlSupplierRename(settings);

            case "SaveExtract":
                return IsEmailAttachmentsXmlSupplierRename(settings)
                       || (settings[""]?[""] as JArray)?.Count > 0;

            case "Print":
                if (flag.Source != V1SourceType.Attachments)
                    return IsNonEmptyString(settings[""]?[""])
                           || IsNonEmptyString(settings[""]?[""])
                           || IsNonEmptyString(settings[""]?[""]);
                return IsNonEmptyString(settings[""]?[""])
                       || IsNonEmptyString(settings[""]?[""]);

            case "EMail":
                return new[] { "", "", "", "", "", "", "" }.Any(key => IsNonEmptyString(settings[key]));

            default:
                return false;
        }
    }

    /// <summary>
    /// Preference order for placing an ignored flag; ConvertProfile uses the first type that exists
    /// as a part. Extract falls to the default, which accepts any part.
    /// </summary>
    private static V1ProfileTypeEnum[] EligibleProfileTypes(V1ProfileTypeGroupDescriptor flag)
    {
        switch (flag.Source)
        {
            case V1SourceType.Pdf:
                return [V1ProfileTypeEnum.Pdf];
            case V1SourceType.Xml:
                if (flag.Group == "Delete")
                    return [V1ProfileTypeEnum.Xml];
                if (flag.Group == "Print" || flag.Group == "SaveAsPDFFile")
                    return [V1ProfileTypeEnum.Pdf, V1ProfileTypeEnum.XmlFromPdf, V1ProfileTypeEnum.Xml];
                return [V1ProfileTypeEnum.XmlFromPdf, V1ProfileTypeEnum.Xml];
            case V1SourceType.Attachments:
                return [V1ProfileTypeEnum.XmlFromPdf, V1ProfileTypeEnum.Xml];
            default:
                return [V1ProfileTypeEnum.Pdf, V1ProfileTypeEnum.XmlFromPdf, V1ProfileTypeEnum.Xml];
        }
    }

    /// <summary>
    /// Called only for flags that are not Ignored. XML-source flags always reach the Xml part, and
    /// in Backup state also the XmlFromPdf or criteria part. PDF, attachment and extract flags are
    /// placed only when in Backup state.
    /// </summary>
    private static IEnumerable<V1ProfileTypeEnum> TargetsForCriteria(V1ProfileTypeGroupDescriptor flag, V1ProfileTypeEnum criteria)
    {
        switch (flag.Source)
        {
            case V1SourceType.Pdf:
                if (flag.State == TaskState.Backup)
                    yield return V1ProfileTypeEnum.Pdf;
                break;
            case V1SourceType.Xml:
                if (flag.State == TaskState.Backup)
                {
                    if (s_renameTaskGroups.Contains(flag.Group))
                        yield return V1ProfileTypeEnum.XmlFromPdf;
                    else if (flag.Group == "Print" || flag.Group == "SaveAsPDFFile")
                        yield return criteria;
                }
                yield return V1ProfileTypeEnum.Xml;
                break;
            case V1SourceType.Attachments:
            case V1SourceType.Extract:
                if (flag.State == TaskState.Backup)
                {
                    yield return flag.Source == V1SourceType.Extract ? criteria : V1ProfileTypeEnum.XmlFromPdf;
                    yield return V1ProfileTypeEnum.Xml;
                }
                break;
        }
    }

    /// <summary>
    /// Only string tokens count, and strings made only of whitespace are treated as empty.
    /// </summary>
    private static bool IsNonEmptyString(JToken? token)
    {
        return token is not null && token.Type == JTokenType.String && !string.IsNullOrWhiteSpace(token.ToString());
    }

    /// <summary>
    /// Integers 1 and 2 mean Backup and Sent. Strings are trimmed and compared ignoring case, so "
    /// sent " gives Sent. Missing values and anything else give Ignored.
    /// </summary>
    private static TaskState ReadState(JToken? token)
    {
        if (token is null)
            return TaskState.Ignored;

        if (token.Type == JTokenType.Integer)
        {
            switch (token.Value<long>())
            {
                case 1: return TaskState.Backup;
                case 2: return TaskState.Sent;
                default: return TaskState.Ignored;
            }
        }

        string s = token.ToString().Trim();

        if (s.Equals("Backup", StringComparison.OrdinalIgnoreCase))
            return TaskState.Backup;

        if (s.Equals("Sent", StringComparison.OrdinalIgnoreCase))
            return TaskState.Sent;

        return TaskState.Ignored;
    }

    private static string GetSourceLabel(V1SourceType source) => source switch
    {
        V1SourceType.Attachments => "Anhänge",
        V1SourceType.Xml => "XML",
        V1SourceType.Pdf => "PDF",
        _ => string.Empty
    };

    private enum V1ProfileTypeEnum
    {
        XmlFromPdf = 0,             // extract XML out of PDF
        Pdf,                        // PDF output
        Xml,                         // XML output
    }

    /// <summary>
    /// Maps a processing mode to the name suffix used for split parts; any mode other than the two
    /// listed gets the PDF suffix.
    /// </summary>
    public static string GetPartSuffix(ProcessingMode mode) => mode switch
    {
        ProcessingMode.PdfExtractedXml => SharedGlobalStrings.ProfilTeilExtrahierteXML,
        ProcessingMode.Xml => SharedGlobalStrings.ProfilTeilXMLDatei,
        _ => SharedGlobalStrings.ProfilTeilPDFDatei
    };

    private static string GetSuffixFromProfileType(V1ProfileTypeEnum v1ProfileType) => GetPartSuffix(GetProcessModeFromProfileType(v1ProfileType));

    private static ProcessingMode GetProcessModeFromProfileType(V1ProfileTypeEnum v1ProfileType)
    {
        return v1ProfileType switch
        {
            V1ProfileTypeEnum.Xml => ProcessingMode.Xml,
            V1ProfileTypeEnum.XmlFromPdf => ProcessingMode.PdfExtractedXml,
            _ => ProcessingMode.Pdf
        };
    }

    /// <summary>
    /// Returns the name unchanged when it is free; otherwise it appends the first free number from
    /// 2 upward. With "A PDF" and "A PDF 2" taken, the result is "A PDF 3".
    /// </summary>
    private static string UniqueName(string value, Func<string, bool> isNameTaken)
    {
        if (!isNameTaken(value))
            return value;

        int i = 2;
        while (true)
        {
            string candidate = $"{value} {i}";
            if (!isNameTaken(candidate))
                return candidate;
            i++;
        }
    }

    #endregion
}
