/*
 * Code-behind for a three-page registration dialog. It shows one page panel according to the view
 * model's ActivePage and updates that whenever the property changes. Button clicks go to the view
 * model. On the last page, Next closes the window and returns RegistrationSuccessful as the dialog
 * result.
 */
using System;
using System.ComponentModel;
using Avalonia.Controls;
using Avalonia.Interactivity;
using AutomaticZugferdGenerator.ViewModels;

namespace AutomaticZugferdGenerator.Views;

public partial class RegistrationWindow : Window
{
    public RegistrationWindow()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (DataContext is RegistrationViewModel vm)
        {
            vm.PropertyChanged += OnViewModelPropertyChanged;
            // Syncs visibility right away, because PropertyChanged only reports later page
            // changes.
            UpdatePageVisibility(vm.ActivePage);
        }
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(RegistrationViewModel.ActivePage))
        {
            if (DataContext is RegistrationViewModel vm)
            {
                UpdatePageVisibility(vm.ActivePage);
            }
        }
    }

    /// <summary>
    /// Page 0 is key entry, 1 is license file and 2 is status; any other value hides all three
    /// panels.
    /// </summary>
    private void UpdatePageVisibility(int page)
    {
        KeyPage.IsVisible = page == 0;
        LicenseFilePage.IsVisible = page == 1;
        StatusPage.IsVisible = page == 2;

        // Order Page Link: on the Status Page, only show it if NOT success
        if (page == 2)
        {
            // OrderPageLink is only set here on page 2, so on other pages it keeps its last value;
            // IsSuccess is read when the page switches.
            if (DataContext is RegistrationViewModel vm)
            {
                OrderPageLink.IsVisible = !vm.IsSuccess;
            }
        }
    }

    private void OnNextClick(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not RegistrationViewModel vm) return;

        // If we are on the last page (Success/Fail page), Next button becomes the Close button
        if (vm.ActivePage == 2)
        {
            // The window closes with RegistrationSuccessful as its result, which is what a
            // ShowDialog caller receives.
            Close(vm.RegistrationSuccessful);
        }
        else
        {
            // The view model changes ActivePage, and the window reacts through
            // OnViewModelPropertyChanged.
            vm.OnNext();
        }
    }

    /// <summary>
    /// This and the following handlers do nothing if DataContext is not a RegistrationViewModel.
    /// </summary>
    private void OnBackClick(object? sender, RoutedEventArgs e)
    {
        if (DataContext is RegistrationViewModel vm)
        {
            vm.OnBack();
        }
    }

    private void OnRetryClick(object? sender, RoutedEventArgs e)
    {
        if (DataContext is RegistrationViewModel vm)
        {
            vm.RetryDownload();
        }
    }

    private void OnOpenAppDataClick(object? sender, RoutedEventArgs e)
    {
        if (DataContext is RegistrationViewModel vm)
        {
            vm.OpenAppDataFolder();
        }
    }

    private void OnOrderPageClick(object sender, RoutedEventArgs e)
    {
        if (DataContext is RegistrationViewModel vm)
        {
            vm.OpenOrderPage();
        }
    }
}
