/*
 * Backs the About window: it binds its own view model, closes on OK, and opens a modal
 * registration dialog.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using AutomaticZugferdGenerator.ViewModels;

namespace AutomaticZugferdGenerator.Views
{
    public partial class AboutWindow : Window
    {
        private readonly AboutViewModel _vm = new();

        public AboutWindow()
        {
            InitializeComponent();
            DataContext = _vm;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void OnRegisterClick(object sender, RoutedEventArgs e)
        {
            var vm = new RegistrationViewModel();
            var dialog = new RegistrationWindow { DataContext = vm };
            await dialog.ShowDialog<bool>(this);
            // Runs only after the awaited dialog closes, whatever result it returned, so the
            // status shown here reflects any registration made there.
            _vm.RefreshRegistrationStatus();
        }
    }
}
