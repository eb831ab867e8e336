using System.Collections.ObjectModel;
using Avalonia.Controls;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.Views.ProfileSettings;
using PrisaRel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using InvoiceCore;
using InvoiceRecognition;

namespace AutomaticZugferdGenerator.ViewModels;

/// <summary>Editing state for the profile settings window. The dialog works on a cloned backup so
/// the cancel path is trivial.</summary>
public partial class ProfileSettingsViewModel : ViewModelBase
{
	private ProcessingProfile _backup;

	public const int FilterCategoryIndex = 3;

	public const int RegressionCategoryIndex = 8;

	public ProfileSettingsViewModel()
		: this(new ProcessingProfile(), true)
	{
	}

	[ObservableProperty] private object _activePageContent = null!;

	[ObservableProperty] private string _selectedDisplayName = string.Empty;

	/// <summary>Right-panel cache, one page per category.</summary>
	private readonly Dictionary<string, UserControl> _pageCache = [];

	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(HasNextStep))]
	private string _nextStep = string.Empty;

	/// <summary>The fixed categories of the tree.</summary>
	public ObservableCollection<SettingsCategoryItem> FixedCategories { get; } = new()
	{
		new SettingsCategoryItem(UIStrings.Get("ProfileSettings.Cat.General")),     // 0
		new SettingsCategoryItem(UIStrings.Get("ProfileSettings.Cat.Monitoring")),  // 1
		new SettingsCategoryItem(UIStrings.Get("ProfileSettings.Cat.SampleFiles")), // 2
		new SettingsCategoryItem(UIStrings.Get("ProfileSettings.Cat.Filter")),      // 3
		new SettingsCategoryItem(UIStrings.Get("ProfileSettings.Cat.Seller")),      // 4
		new SettingsCategoryItem(UIStrings.Get("ProfileSettings.Cat.Extraction")),  // 5
		new SettingsCategoryItem(UIStrings.Get("ProfileSettings.Cat.Output")),      // 6
		new SettingsCategoryItem(UIStrings.Get("ProfileSettings.Cat.Training")),    // 7
		new SettingsCategoryItem(UIStrings.Get("ProfileSettings.Cat.Regression")),  // 8
	};

	/// <summary>Editor model behind the Seller page; reloaded when the rules file is (re)opened.</summary>
	public SellerEditor Seller { get; } = new();

	/// <summary>Nachbearbeitung: the post-processing node of the tree.</summary>
	public ObservableCollection<string> PostCategories { get; } =
		new() { UIStrings.Get("ProfileSettings.Post.Node") };

	/// <summary>Rows of the post-processing task list.</summary>
	public ObservableCollection<ProfileSettingsTaskViewModel> Tasks { get; } = new();

	[ObservableProperty] private ProfileSettingsTaskViewModel? _selectedTaskItem;

	/// <summary>Select a fixed (tree) category; used by the custom task category picker.</summary>
	public void SelectCategory(int index)
	{
		if (index < 0)
		{
			return;
		}

		SelectedDisplayName = FixedCategories[index].BaseName;
		ActivePageContent = Page(index switch
		{
			0 => "Allgemein",
			1 => "Ueberwachte Ordner",
			2 => "Beispieldateien",
			3 => "Filter",
			4 => "Stammdaten",
			5 => "Datenextra",
			6 => "Ausgabe",
			7 => "Einlernphase",
			_ => "Regressionstest",
		});
	}
	/// <summary>Filter label shows its status and criteria count after load.</summary>
	public void RefreshFilterCategoryLabel()
	{
		RefreshCategoryLabels();
	}

	private ExtractionRules? LoadedRulesOrNull =>
		ReferenceEquals(_rules, null) ||
		_rulesFolder != (Profile.SampleFolder?.Trim() ?? string.Empty) ? null : _rules;

	/// <summary>Load the sample folder's learned rules so their status shows at once.</summary>
	public void EnsureRulesLoaded()
	{
		_ = Rules;
	}

	/// <summary>Supersede any running validation so its labels can't repaint a later state.</summary>
	public void CancelStatusJobs()
	{
		_extractionVersion++;
	}

	private string Base(int i) => FixedCategories[i].BaseName;

	private string WithStatus(int i, string status) =>
		UIStrings.Format("ProfileSettings.CategoryWithStatus", Base(i), status);

	private void SetLabel(int i, string label, string tip = "")
	{
		if (FixedCategories[i].Label != label)
		{
			FixedCategories[i].Label = label;
		}

		if (FixedCategories[i].Tip != tip)
		{
			FixedCategories[i].Tip = tip;
		}
	}

	private static string StatusTip(string status, string okKey, string ratioKey) =>
		status == UIStrings.Get("ProfileSettings.Status.Ok") ? UIStrings.Get(okKey)
		: status == UIStrings.Get("ProfileSettings.Status.To do") ? UIStrings.Get("ProfileSettings.Tip.ToDo")
		: status == UIStrings.Get("ProfileSettings.Status.Check") ? UIStrings.Get("ProfileSettings.Tip.Check")
		: UIStrings.Format(ratioKey, status);

	/// <summary>Refresh the status labels and tips of the fixed categories.</summary>
	public void RefreshCategoryLabels()
	{
		SetLabel(
			0,
			Profile.Enabled
				? UIStrings.Format("ProfileSettings.CategoryActive", Base(0))
				: Base(0),
			UIStrings.Get(Profile.Enabled
				? "ProfileSettings.Tip.GeneralActive"
				: "ProfileSettings.Tip.GeneralOff"));
		var criteria = Profile.Filter?.Criteria?.Count ?? 0;
		SetLabel(
			FilterCategoryIndex,
			criteria > 0 ? WithStatus(FilterCategoryIndex, criteria.ToString()) : Base(FilterCategoryIndex),
			criteria > 0
				? UIStrings.Format("ProfileSettings.Tip.Filter", criteria)
				: UIStrings.Get("ProfileSettings.Tip.FilterEmpty"));
		var (done, total) = Seller.Completeness(
			Profile.OutputFormat == OutputFormat.XRechnung);
		SetLabel(4, WithStatus(4, done == total ? UIStrings.Get("ProfileSettings.Status.Ok") : $"{done}/{total}"),
			done == total
				? UIStrings.Get("ProfileSettings.Tip.SellerOk")
				: UIStrings.Format("ProfileSettings.Tip.SellerMissing", done, total));
		SetLabel(6, WithStatus(6, UIStrings.Get(Profile.OutputFormat == OutputFormat.XRechnung ? "ProfileSettings.Status.ViaPdfA3" : "ProfileSettings.Status.NoPdfA")),
			UIStrings.Get("ProfileSettings.Tip.Output"));
		RefreshFileStatusAsync();
	}

	/// <summary>Snapshot of folder and sample state, gathered off the UI thread.</summary>
	private sealed record FileStatus(
		bool FoldersOk, List<string> SamplePdfs, string SampleStamp, int TrainingDone, string ExpectedStamp);

	/// <summary>Incremented to supersede running sample validations.</summary>
	private int _extractionVersion;
	/// <summary>Last validation results; -1 while not yet counted.</summary>
	private int _extractionValid = -1, _extractionTotal, _regressionUnchanged = -1, _regressionWithSoll;
	private string _extractionStamp = string.Empty, _pendingStamp = string.Empty;
	private DateTime _pendingSince;

	/// <summary>Reads the folders, sample PDFs and expected files off the UI thread; guards
	/// against overlapping runs.</summary>
	private bool _fileStatusRunning;

	private async Task RefreshFileStatusAsync()
	{
		if (_fileStatusRunning)
		{
			return;
		}
		_fileStatusRunning = true;
		try
		{
			var p = Profile;
			string[] folders = [p.InputFolder ?? string.Empty, p.OutputFolder ?? string.Empty];
			string[] optional = [p.ErrorFolder ?? string.Empty, p.ReviewFolder ?? string.Empty, p.ProcessedFolder ?? string.Empty];
			var sampleFolder = p.SampleFolder?.Trim() ?? string.Empty;
			var fs = await Task.Run(() =>
			{
				static bool Ok(string f)
				{
					try
					{
						return f.Trim().Length > 0 && Directory.Exists(f.Trim());
					}
					catch
					{
						return false;
					}
				}
				bool foldersOk = folders.All(Ok) && optional.All(f => string.IsNullOrWhiteSpace(f) || Ok(f));
				List<string> pdfs = [];
				var stamp = new System.Text.StringBuilder();
				try
				{
					// Ticks: the stamp changes whenever a file's modification time changes.
					if (Ok(sampleFolder))
						foreach (var file in Directory.GetFiles(sampleFolder, "*.pdf")
							.OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
						{
							pdfs.Add(file);
							stamp.Append(Path.GetFileName(file)).Append(':')
								.Append(File.GetLastWriteTimeUtc(file).Ticks).Append('|');
						}
				}
				catch { }
				int done; try { done = p.TrainingDone; } catch { done = 0; }
				var expected = new System.Text.StringBuilder();
				try
				{
					foreach (var x in PrisaRel.RegressionCheck.ExpectedXmlFiles(sampleFolder).OrderBy(f => f))
					{
						expected.Append(Path.GetFileName(x)).Append(':').Append(File.GetLastWriteTimeUtc(x).Ticks).Append('|');
					}
				}
				catch { }
				return new FileStatus(foldersOk, pdfs, stamp.ToString(), done, expected.ToString());
			});
			SetLabel(1, fs.FoldersOk ? WithStatus(1, UIStrings.Get("ProfileSettings.Status.Ok")) : Base(1),
				UIStrings.Get(fs.FoldersOk
					? "ProfileSettings.Tip.MonitoringFound"
					: "ProfileSettings.Tip.MonitoringMissing"));
			SetLabel(2, fs.SamplePdfs.Count > 0 ? WithStatus(2, fs.SamplePdfs.Count.ToString()) : Base(2),
				fs.SamplePdfs.Count > 0
					? UIStrings.Format("ProfileSettings.Tip.SamplesCount", fs.SamplePdfs.Count)
					: UIStrings.Get("ProfileSettings.Tip.SamplesMissing"));
			var extraction = ExtractionStatus(fs);
			SetLabel(5, WithStatus(5, extraction), StatusTip(extraction, "ProfileSettings.Tip.ExtractionOk", "ProfileSettings.Tip.ExtractionRatio"));
			string train;
			if (p.Locked)
			{
				train = UIStrings.Get("ProfileSettings.Status.Check");
			}
			else if (p.TrainingCount == 0)
			{
				train = "–";
			}
			else
			{
				train = fs.TrainingDone >= p.TrainingCount
					? UIStrings.Get("ProfileSettings.Status.Ok")
					: $"{fs.TrainingDone}/{p.TrainingCount}";
			}
			SetLabel(7, WithStatus(7, train),
				p.Locked
					? UIStrings.Get("ProfileSettings.Tip.Check")
					: p.TrainingCount == 0
						? UIStrings.Get("ProfileSettings.Tip.TrainingDisabled")
						: fs.TrainingDone < p.TrainingCount
							? UIStrings.Format("ProfileSettings.Tip.TrainingMissing", fs.TrainingDone, p.TrainingCount)
							: UIStrings.Get("ProfileSettings.Tip.TrainingOk"));
			var regression = p.Locked ? UIStrings.Get("ProfileSettings.Status.Check") : RegressionStatus(fs);
			SetLabel(RegressionCategoryIndex, WithStatus(RegressionCategoryIndex, regression),
				StatusTip(regression, "ProfileSettings.Tip.RegressionOk", "ProfileSettings.Tip.RegressionRatio"));

			RefreshNextStep(fs);
		}
		finally
		{
			_fileStatusRunning = false;
		}
	}

	private static string Ratio(int done, int total) =>
		total <= 0 || done != total ? $"{done}/{total}" : UIStrings.Get("ProfileSettings.Status.Ok");

	/// <summary>Regression validation result: unchanged samples with a Soll / samples with a Soll.</summary>
	private string RegressionStatus(FileStatus fs)
	{
		if (fs.SamplePdfs.Count == 0 || fs.ExpectedStamp.Length == 0)
		{
			return "–";
		}

		if (_regressionUnchanged < 0)
		{
			return UIStrings.Get("ProfileSettings.Status.To do");
		}

		return Ratio(_regressionUnchanged, _regressionWithSoll);
	}

	private string ExtractionStatus(FileStatus fs)
	{
		if (fs.SamplePdfs.Count == 0)
		{
			_extractionStamp = string.Empty;
			_extractionValid = -1;
			return "–";
		}

		var rules = LoadedRulesOrNull;
		if (rules is null)
		{
			return _extractionValid < 0 ? UIStrings.Get("ProfileSettings.Status.To do") : Ratio(_extractionValid, _extractionTotal);
		}

		if (rules.IsEmpty)
		{
			_extractionStamp = string.Empty;
			_extractionValid = -1;
			return $"0/{fs.SamplePdfs.Count}";
		}

		// Validate a copy with the current seller data applied.
		var trial = ExtractionRules.FromJson(rules.ToJson(), "rules.json");
		Seller.ApplyTo(trial.Seller);
		var stamp = trial.ToJson() + "|" + fs.SampleStamp + "|" + fs.ExpectedStamp + "|" + Profile.OutputFormat + "|" + Profile.RejectWarnings;
		if (stamp != _extractionStamp)
		{
			// A new stamp starts a two-second wait so a burst of changes is counted once.
			if (stamp != _pendingStamp)
			{
				_pendingStamp = stamp;
				_pendingSince = DateTime.UtcNow;
			}
			if (_extractionStamp.Length == 0 || DateTime.UtcNow - _pendingSince >= TimeSpan.FromSeconds(2))
			{
				_extractionStamp = stamp;
				var profile = trial;
				var pdfs = fs.SamplePdfs;
				var folder = Profile.SampleFolder?.Trim() ?? string.Empty;
				var reject = Profile.RejectWarnings;
				var xr = Profile.OutputFormat == OutputFormat.XRechnung;
				var version = ++_extractionVersion;
				_ = CountValidSamplesAsync(profile, pdfs, folder, reject, xr, version);
			}
		}

		return _extractionValid < 0 ? UIStrings.Get("ProfileSettings.Status.To do") : Ratio(_extractionValid, _extractionTotal);
	}

	private async Task CountValidSamplesAsync(
		ExtractionRules rules, List<string> pdfs, string sampleFolder, bool rejectWarnings, bool xrechnung, int version)
	{
		var result = await Task.Run<(int valid, int unchanged, int withSoll)?>(() =>
		{
			PdfEngine.Initialize();
			var output = Path.Combine(AppData.WorkRoot, "pruefung", Guid.NewGuid().ToString("N"));
			try
			{
				var options = new ConversionOptions
				{
					OutputDirectory = output,
					Embed = false,
					RejectWarnings = rejectWarnings,
					XRechnung = xrechnung,
				};
				var expected = RegressionCheck.ExpectedXmlFiles(sampleFolder);
				int valid = 0, unchanged = 0, withSoll = 0;
				foreach (var pdf in pdfs)
				{
					if (version != Volatile.Read(ref _extractionVersion))
					{
						return null;
					}

					try
					{
						var outcome = InvoicePipeline.Process(pdf, rules, options);
						if (!outcome.Rejected)
						{
							valid++;
						}

						var check = RegressionCheck.Evaluate(outcome, expected);
						if (check.HasExpected)
						{
							withSoll++;
							if (check.Outcome == Outcome.GueltigRichtig)
							{
								unchanged++;
							}
						}
					}
					catch
					{
						// A failing sample still counts towards those with a confirmed Soll.
						if (File.Exists(RegressionCheck.ConfirmedPathFor(pdf, sampleFolder)))
						{
							withSoll++;
						}
					}
				}

				return (valid, unchanged, withSoll);
			}
			finally
			{
				try
				{
					if (Directory.Exists(output))
					{
						Directory.Delete(output, true);
					}
				}
				catch { }
			}
		});
		if (result is null || version != _extractionVersion)
		{
			return;
		}

		_extractionValid = result.Value.valid;
		_extractionTotal = pdfs.Count;
		_regressionUnchanged = result.Value.unchanged;
		_regressionWithSoll = result.Value.withSoll;
		SetLabel(5, WithStatus(5, $"{result.Value.valid}/{pdfs.Count}"), string.Empty);
		if (!Profile.Locked)
		{
			SetLabel(RegressionCategoryIndex, WithStatus(RegressionCategoryIndex, $"{result.Value.unchanged}/{result.Value.withSoll}"), string.Empty);
		}
	}

	/// <inheritdoc cref="ProfileSettingsViewModel"/>
	public ProfileSettingsViewModel(ProcessingProfile profile, bool isNew)
	{
		Profile = profile;
		RefreshFilterCategoryLabel();
		IsNew = isNew;
		_backup = profile.Clone();
		LoadTaskRows();
	}

	/// <summary>Task types offered for new tasks.</summary>
	public static readonly TaskType[] AvailableTaskTypes =
		[TaskType.Rename, TaskType.Move, TaskType.Copy, TaskType.SendEmail];

	/// <summary>The profile being edited.</summary>
	public ProcessingProfile Profile { get; }

	/// <summary>Whether this is a brand-new profile (dialog title and save behaviour).</summary>
	public bool IsNew { get; }

	private string? _titleOverride;

	/// <summary>"Profil-Einstellungen - <name> - AutomaticZugferdGenerator". The title reflects the
	/// profile-name textbox live, without a save in between.</summary>
	public string WindowTitle =>
		UIStrings.Format("ProfileSettings.TitleWithName", (_titleOverride ?? Profile.Name).Trim());

	/// <summary>Re-raise WindowTitle; an override replaces the model name while editing.</summary>
	public void RefreshWindowTitle(string? nameOverride = null)
	{
		_titleOverride = nameOverride;
		OnPropertyChanged(nameof(WindowTitle));
	}

	// --- Next step indicator -------------------------------

	/// <summary>Whether a next step is shown.</summary>
	public bool HasNextStep => NextStep.Length > 0;

	/// <summary>Process stage navigated to by the next-step indicator.</summary>
	public int NextStepPage { get; private set; }

	private void RefreshNextStep(FileStatus fs)
	{
		var (done, total) = Seller.Completeness(
			Profile.OutputFormat == OutputFormat.XRechnung);
		var rules = LoadedRulesOrNull;
		string step;
		int page;
		if (string.IsNullOrWhiteSpace(Profile.Name))
		{
			step = UIStrings.Get("ProfileSettings.NextStep.EnterName");
			page = 0;
		}
		else if (!fs.FoldersOk)
		{
			step = UIStrings.Get("ProfileSettings.NextStep.CheckFolders");
			page = 1;
		}
		else if (fs.SamplePdfs.Count == 0)
		{
			step = UIStrings.Get("ProfileSettings.NextStep.AddSamples");
			page = 2;
		}
		else if (done < total)
		{
			step = UIStrings.Format("ProfileSettings.NextStep.InvoiceData", done, total);
			page = 4;
		}
		else if (rules is not null && rules.IsEmpty)
		{
			step = UIStrings.Get("ProfileSettings.NextStep.ExtractionRules");
			page = 5;
		}
		else if (_extractionValid >= 0 && _extractionValid < _extractionTotal)
		{
			step = UIStrings.Format("ProfileSettings.NextStep.Extraction",
				_extractionTotal - _extractionValid, _extractionTotal);
			page = 5;
		}
		else if (Profile.Enabled || rules is null || _extractionValid < 0)
		{
			step = string.Empty;
			page = 0;
		}
		else
		{
			step = UIStrings.Get("ProfileSettings.NextStep.Activate");
			page = 0;
		}

		NextStepPage = page;
		NextStep = step;
	}

	/// <summary>Select the post-processing category of the tree.</summary>
	public void SelectPostCategory(int index)
	{
		if (index < 0)
		{
			return;
		}

		SelectedDisplayName = PostCategories[index];
		ActivePageContent = Page("Ergebnisvorschau");
	}

	private UserControl Page(string key)
	{
		if (_pageCache.TryGetValue(key, out var cached))
		{
			return cached;
		}
		UserControl page = key switch
		{
			"Allgemein" => new PS_AllgemeinPage(this),
			"Ueberwachte Ordner" => new PS_UeberwachteOrdnerPage(this),
			"Beispieldateien" => new PS_BeispieldateienPage(this),
			"Filter" => new PS_FilterPage(this),
			"Datenextra" => new PS_DatenextrahierungPage(this),
			"Stammdaten" => new PS_StammdatenPage(this),
			"Ausgabe" => new PS_AusgabePage(this),
			"Einlernphase" => new PS_EinlernphasePage(this),
			"Regressionstest" => new PS_RegressionPage(this),
			_ => new PS_ErgebnisvorschauPage(this),
		};
		page.DataContext = Profile;
		_pageCache[key] = page;
		return page;
	}
	// --- Nachbearbeitung task list ---------------------------------------------

	/// <summary>Asks the window to select a fixed category.</summary>
	public Action<int>? SelectCategoryRequested { get; set; }

	/// <summary>Drop cached task pages and rebuild the rows from the profile (load/restore).</summary>
	public void LoadTaskRows()
	{
		Tasks.Clear();
		foreach (var task in Profile.Tasks)
		{
			Tasks.Add(new ProfileSettingsTaskViewModel(task));
		}

		foreach (var key in _pageCache.Keys.Where(k => k.StartsWith("Task:", StringComparison.Ordinal)).ToList())
		{
			_pageCache.Remove(key);
		}

		SelectedTaskItem = null;
	}

	[RelayCommand]
	private void AddTask(TaskType type)
	{
		var task = new ProfileTask { Type = type, Active = true };
		if (type == TaskType.SendEmail)
		{
			task.Subject = UIStrings.Get("ProfileSettings.Post.DefaultSubject");
			task.Message = UIStrings.Get("ProfileSettings.Post.DefaultMessage");
		}

		Profile.Tasks.Add(task);
		var row = new ProfileSettingsTaskViewModel(task);
		Tasks.Add(row);
		SelectedTaskItem = row;
	}

	public bool HasSelectedTask => SelectedTaskItem is not null;

	public bool CanMoveTaskUp => SelectedTaskItem is not null && Tasks.IndexOf(SelectedTaskItem) > 0;

	public bool CanMoveTaskDown =>
		SelectedTaskItem is not null && Tasks.IndexOf(SelectedTaskItem) < Tasks.Count - 1;

	partial void OnSelectedTaskItemChanged(ProfileSettingsTaskViewModel? value) => NotifyTaskCommands();

	[RelayCommand(CanExecute = nameof(HasSelectedTask))]
	private void RemoveTask()
	{
		if (SelectedTaskItem is null)
		{
			return;
		}

		_pageCache.Remove("Task:" + SelectedTaskItem.Task.Id);
		Profile.Tasks.Remove(SelectedTaskItem.Task);
		Tasks.Remove(SelectedTaskItem);
		SelectedTaskItem = null;
		SelectCategoryRequested?.Invoke(0);
	}

	[RelayCommand(CanExecute = nameof(CanMoveTaskUp))]
	private void MoveTaskUp()
	{
		var i = Tasks.IndexOf(SelectedTaskItem!);
		if (i > 0)
		{
			MoveTask(i, i - 1);
		}
	}

	[RelayCommand(CanExecute = nameof(CanMoveTaskDown))]
	private void MoveTaskDown()
	{
		var i = Tasks.IndexOf(SelectedTaskItem!);
		if (i >= 0 && i < Tasks.Count - 1)
		{
			MoveTask(i, i + 1);
		}
	}

	private void MoveTask(int from, int to)
	{
		var item = Tasks[from];
		Tasks.Move(from, to);
		Profile.Tasks.Clear();
		Profile.Tasks.AddRange(Tasks.Select(r => r.Task));
		SelectedTaskItem = item;
		NotifyTaskCommands();
	}

	private void NotifyTaskCommands()
	{
		RemoveTaskCommand.NotifyCanExecuteChanged();
		MoveTaskUpCommand.NotifyCanExecuteChanged();
		MoveTaskDownCommand.NotifyCanExecuteChanged();
	}

	/// <summary>Show a task's dedicated editor as the active category page.</summary>
	public void SelectTask(ProfileSettingsTaskViewModel row)
	{
		SelectedTaskItem = row;
		SelectedDisplayName = row.DisplayName;
		UpdatePreviewContext();
		var key = "Task:" + row.Task.Id;
		if (!_pageCache.TryGetValue(key, out var page))
		{
			page = row.Task.Type switch
			{
				TaskType.Rename => new PS_TaskRenamePage(this, row),
				TaskType.Move or TaskType.Copy => new PS_TaskMovePage(this, row),
				_ => new PS_TaskSendEmailPage(this, row),
			};
			page.DataContext = row.Task;
			_pageCache[key] = page;
		}

		ActivePageContent = page;
	}

	// --- Storage preview context ---------------------------------------

	private string _previewFolder = "\x00";
	private string _previewSample = string.Empty;
	private s2industries.ZUGFeRD.InvoiceDescriptor? _previewInvoice;

	/// <summary>Publish the currently selected sample PDF and its counterpart filenames.</summary>
	public void UpdatePreviewContext()
	{
		var folder = Profile.SampleFolder?.Trim() ?? string.Empty;
		if (folder != _previewFolder)
		{
			_previewFolder = folder;
			_previewInvoice = null;
			_previewSample = string.Empty;
			if (Directory.Exists(folder))
			{
				try
				{
					PdfEngine.Initialize();
					foreach (var file in Directory.GetFiles(folder, "*.pdf")
						.OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
					{
						var invoice = InvoiceCore.PdfEmbedder.TryLoadEmbedded(file, out _);
						if (invoice is not null)
						{
							_previewInvoice = invoice;
							_previewSample = Path.GetFileNameWithoutExtension(file);
							break;
						}
					}

					if (_previewInvoice is null)
					{
						foreach (var file in RegressionCheck.ExpectedXmlFiles(folder))
						{
							try
							{
								_previewInvoice = s2industries.ZUGFeRD.InvoiceDescriptor.Load(file);
							}
							catch
							{
								continue;
							}

							var stem = Path.GetFileNameWithoutExtension(file);
							_previewSample = stem.EndsWith("-soll", StringComparison.OrdinalIgnoreCase)
								? stem[..^8]
								: stem;
							break;
						}
					}
				}
				catch
				{
				}
			}
		}

		StoragePreviewContext.Invoice = _previewInvoice;
		StoragePreviewContext.ProfileName = Profile.Name;
		StoragePreviewContext.ExampleFile = _previewSample.Length == 0
			? string.Empty
			: Path.Combine(string.IsNullOrWhiteSpace(Profile.OutputFolder)
					? @"C:\ausgabe"
					: Profile.OutputFolder.Trim(),
				_previewSample + (Profile.OutputFormat == OutputFormat.XRechnung ? ".xml" : ".pdf"));
	}

	// --- Extraction ---------------------------------------------------------------------

	/// <summary>Whether the current sample folder contains a learned rules file.</summary>
	public bool RulesFileExists =>
		System.IO.Directory.Exists(Profile.SampleFolder) &&
		System.IO.File.Exists(ExtractionRules.PathIn(Profile.SampleFolder));

	// The rules of the current sample folder, loaded once; folder switches discard and reload.
	private string _rulesFolder = string.Empty;
	private ExtractionRules? _rules;
	// JSON of the rules as loaded or last saved; used to detect changes.
	private string _rulesJsonAtLoad = string.Empty;

	/// <summary>Rules of the current sample folder: loaded from the folder's rules file
	/// when present, otherwise fresh; switching folders reloads.</summary>
	public ExtractionRules Rules
	{
		get
		{
			var folder = Profile.SampleFolder?.Trim() ?? string.Empty;
			if (!ReferenceEquals(_rules, null) && folder == _rulesFolder)
			{
				return _rules;
			}

			_rulesFolder = folder;
			_rules = null;
			_rulesJsonAtLoad = string.Empty;
			var file = ExtractionRules.PathIn(folder);
			if (folder.Length > 0 && System.IO.File.Exists(file))
			{
				try
				{
					_rules = ExtractionRules.Load(file);
					_rulesJsonAtLoad = _rules.ToJson();
				}
				catch
				{
					_rules = null; // corrupt file: edit a fresh set
				}
			}

			_rules ??= new ExtractionRules
			{
				Name = System.IO.Path.GetFileName(folder.TrimEnd(System.IO.Path.DirectorySeparatorChar)),
			};
			Seller.Load(_rules.Seller);
			return _rules;
		}
	}

	/// <summary>Push the stammdaten editor into the rule set (done before every save).</summary>
	public void ApplySellerToRules()
	{
		Seller.ApplyTo(Rules.Seller);
	}

	/// <summary>Seller data from the first sample whose embedded XML yields one; null without one.</summary>
	public (string Sample, SellerConfig Seller)? FindSellerInSamples()
	{
		var folder = Profile.SampleFolder?.Trim() ?? string.Empty;
		if (!System.IO.Directory.Exists(folder))
		{
			return null;
		}
		foreach (var pdf in System.IO.Directory.GetFiles(folder, "*.pdf")
			.OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
		{
			var seller = AutoRules.SellerFromEmbeddedXml([pdf]);
			if (seller is not null)
			{
				return (System.IO.Path.GetFileName(pdf), seller);
			}
		}
		return null;
	}

	/// <summary>Take over seller data into the editor.</summary>
	public void TakeSeller(SellerConfig seller)
	{
		_ = Rules;
		Seller.Load(seller);
	}

	/// <summary>Reopen the rules file: forget the cached set and reload on next access.</summary>
	public void ReloadRules()
	{
		_rulesFolder = string.Empty;
		_ = Rules;
	}

	/// <summary>Save the rules set when its content changed; returns the written path, else null.
	/// The profile must be saved separately.</summary>
	public string? SaveRulesIfChanged()
	{
		var folder = Profile.SampleFolder?.Trim() ?? string.Empty;
		if (folder.Length == 0 || !System.IO.Directory.Exists(folder))
		{
			return null;
		}
		var rules = Rules;
		Seller.ApplyTo(rules.Seller);
		var json = rules.ToJson();
		if (json == _rulesJsonAtLoad)
		{
			return null;
		}
		var path = ExtractionRules.PathIn(folder);
		rules.Save(path);
		_rulesJsonAtLoad = json; // the saved state becomes the new baseline
		return path;
	}

	/// <summary>Revert all inputs to the state at open.</summary>
	public void RestoreBackup()
	{
		Profile.CopyFrom(_backup);
		_rulesFolder = string.Empty; // sample folder edits revert too
		LoadTaskRows();
	}

	/// <summary>Treat the current state as the new cancel point (after a successful save).</summary>
	public void RefreshBackup()
	{
		_backup = Profile.Clone();
	}

	/// <summary>Validation of the current editor state, for save at every leave action.</summary>
	public List<string> Validate() => Profile.Validate();
}
