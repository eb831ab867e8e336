/*
 * Reads a JSON profile export into groups of profiles and predicts how many profiles applying
 * those groups would add. TryRead accepts a top-level array or an object holding a "List" array.
 * It hands V1 tokens to V1ProfileConverter with lookup and add callbacks over one shared name set,
 * and wraps other objects as single-part groups. CountProfileGrowth uses GetMatchNames to test
 * each group against names already present or added by earlier groups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelroLia
{
    // Reads exported profile files; V1 profiles are converted into groups.
    public static class ProfileImportReader
    {
        // Loads the profile groups stored in the import file at 'path'.
        public static bool TryRead(string path, out List<V1ProfileGroup> groups, out string error)
        {
            groups = new List<V1ProfileGroup>();
            error = string.Empty;

            try
            {
                JToken root = JToken.Parse(File.ReadAllText(path, Encoding.UTF8));
                // Only these two shapes get past this point; any other JSON, including a bare
                // value or an object without a "List" array, returns false.
                if (!(root is JArray) && !(root is JObject obj && obj["List"] is JArray))
                {
                    error = "The machting profile file contains no profiles";
                    return false;
                }

                JsonSerializer serializer = JsonSerializer.Create(Serializer.JsonSettings);
                List<JToken> profileTokens = V1ProfileConverter.GetProfileTokens(root).ToList();
                // Tokens without General.Name contribute an empty string. The set ignores case and
                // is shared with the converter, so names it adds are seen when later tokens are
                // converted.
                HashSet<string> profileNames = new HashSet<string>(profileTokens.Select(x => x["General"]?["Name"]?.ToString() ?? string.Empty), StringComparer.CurrentCultureIgnoreCase);

                foreach (JToken token in profileTokens)
                {
                    if (V1ProfileConverter.IsV1Profile(token))
                    {
                        groups.Add(V1ProfileConverter.ConvertProfile((JObject)token, null, profileNames.Contains, x => profileNames.Add(x), serializer));
                    }
                    else if (token is JObject)
                    {
                        Profile profile = token.ToObject<Profile>(serializer);
                        // A token that deserializes to null is skipped without an error.
                        if (profile != null)
                        {
                            V1ProfileGroup group = new V1ProfileGroup { SourceName = profile.General.Name };
                            group.Parts.Add(profile);
                            groups.Add(group);
                        }
                    }
                }

                return true;
            }
            catch (Exception err)
            {
                // On any exception the partial list is discarded, so the caller gets either every
                // group or none.
                groups.Clear();
                error = (err.InnerException ?? err).Message;
                return false;
            }
        }

        // The names used to recognise a group as already present: the part
        // names first, then the group's source name.
        public static List<string> GetMatchNames(V1ProfileGroup group)
        {
            List<string> names = group.Parts.Select(x => x.General.Name).ToList();
            // Example: parts A and B with source A give [A, B]; with source C they give [A, B, C].
            if (!string.IsNullOrEmpty(group.SourceName) && !names.Contains(group.SourceName))
            {
                names.Add(group.SourceName);
            }
            return names;
        }

        // Best-effort prediction of how much the profile list grows (in parts)
        // when the groups are applied. A group with any existing match name is
        // skipped, added alongside, or replaces those names, depending on the flags.
        public static int CountProfileGrowth(IEnumerable<string> currentNames, IEnumerable<V1ProfileGroup> groups, bool overwriteExisting, bool skipExisting)
        {
            List<string> profileNames = new List<string>(currentNames);
            // Unlike the set in TryRead, this one is case-sensitive. It never drops names removed
            // by an overwrite.
            HashSet<string> existingNames = new HashSet<string>(profileNames);
            int count = 0;
            foreach (V1ProfileGroup group in groups)
            {
                List<string> matchNames = GetMatchNames(group);
                bool anyExisting = matchNames.Any(existingNames.Contains);
                if (anyExisting && skipExisting)
                {
                    continue;
                }

                if (anyExisting && !overwriteExisting)
                {
                    count += group.Parts.Count;
                    continue;
                }

                if (anyExisting)
                {
                    // Example: current names [A, A, X] and parts [A, B] remove two entries, giving
                    // -2; the +2 below makes the net growth 0.
                    count -= profileNames.RemoveAll(matchNames.Contains);
                }
                foreach (Profile profile in group.Parts)
                {
                    profileNames.Add(profile.General.Name);
                    // Later groups in the same call see this group's names as existing.
                    existingNames.Add(profile.General.Name);
                }
                count += group.Parts.Count;
            }
            return count;
        }
    }
}
