/*
 * Fills a profile's seller master data, either by scanning the profile's sample folder or by
 * reading one PDF the user picks. The page keeps its DataContext on the view model's seller editor
 * and replaces any other context it is given. On load it also shows a hint when the sample folder
 * does not exist. Both extraction handlers disable their button and run the blocking PDF work on a
 * pool thread after initializing the PDF engine. They pass any seller found to the view model and
 * show the result or the exception message in the status text.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.ViewModels;
using PrisaRel;
using InvoiceCore;
using InvoiceRecognition;

namespace AutomaticZugferdGenerator.Views.ProfileSettings;

/// <summary>
/// Profile settings: master data of the seller, taken from the sample folder or from a single invoice.
/// The page always binds to the seller editor of the profile view model.
/// </summary>
public partial class PS_StammdatenPage : UserControl
{
    /// <summary>
    /// Supplies both the profile, for its sample folder, and the seller editor the page binds to.
    /// </summary>
    private readonly ProfileSettingsViewModel _vm;

    public PS_StammdatenPage() : this(new ProfileSettingsViewModel())
    {
    }

    public PS_StammdatenPage(ProfileSettingsViewModel vm)
    {
        _vm = vm;
        InitializeComponent();
        DataContextChanged += (_, _) =>
        {
            // The assignment raises this event again, but the new context is then a SellerEditor,
            // so the check stops the loop.
            if (DataContext is not SellerEditor) DataContext = Bind();
        };
        Loaded += (_, _) =>
        {
            DataContext = Bind();
            // A null or blank folder trims to an empty string, which Directory.Exists rejects, so
            // the hint shows.
            NoFolderText.IsVisible = !System.IO.Directory.Exists(_vm.Profile.SampleFolder?.Trim() ?? string.Empty);
        };
    }

    private SellerEditor Bind()
    {
        // The value is discarded; only the getter call runs before the seller is returned.
        _ = _vm.Rules;
        return _vm.Seller;
    }

    private async void OnExtract(object sender, RoutedEventArgs e)
    {
        ExtractButton.IsEnabled = false;
        ExtractText.Text = UIStrings.Get("PS_Stamm_Extract_Running");
        try
        {
            // The file scan blocks -> off the UI thread, otherwise the UI freezes.
            var found = await System.Threading.Tasks.Task.Run(() =>
            {
                PdfEngine.Initialize();
                return _vm.FindSellerInSamples();
            });
            // Without a match the editor keeps its current values.
            if (found is not null) _vm.TakeSeller(found.Value.Seller);
            ExtractText.Text = found is null
                ? UIStrings.Get("PS_Stamm_Extract_None")
                : UIStrings.Format("PS_Stamm_Extract_From", found.Value.Sample);
        }
        catch (Exception ex)
        {
            // An async void handler cannot pass errors to a caller, so they end up in the status
            // text.
            ExtractText.Text = ex.Message;
        }
        finally
        {
            ExtractButton.IsEnabled = true;
        }
    }

    // Single-invoice extraction: file dialog -> seller of exactly this invoice.
    private async void OnExtractFile(object sender, RoutedEventArgs e)
    {
        if (TopLevel.GetTopLevel(this) is not { } top) return;
        var pick = await top.StorageProvider.OpenFilePickerAsync(new Avalonia.Platform.Storage.FilePickerOpenOptions
        {
            Title = UIStrings.Get("PS_Stamm_ExtractFile_Button"),
            AllowMultiple = false,
            FileTypeFilter = [new Avalonia.Platform.Storage.FilePickerFileType("PDF") { Patterns = ["*.pdf", "*.PDF"] }]
        });
        // If the user cancels, or the file has no local path, the handler returns before the
        // button or text is touched.
        var path = pick.Count > 0 ? pick[0].TryGetLocalPath() : null;
        if (path is null) return;
        ExtractFileButton.IsEnabled = false;
        ExtractText.Text = UIStrings.Get("PS_Stamm_Extract_Running");
        try
        {
            // Reading the file blocks -> off the UI thread.
            var seller = await System.Threading.Tasks.Task.Run(() =>
            {
                PdfEngine.Initialize();
                return PdfEmbedder.SellerFromFile(path);
            });
            if (seller is not null) _vm.TakeSeller(seller);
            ExtractText.Text = seller is null
                ? UIStrings.Format("PS_Stamm_ExtractFile_None", System.IO.Path.GetFileName(path))
                : UIStrings.Format("PS_Stamm_Extract_From", System.IO.Path.GetFileName(path));
        }
        catch (Exception ex)
        {
            ExtractText.Text = ex.Message;
        }
        finally
        {
            ExtractFileButton.IsEnabled = true;
        }
    }
}
