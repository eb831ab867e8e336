/*
 * Lists the PDFs at the top level of a profile's sample folder in a grid and marks each one as
 * confirmed, derivable or lacking an expected result. It also lets the user pick, open and fill
 * that folder and delete samples from it. Refresh rebuilds the rows from disk each time it runs,
 * and every handler that changes files ends by calling it. The folder is read from the text box on
 * each use, and only browsing also writes it into the profile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.ViewModels;
using PrisaRel;
using InvoiceCore;

namespace AutomaticZugferdGenerator.Views.ProfileSettings;

/// <summary>
/// The profile's sample files – a reference set for the regression check. A file counts as confirmed when its
/// confirmed expected file exists. Otherwise expected values can be derived when the folder holds expected XML
/// files or the PDF carries an embedded XML.
/// </summary>
public partial class PS_BeispieldateienPage : UserControl
{
  private readonly ProfileSettingsViewModel _vm;

  public sealed record Row(string Name, string Path, string Soll, string Modified);

  /// <summary>
  /// A null box counts as empty, and Refresh treats empty as no folder.
  /// </summary>
  private string Folder => FolderBox.Text?.Trim() ?? string.Empty;

  public PS_BeispieldateienPage() : this(new()) { }
  public PS_BeispieldateienPage(ProfileSettingsViewModel vm)
  {
    _vm = vm;
    InitializeComponent();
    // The first listing waits for Loaded, and later ones follow folder edits and the handlers
    // below.
    Loaded += (_, _) => Refresh();
  }

  void OnFolderChanged(object? sender, TextChangedEventArgs e) => Refresh();
  /// <summary>
  /// The grid is rebuilt on each refresh, so Refresh also switches this off again.
  /// </summary>
  void OnSelectionChanged(object? sender, SelectionChangedEventArgs e) => RemoveButton.IsEnabled = FileGrid.SelectedItem is Row;

  public void Refresh()
  {
    var folder = Folder;
    if (folder.Length == 0 || !Directory.Exists(folder))
    {
      FileGrid.ItemsSource = Array.Empty<Row>();
      StatusText.Text      = UIStrings.Get("PS_Bsp_KeinOrdner");
      return;
    }

    // This is fetched once per folder: if it finds any expected XML, every unconfirmed PDF counts
    // as derivable without being opened.
    var patterns = RegressionCheck.ExpectedXmlFiles(folder);
    var rows     = new List<Row>();
    var done     = 0;
    foreach (var pdf in Directory.GetFiles(folder, "*.pdf", SearchOption.TopDirectoryOnly).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
    {
      var confirmed = File.Exists(RegressionCheck.ConfirmedPathFor(pdf, folder));
      if (confirmed) done++;
      // Confirmed wins over everything else, and the short-circuit means the PDF is only inspected
      // for embedded XML when the folder has no expected XML files.
      var soll = confirmed ? UIStrings.Get("PS_Bsp_SollOk")
               : (patterns.Length > 0 || HasEmbeddedXml(pdf)) ? UIStrings.Get("PS_Bsp_SollAbleiten") : UIStrings.Get("PS_Bsp_SollFehlt");
      // The "d" format gives the short date in the current culture.
      rows.Add(new(Path.GetFileName(pdf), pdf, soll, File.GetLastWriteTime(pdf).ToString("d")));
    }

    FileGrid.ItemsSource = rows;
    StatusText.Text      = UIStrings.Format("PS_Bsp_Status", rows.Count, done);
    RemoveButton.IsEnabled = false;
  }

  static bool HasEmbeddedXml(string pdf)
  {
    // Any read error counts as no embedded XML, so one damaged PDF cannot stop the listing.
    try { return PdfEmbedder.TryLoadEmbedded(pdf, out _) is not null; }
    catch { return false; }
  }

  async void OnBrowse(object? sender, RoutedEventArgs e)
  {
    if (TopLevel.GetTopLevel(this) is not { } top) return;
    var folders = await top.StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions { Title = UIStrings.Get("PS_Bsp_Ordner"), AllowMultiple = false });
    var path    = folders.Count > 0 ? folders[0].TryGetLocalPath() : null;
    // A picker item without a local path is ignored like a cancel.
    if (path is null) return; // cancelled

    _vm.Profile.SampleFolder = path;
    FolderBox.Text           = path;
    Refresh();
  }

  void OnOpenFolder(object? sender, RoutedEventArgs e) { if (Directory.Exists(Folder)) AppData.OpenPath(Folder); }

  async void OnAdd(object? sender, RoutedEventArgs e)
  {
    if (TopLevel.GetTopLevel(this) is not { } top) return;
    var folder = Folder;
    if (folder.Length == 0) { await MessageDialog.ShowInfoAsync((Window)top, _vm.WindowTitle, UIStrings.Get("PS_Bsp_KeinOrdner")); return; }

    var picked = await top.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
    {
      Title          = UIStrings.Get("PS_FilePick"),
      AllowMultiple  = true,
      FileTypeFilter = new[] { new FilePickerFileType(UIStrings.Get("PS_FilePick_Filter")) { Patterns = new[] { "*.pdf" } } }
    });
    if (picked.Count == 0) return;

    // This creates a typed folder that does not exist yet, so the copies have somewhere to go.
    Directory.CreateDirectory(folder);
    var skipped = 0;
    foreach (var file in picked)
    {
      var src = file.TryGetLocalPath();
      if (src is null) continue;
      var dest = Path.Combine(folder, Path.GetFileName(src));
      // Existing names are never overwritten; they are counted and reported once after the
      // refresh, while copy errors get one dialog per file and the loop goes on.
      if (File.Exists(dest)) { skipped++; continue; }
      try { File.Copy(src, dest); }
      catch (Exception ex) { await MessageDialog.ShowInfoAsync((Window)top, _vm.WindowTitle, ex.Message); }
    }

    Refresh();
    if (skipped > 0) await MessageDialog.ShowInfoAsync((Window)top, _vm.WindowTitle, UIStrings.Format("PS_Bsp_Uebersprungen", skipped));
  }

  async void OnRemove(object? sender, RoutedEventArgs e)
  {
    // The owner must be a Window for the dialogs, otherwise nothing happens.
    if (FileGrid.SelectedItem is not Row row || TopLevel.GetTopLevel(this) is not Window owner) return;
    if (!await MessageDialog.ShowConfirmAsync(owner, _vm.WindowTitle, UIStrings.Format("S_ConfirmDelete", row.Name), UIStrings.Get("S_Delete"))) return;

    try
    {
      // The confirmed file goes first, and if any delete throws, the error is shown and the
      // listing is still refreshed.
      var confirmed = RegressionCheck.ConfirmedPathFor(row.Path, Folder);
      if (File.Exists(confirmed)) File.Delete(confirmed);
      File.Delete(row.Path);
    }
    catch (Exception ex) { await MessageDialog.ShowInfoAsync(owner, _vm.WindowTitle, ex.Message); }
    Refresh();
  }
}
