using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace MelroLia
{
    // -------------------------------------------------------------------------------
    // Analysis of filter logic and or grouping over a single filter set. Used to
    // find groups that match every document for negative operators regardless of value.
    // -------------------------------------------------------------------------------
    public static class FilterSetAnalyzer
    {
        // -------------------------------------------------------------------------------
        // Kind prefixes used in group signatures
        // -------------------------------------------------------------------------------
        public const string cNegativeGroupKind = "Negative";
        public const string cGenericGroupKind = "Generic";

        // -------------------------------------------------------------------------------
        // Identifies filter properties that distinguish documents directly
        // -------------------------------------------------------------------------------
        public static bool IsIdentifyingProperty(FilterProperty property) =>
            property == FilterProperty.FilePath
            || property == FilterProperty.ValidationStatus
            || property == FilterProperty.ValidationRule
            || property == FilterProperty.FileName
            || property == FilterProperty.InvoiceBuyerId
            || property == FilterProperty.InvoiceBuyerName
            || property == FilterProperty.InvoiceSellerId
            || property == FilterProperty.InvoiceSellerName
            || property == FilterProperty.InvoiceSellerVatId
            || property == FilterProperty.InvoiceBuyerVatId
            || property == FilterProperty.InvoicePayeeIban
            || property == FilterProperty.InvoiceIssuer
            || property == FilterProperty.InvoiceBuyerReference
            || property == FilterProperty.InvoiceBuyerOrderReferenceId
            || property == FilterProperty.InvoiceAccountingAccount
            || property == FilterProperty.InvoiceContractReferenceId
            || property == FilterProperty.InvoiceSpecifiedProcuringProjectId
            || property == FilterProperty.DocumentText;

        // -------------------------------------------------------------------------------
        // Identifies negative operators. These select documents that lack a value
        // and combine unreliably with and logic
        // -------------------------------------------------------------------------------
        public static bool IsNegativeOperator(FilterOperator op) =>
            op == FilterOperator.DoesNotContain
            || op == FilterOperator.DoesNotEqual
            || op == FilterOperator.DoesNotStartWith
            || op == FilterOperator.DoesNotEndWith
            || op == FilterOperator.NotEquals
            || op == FilterOperator.IsNot;

        // -------------------------------------------------------------------------------
        // Finds or groups whose criteria are all negative. Across documents the group
        // matches either every document or none, so need for grouping is questionable.
        // These start rows are criteria positions, not actual database row numbers
        // -------------------------------------------------------------------------------
        public static List<int> FindNegativeOnlyOrGroupStartRows(FilterSet filterSet)
        {
            List<int> lStartRows = new List<int>();

            // Groups are created only when a criterion is added to them, so they are never empty
            // and index 0 always exists.
            foreach (List<(int Row, FilterCriteria Criteria)> lGroup in FindNegativeOnlyOrGroups(filterSet))
                lStartRows.Add(lGroup[0].Row);

            return lStartRows;
        }

        private static List<List<(int Row, FilterCriteria Criteria)>> FindNegativeOnlyOrGroups(FilterSet filterSet)
        {
            List<List<(int Row, FilterCriteria Criteria)>> lResult = new List<List<(int Row, FilterCriteria Criteria)>>();

            List<List<(int Row, FilterCriteria Criteria)>> lGroups = BuildActiveOrGroups(filterSet);
            // With fewer than two groups the set has no or alternative, so no group is reported.
            if (lGroups.Count < 2)
                return lResult;

            foreach (List<(int Row, FilterCriteria Criteria)> lGroup in lGroups)
                if (AreAllNegative(lGroup))
                    lResult.Add(lGroup);

            return lResult;
        }

        // -------------------------------------------------------------------------------
        // Returns the signatures of the negative-only or groups so a note once
        // acknowledged need not repeat for the same group
        // -------------------------------------------------------------------------------
        public static List<string> GetNegativeOnlyOrGroupSignatures(FilterSet filterSet)
        {
            List<string> lSignatures = new List<string>();

            foreach (List<(int Row, FilterCriteria Criteria)> lGroup in FindNegativeOnlyOrGroups(filterSet))
                lSignatures.Add(GetGroupSignature(cNegativeGroupKind, lGroup));

            return lSignatures;
        }

        // -------------------------------------------------------------------------------
        // Returns the signatures of the generic only or groups for the same acknowledgment cycle
        // -------------------------------------------------------------------------------
        public static List<string> GetGenericOnlyOrGroupSignatures(FilterSet filterSet)
        {
            List<string> lSignatures = new List<string>();

            foreach (List<(int Row, FilterCriteria Criteria)> lGroup in FindGenericOnlyOrGroups(filterSet))
                lSignatures.Add(GetGroupSignature(cGenericGroupKind, lGroup));

            return lSignatures;
        }

        // -------------------------------------------------------------------------------
        // Returns a stable signature of a group. Identical groups from different filter
        // sets share a signature, and grouping and reordering of terms do not matter.
        // The kind keeps negative-only and generic groups from sharing an acknowledgment
        // -------------------------------------------------------------------------------
        public static string GetGroupSignature(string kind, List<(int Row, FilterCriteria Criteria)> group)
        {
            List<string> lTerms = new List<string>();

            if (group != null)
            {
                foreach ((int _, FilterCriteria lCriteria) in group)
                {
                    StringBuilder lContent = new StringBuilder();
                    lContent.Append(lCriteria.TextValue);
                    // -1 is treated as no invoice type, which adds nothing to the term.
                    if (lCriteria.InvoiceTypeValue != -1)
                        lContent.Append('~').Append(lCriteria.InvoiceTypeValue.ToString(CultureInfo.InvariantCulture));
                    if (lCriteria.ValidationStatusValue.HasValue)
                        lContent.Append('!').Append(lCriteria.ValidationStatusValue.Value);
                    if (lCriteria.NumberSettings != null)
                        lContent.Append('#').Append(lCriteria.NumberSettings.Value1.ToString("G17", CultureInfo.InvariantCulture)).Append(';').Append(lCriteria.NumberSettings.Value2.ToString("G17", CultureInfo.InvariantCulture));
                    if (lCriteria.DateSettings != null)
                    {
                        lContent.Append('@').Append(lCriteria.DateSettings.Operator);
                        // Between hashes both bounds. Other operators except None hash value and
                        // period. None contributes only the operator name.
                        if (lCriteria.DateSettings.Operator == DateFilter.ComparisonOperators.Between)
                            lContent.Append(AsUtc(lCriteria.DateSettings.DateFrom).ToString("o", CultureInfo.InvariantCulture)).Append(';').Append(AsUtc(lCriteria.DateSettings.DateTo).ToString("o", CultureInfo.InvariantCulture));
                        else if (lCriteria.DateSettings.Operator != DateFilter.ComparisonOperators.None)
                            lContent.Append(lCriteria.DateSettings.Value.ToString(CultureInfo.InvariantCulture)).Append(lCriteria.DateSettings.Period);
                    }
                    if (lCriteria.SizeSettings != null)
                    {
                        // A null size value appends nothing, so only the operator name is
                        // recorded.
                        lContent.Append('^').Append(lCriteria.SizeSettings.Operator).Append(lCriteria.SizeSettings.Value1?.GetFileSizeInBytes().ToString(CultureInfo.InvariantCulture));
                        if (lCriteria.SizeSettings.Operator == FileSizeFilter.ComparisonOperators.Between)
                            lContent.Append(';').Append(lCriteria.SizeSettings.Value2?.GetFileSizeInBytes().ToString(CultureInfo.InvariantCulture));
                    }
                    lTerms.Add(lCriteria.Property + "|" + lCriteria.Operator + "|" + lContent);
                }
            }

            // Ordinal sorting makes the signature independent of term order and of the current
            // culture. Row numbers are left out of each term for the same reason.
            lTerms.Sort(StringComparer.Ordinal);

            // The hex string holds only the first 8 bytes of the SHA-256 hash, giving 16 uppercase
            // hex characters, as in "Generic-" followed by 16 such characters.
            byte[] lHash = SHA256.HashData(Encoding.UTF8.GetBytes(string.Join("\n", lTerms)));
            return kind + "-" + Convert.ToHexString(lHash, 0, 8);
        }

        // -------------------------------------------------------------------------------
        // Returns local dates as UTC for hashing so the same filter always hashes alike
        // -------------------------------------------------------------------------------
        private static DateTime AsUtc(DateTime pValue) =>
            pValue.Kind == DateTimeKind.Local ? pValue.ToUniversalTime() : pValue;


        // -------------------------------------------------------------------------------
        // Returns whether a warning should appear for a group. A note once acknowledged
        // stops appearing until the filter set is modified
        // -------------------------------------------------------------------------------
        public static bool HasUnacknowledgedOrGroupWarnings(Profile profile, bool generic)
        {
            List<string> lAcknowledged = profile?.General?.AcknowledgedFilterGroupWarnings;

            // An empty signature list yields false. A single signature missing from the
            // acknowledged list is enough for true.
            foreach (string lSignature in GetGroupWarningSignatures(profile, generic))
                if (lAcknowledged == null || !lAcknowledged.Contains(lSignature))
                    return true;

            return false;
        }

        // -------------------------------------------------------------------------------
        // Acknowledges the current warning signatures of the chosen kind. Signatures
        // of other kinds are left alone so acknowledging generic groups never
        // silences the negative-only warning and vice versa
        // -------------------------------------------------------------------------------
        public static void AcknowledgeOrGroupWarnings(Profile profile, bool generic)
        {
            // Without General there is no place to store acknowledgments.
            if (profile?.General == null)
                return;

            // Signatures have the form kind + "-" + hex, so this prefix selects only entries of
            // the chosen kind for replacement.
            string lPrefix = (generic ? cGenericGroupKind : cNegativeGroupKind) + "-";
            // Identical groups in one set produce the same signature, so duplicates are dropped
            // before storing.
            List<string> lCurrent = new List<string>();
            foreach (string lSignature in GetGroupWarningSignatures(profile, generic))
                if (!lCurrent.Contains(lSignature))
                    lCurrent.Add(lSignature);

            List<string> lPrevious = profile.General.AcknowledgedFilterGroupWarnings;
            List<string> lKept = new List<string>();
            if (lPrevious != null)
                foreach (string lSignature in lPrevious)
                    if (lSignature != null && !lSignature.StartsWith(lPrefix, StringComparison.Ordinal))
                        lKept.Add(lSignature);

            // Returns without touching the profile when the stored signatures of this kind already
            // match the current ones: every current signature is stored, and the count of stored
            // entries with this prefix equals the current count. With no stored list and no
            // current signatures there is nothing to record.
            if (lPrevious == null ? lCurrent.Count == 0 : lKept.Count == lPrevious.Count - lCurrent.Count && lCurrent.TrueForAll(lPrevious.Contains))
                return;

            lKept.AddRange(lCurrent);
            // An empty result is stored as null, not an empty list.
            // HasUnacknowledgedOrGroupWarnings reads null as nothing acknowledged.
            profile.General.AcknowledgedFilterGroupWarnings = lKept.Count > 0 ? lKept : null;
        }

        // -------------------------------------------------------------------------------
        // Provides the warning signatures for the chosen kind
        // -------------------------------------------------------------------------------
        private static List<string> GetGroupWarningSignatures(Profile profile, bool generic) =>
            generic ? GetGenericOnlyOrGroupSignatures(profile?.Filter) : GetNegativeOnlyOrGroupSignatures(profile?.Filter);

        // -------------------------------------------------------------------------------
        // Finds or groups that are not negative-only but hold no positive criterion on
        // an identifying property. Such a group matches many documents without
        // distinguishing them
        // -------------------------------------------------------------------------------
        public static List<int> FindGenericOnlyOrGroupStartRows(FilterSet filterSet)
        {
            List<int> lStartRows = new List<int>();

            foreach (List<(int Row, FilterCriteria Criteria)> lGroup in FindGenericOnlyOrGroups(filterSet))
                lStartRows.Add(lGroup[0].Row);

            return lStartRows;
        }

        private static List<List<(int Row, FilterCriteria Criteria)>> FindGenericOnlyOrGroups(FilterSet filterSet)
        {
            List<List<(int Row, FilterCriteria Criteria)>> lResult = new List<List<(int Row, FilterCriteria Criteria)>>();

            List<List<(int Row, FilterCriteria Criteria)>> lGroups = BuildActiveOrGroups(filterSet);
            // With fewer than two groups the set has no or alternative, so no group is reported.
            if (lGroups.Count < 2)
                return lResult;

            foreach (List<(int Row, FilterCriteria Criteria)> lGroup in lGroups)
                if (!AreAllNegative(lGroup))
                {
                    bool lHasPositiveIdentifyingCriteria = false;
                    // Negative criteria on identifying properties do not count. Only a positive
                    // one keeps the group from being reported.
                    foreach ((int _, FilterCriteria lCriteria) in lGroup)
                        if (IsIdentifyingProperty(lCriteria.Property) && !IsNegativeOperator(lCriteria.Operator))
                        {
                            lHasPositiveIdentifyingCriteria = true;
                            break;
                        }

                    if (!lHasPositiveIdentifyingCriteria)
                        lResult.Add(lGroup);
                }

            return lResult;
        }

        /// <summary>
        /// An empty group would count as all negative, but BuildActiveOrGroups never produces one.
        /// </summary>
        private static bool AreAllNegative(List<(int Row, FilterCriteria Criteria)> pGroup)
        {
            foreach ((int _, FilterCriteria lCriteria) in pGroup)
                if (!IsNegativeOperator(lCriteria.Operator))
                    return false;

            return true;
        }

        // -------------------------------------------------------------------------------
        // Splits the active criteria of a filter set into and groups. With or logic a new
        // and group begins at every active rule because any single of them is enough
        // -------------------------------------------------------------------------------
        public static List<List<(int Row, FilterCriteria Criteria)>> BuildActiveOrGroups(FilterSet filterSet)
        {
            List<List<(int Row, FilterCriteria Criteria)>> lResult = new List<List<(int Row, FilterCriteria Criteria)>>();

            if (filterSet?.Criteria == null)
                return lResult;

            bool lOrLogic = filterSet.Logic == FilterSet.LogicMode.Or;
            List<(int Row, FilterCriteria Criteria)> lCurrentGroup = null;

            for (int lI = 0; lI < filterSet.Criteria.Count; lI++)
            {
                FilterCriteria lCriteria = filterSet.Criteria[lI];
                if (lCriteria is null || !lCriteria.Active)
                    continue;

                // The first active criterion always opens a group, whatever its connector.
                // Inactive criteria are skipped, so an And criterion after a skipped Or one joins
                // the previous group.
                if (lCurrentGroup is null || lOrLogic || lCriteria.Connector == FilterLogicConnector.Or)
                {
                    lCurrentGroup = new List<(int Row, FilterCriteria Criteria)>();
                    lResult.Add(lCurrentGroup);
                }

                // Rows are 1-based positions in Criteria, counting inactive and null entries, so
                // reported rows can skip numbers.
                lCurrentGroup.Add((lI + 1, lCriteria));
            }

            return lResult;
        }
    }
}
