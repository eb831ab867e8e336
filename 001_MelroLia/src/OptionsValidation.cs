using System;

namespace MelroLia
{
	public class OptionsValidation
	{
		public const int MinTimeoutSeconds = 5;
		public const int MaxTimeoutSeconds = 600;
		public const int MinMaxFindings = 10;
		public const int MaxMaxFindings = 5000;

		private bool _showOriginalRuleTexts;

		/// <summary>
		/// Initializers bypass the setter clamps, so these defaults must stay within the Min/Max
		/// constants.
		/// </summary>
		private bool _enabled = true;
		private int _timeoutSeconds = 60;
		private int _maxFindings = 300;
		private bool _checkPDFEnvelope = true;

		public bool Enabled
		{
			get => _enabled;
			set => _enabled = value;
		}

		/// <summary>
		/// Maximum time in seconds.
		/// </summary>
		public int TimeoutSeconds
		{
			get => _timeoutSeconds;
			// Out-of-range values are clamped, not rejected: 0 becomes 5 and 1000 becomes 600.
			set => _timeoutSeconds = Math.Clamp(value, MinTimeoutSeconds, MaxTimeoutSeconds);
		}

		/// <summary>
		/// Maximum number of findings (errors and warnings) to display. 
		/// </summary>
		public int MaxFindings
		{
			get => _maxFindings;
			// Clamped the same way: 0 becomes 10 and 10000 becomes 5000.
			set => _maxFindings = Math.Clamp(value, MinMaxFindings, MaxMaxFindings);
		}

		/// <summary>
		/// Show more details about a failed validation.
		/// </summary>
		public bool ShowOriginalRuleTexts
		{
			get => _showOriginalRuleTexts;
			set => _showOriginalRuleTexts = value;
		}

		/// <summary>
		/// Should the validation engine check for files embedded in the given PDF file.
		/// </summary>
		public bool CheckPdfEnvelope
		{
			get => _checkPDFEnvelope;
			set => _checkPDFEnvelope = value;
		}
	}
}
