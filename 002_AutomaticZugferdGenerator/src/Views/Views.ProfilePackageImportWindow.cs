/*
 * Avalonia dialog that collects install options for an imported profile package. The options are a
 * name, the input, output and sample folders, and a training invoice count. After the manifest
 * constructor pre-fills the fields and sets _ready, each text change runs the options through
 * ProfilePackage.Problems. The resulting localized messages are shown, and Import stays enabled
 * only when none remain. Import checks again, stores Result and closes with true, while Cancel
 * closes with false.
 */
using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using AutomaticZugferdGenerator.Localization;
using PrisaRel;

namespace AutomaticZugferdGenerator.Views;

public partial class ProfilePackageImportWindow : Window
{
	/// <summary>
	/// Keeps UpdateState idle until the constructor has filled the boxes; the parameterless
	/// constructor leaves it false, so no validation runs there.
	/// </summary>
	private bool _ready;

	/// <summary>
	/// Stays null unless Import passes validation.
	/// </summary>
	public ProfilePackageInstall? Result { get; private set; }

	public ProfilePackageImportWindow()
	{
		InitializeComponent();
	}

	public ProfilePackageImportWindow(ProfilePackageManifest manifest, ProcessingProfile profile)
		: this()
	{
		PackageText.Text = UIStrings.Format("WindowProfilePackageInfo", manifest.ProfileName, manifest.SampleCount, manifest.ConfirmedCount, manifest.CreatedAt.ToString("yyyy-MM-dd HH:mm"), manifest.AppVersion);
		NameBox.Text = manifest.ProfileName;
		SamplesBox.Text = DefaultSampleFolder(manifest.ProfileName);
		TasksText.Text = UIStrings.Format("WindowProfilePackageTasks", profile.Tasks.Count);
		// Hides the tasks note when the profile has no tasks.
		TasksText.IsVisible = profile.Tasks.Count > 0;
		_ready = true;
		UpdateState();
	}

	private static string DefaultSampleFolder(string name)
	{
		// For example Documents/AutoZUGFeRD/Trainingsbeispiele/ followed by the sanitized profile
		// name.
		return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "AutoZUGFeRD", "Trainingsbeispiele", Placeholders.SanitizeFileName(name));
	}

	public void FillForScreenshot(string input, string output, string samples)
	{
		InputBox.Text = input;
		OutputBox.Text = output;
		SamplesBox.Text = samples;
		UpdateState();
	}

	private ProfilePackageInstall Options()
	{
		// Null boxes become empty strings; an empty spinner falls back to 3 training invoices, and
		// the decimal is cast to int.
		return new ProfilePackageInstall
		{
			Name = NameBox.Text?.Trim() ?? string.Empty,
			InputFolder = InputBox.Text?.Trim() ?? string.Empty,
			OutputFolder = OutputBox.Text?.Trim() ?? string.Empty,
			SampleFolder = SamplesBox.Text?.Trim() ?? string.Empty,
			TrainingInvoices = (int)(TrainingUpDown.Value ?? 3m)
		};
	}

	private void UpdateState()
	{
		if (_ready)
		{
			var list = ProfilePackage.Problems(Options());
			// Each problem key gets the "ProfilePackageImport" prefix to find its localized text,
			// one message per line.
			ProblemsText.Text = string.Join(Environment.NewLine, list.Select((string p) => UIStrings.Get("ProfilePackageImport" + p)));
			ImportButton.IsEnabled = list.Count == 0;
		}
	}

	private void OnInputChanged(object? sender, TextChangedEventArgs e)
	{
		UpdateState();
	}

	private async void OnBrowseClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
	{
		// A Tag of "input" picks InputBox, "output" picks OutputBox, and any other string picks
		// SamplesBox; buttons without a string Tag do nothing.
		if (!(sender is Button { Tag: string tag }))
		{
			return;
		}
		TextBox box;
		if (!(tag == "input"))
		{
			if (tag == "output")
			{
				box = OutputBox;
			}
			else
			{
				box = SamplesBox;
			}
		}
		else
		{
			box = InputBox;
		}
		TextBox textBox = box;
		string? text = (await StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
		{
			Title = UIStrings.Get("WindowProfilePackageBrowse"),
			AllowMultiple = false
		})).FirstOrDefault()?.TryGetLocalPath();
		// A cancelled picker or a folder without a local path leaves the box unchanged.
		if (text != null)
		{
			textBox.Text = text;
		}
	}

	private void OnImportClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
	{
		ProfilePackageInstall profilePackageInstall = Options();
		// Validates again instead of relying on the button's enabled state.
		if (ProfilePackage.Problems(profilePackageInstall).Count <= 0)
		{
			Result = profilePackageInstall;
			Close(true);
		}
	}

	private void OnCancelClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
	{
		Close(false);
	}
}
