/*
 * An exception raised when a mapping finds no match for the searched values. It keeps the mapping
 * and the search values, and takes its result status from the mapping's options. Null inputs
 * become empty text in the message.
 */
using System;

namespace MelroLia
{
    // Raised when a mapping cannot find a match for the searched values.
    public sealed class MappingNoMatchException : Exception
    {
        private readonly CSVMapping mapping;

        private readonly ProcessedItem.ResultStatus status;

        private readonly string searchValues;

        public MappingNoMatchException(CSVMapping mapping, string searchValues)
            : base(string.Format(SharedGlobalStrings.MappingNoMatchMessage(), mapping?.Name ?? string.Empty, searchValues ?? string.Empty))
        {
            this.mapping = mapping;
            this.searchValues = searchValues ?? string.Empty;
            ProcessedItem.ResultStatus resultStatus;
            // A null mapping or null Options makes this comparison unequal, so the status is
            // Error. Only an explicit NoMatch setting keeps NoMatch.
            if (mapping?.Options?.ResultingStatusIfValueIsNotContained != ProcessedItem.ResultStatus.NoMatch)
            {
                resultStatus = ProcessedItem.ResultStatus.Error;
            }
            else
            {
                resultStatus = ProcessedItem.ResultStatus.NoMatch;
            }

            this.status = resultStatus;
        }

        public CSVMapping Mapping => mapping;

        public ProcessedItem.ResultStatus Status => status;

        public string SearchValues => searchValues;
    }
}
