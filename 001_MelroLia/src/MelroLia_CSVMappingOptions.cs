/*
 * Stores one set of settings that CSVMapping creates by default: three flags, a replacement string
 * and a result status; nothing here reads or combines them.
 */
using System;

namespace MelroLia
{
	public class CSVMappingOptions
	{
		private bool determinedValueMayBeEmpty;
		private bool replaceEmptyValue;
		/// <summary>
		/// Starts as true, unlike the other two flags, which default to false.
		/// </summary>
		private bool ignoreCaseOfFilterValues = true;
		/// <summary>
		/// Starts empty rather than null, so it reads as a string even before it is set.
		/// </summary>
		private string emptyValueReplacement = String.Empty;
		/// <summary>
		/// Explicitly set to Error, so a new instance holds that status until changed.
		/// </summary>
		private ProcessedItem.ResultStatus resultingStatusIfValueIsNotContained = ProcessedItem.ResultStatus.Error;

		public bool IgnoreCaseOfFilterValues
		{
			get { return this.ignoreCaseOfFilterValues; }
			set { this.ignoreCaseOfFilterValues = value; }
		}

		public bool DeterminedValueMayBeEmpty
		{
			get { return this.determinedValueMayBeEmpty; }
			set { this.determinedValueMayBeEmpty = value; }
		}

		public bool ReplaceEmptyValue
		{
			get { return this.replaceEmptyValue; }
			set { this.replaceEmptyValue = value; }
		}

		public string EmptyValueReplacement
		{
			get { return this.emptyValueReplacement; }
			set { this.emptyValueReplacement = value; }
		}

		public ProcessedItem.ResultStatus ResultingStatusIfValueIsNotContained
		{
			get { return this.resultingStatusIfValueIsNotContained; }
			set { this.resultingStatusIfValueIsNotContained = value; }
		}
	}
}
