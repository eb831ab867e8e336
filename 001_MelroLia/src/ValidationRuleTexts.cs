using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelroLia
	{
	/// <summary>
	/// Uebersetzungen der Pruefregel-Texte (<c>regeltexte-de.json</c>): ganze Originaltexte, Texte je Regel-ID
	/// und Regex-Muster mit Ersetzungstext.
	/// </summary>
	public sealed class ValidationRuleTexts
		{
		#region Constants

		public const string FileName = "regeltexte-de.json";

		#endregion

		#region Private Variables

		static ValidationRuleTexts _cached;
		static string _cachedDirectory; // Verzeichnis des geladenen Caches (null = nicht geladen)

		readonly string _language;
		readonly IReadOnlyDictionary<string, string> _texts; // Originaltext -> Uebersetzung
		readonly IReadOnlyDictionary<string, string> _rules; // Regel-ID -> Uebersetzung
		readonly IReadOnlyList<KeyValuePair<Regex, string>> _patterns; // Regex (kompiliert) -> Ersetzungstext (.NET-Syntax)

		#region Constructor

		ValidationRuleTexts (string language, Dictionary<string, string> texts, Dictionary<string, string> rules, List<KeyValuePair<Regex, string>> patterns)
			{
			_language = language ?? string.Empty;
			_texts = texts;
			_rules = rules;
			_patterns = patterns;
			}

		#endregion

		#endregion

		#region Private Fields

		static readonly object _syncLock = new object();
		/// <summary>
		/// Shared instance returned for every missing or unreadable source; its maps are empty, so
		/// IsAvailable is false.
		/// </summary>
		static readonly ValidationRuleTexts _empty = new ValidationRuleTexts (string.Empty, new Dictionary<string, string> (StringComparer.Ordinal), new Dictionary<string, string> (StringComparer.Ordinal), new List<KeyValuePair<Regex, string>> ());

		#endregion

		#region Fields

		// Sprache der Datei (z.B. "de")
		public string Language => _language;

		// Originaltext -> Uebersetzung
		public IReadOnlyDictionary<string, string> Texts => _texts;

		// Regel-ID -> Uebersetzung
		public IReadOnlyDictionary<string, string> Rules => _rules;

		// Regex -> Ersetzungstext, angewendet wenn weder Originaltext noch Regel-ID passen
		public IReadOnlyList<KeyValuePair<Regex, string>> Patterns => _patterns;

		// Leere Uebersetzung, wenn keine Quelle verfuegbar ist (NullObject-Pattern fuer Aufrufer)
		public static ValidationRuleTexts Empty => _empty;

		#endregion

		#region Computed Properties

		// Enthaelt die geladene Datei mindestens einen Text, eine Regel oder ein Muster
		public bool IsAvailable => Rules.Count > 0 || Texts.Count > 0 || Patterns.Count > 0;

		#endregion

		public static ValidationRuleTexts Instance => GetInstance ();

		// Verwirft den Cache (z.B. bei Aenderungen an der Sprache der Anwendung)
		public static void Reset ()
			{
			// The next Instance access loads the file again.
			lock (_syncLock)
				{
				_cached = null;
				_cachedDirectory = null;
				}
			}

		// Uebersetzungen aus der Datei im angegebenen Verzeichnis laden; fehlende Datei oder fehlerhaftes Format ergibt die leere Uebersetzung
		public static ValidationRuleTexts Load (string directory)
			{
			try
				{
				if (string.IsNullOrWhiteSpace (directory))
					return Empty;

				string filePath = Path.Combine (directory, FileName);
				if (!File.Exists (filePath))
					return Empty; // nicht vorhandene Datei = Englisch unveraendert

				JObject root = JObject.Parse (File.ReadAllText (filePath, Encoding.UTF8));

				string language = (string)root ["language"] ?? string.Empty;
				Dictionary<string, string> texts = ReadStringMap (root ["ruleTexts"]);
				// The "prefixes" object supplies the rule-ID map exposed as Rules.
				Dictionary<string, string> prefixes = ReadStringMap (root ["prefixes"]);

				List<KeyValuePair<Regex, string>> patterns = new List<KeyValuePair<Regex, string>> ();

				if (root ["patterns"] is JArray patternArray)
					foreach (JToken patternToken in patternArray)
						{
						string pattern = (string)patternToken ["pattern"];
						string text = (string)patternToken ["text"];
						// Entries without a pattern or with a null text are skipped; an invalid
						// regex throws and makes the whole file yield Empty.
						if (!string.IsNullOrEmpty (pattern) && text != null)
							patterns.Add (new KeyValuePair<Regex, string> (new Regex (pattern, RegexOptions.CultureInvariant), text));
						}

				return new ValidationRuleTexts (language, texts, prefixes, patterns);
				}
			catch (Exception e)
				{
				ErrorLog.Instance.Add (new ErrorLogItem (e, string.Empty));
				return Empty;
				}
			}

		static Dictionary<string, string> ReadStringMap (JToken token)
			{
			Dictionary<string, string> map = new Dictionary<string, string> (StringComparer.Ordinal);
			if (token is JObject jObject)
				foreach (JProperty property in jObject.Properties ())
					{
					// Only string values are kept; numbers, null, nested objects and empty keys
					// are dropped.
					string value = property.Value?.Type == JTokenType.String ? (string)property.Value : null;
					if (!string.IsNullOrEmpty (property.Name) && value != null)
						map [property.Name] = value;
					}

			return map;
			}

		// Gilt die geladene Uebersetzung fuer die aktuelle Oberflaechensprache?
		public bool AppliesToCurrentLanguage
			{
			get
				{
				// Compares with the two-letter ISO code ignoring case, so "DE" matches "de"; a
				// file without entries never applies.
				return IsAvailable && string.Equals (Language, (SharedGlobalStrings.CurrentLanguage () ?? CultureInfo.CurrentUICulture)?.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase);
				}
			}

		// Uebersetzung suchen: zuerst ganzer Originaltext, dann Regel-ID, dann Regex-Muster
		public bool TryTranslate (string ruleId, string originalText, out string translated)
			{
			translated = null;

			string text = originalText ?? string.Empty;
			// Empty text skips the text lookup but still allows a rule-ID match.
			if (text.Length > 0 && Texts.TryGetValue (text, out string textTranslation))
				{
				translated = textTranslation;
				return true;
				}

			if (!string.IsNullOrEmpty (ruleId) && Rules.TryGetValue (ruleId, out string ruleTranslation))
				{
				translated = ruleTranslation;
				return true;
				}

			// Patterns need text to match against.
			if (text.Length == 0)
				return false;

			// The first matching pattern in file order wins. Replace rewrites every match and
			// expands .NET groups, e.g. pattern "^Rule (\d+) failed$" with text "Regel $1
			// verletzt" turns "Rule 12 failed" into "Regel 12 verletzt".
			foreach (KeyValuePair<Regex, string> pattern in Patterns)
				if (pattern.Key.IsMatch (text))
					{
					translated = pattern.Key.Replace (text, pattern.Value);
					break;
					}

			return translated != null;
			}

		#region Private Methodes

		static ValidationRuleTexts GetInstance ()
			{
			string validationDirectory;
			try
				{
				// Any failure to reach the engine counts as no directory, which loads Empty.
				validationDirectory = ValidationEngine.Instance.ValidationDirectory;
				}
			catch
				{
				validationDirectory = null;
				}

			lock (_syncLock)
				{
				// Reloads when the engine's directory changes, ignoring case. A failed load is
				// cached too, so a missing file is not retried until Reset or a directory change.
				if (_cached == null || !string.Equals (_cachedDirectory, validationDirectory, StringComparison.OrdinalIgnoreCase))
					{
					_cached = Load (validationDirectory);
					_cachedDirectory = validationDirectory;
					}

				return _cached;
				}
			}
		#endregion
		}
	}
