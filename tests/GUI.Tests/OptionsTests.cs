using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using AutomaticZugferdGenerator;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.Views;
using PrisaRel;
using Xunit;


namespace GUI.Tests;

// Each page of the Options window used as the main window opens it: values set on the page, saved with Apply.
public class OptionsTests
{
    internal static T OnUi<T>(string root, Func<T> job)
    {
        return Workflow.Session.Dispatch(() =>
        {
            AppData.Initialize(root);
            // no processor is started, as with --nocache
            typeof(Program).GetProperty(nameof(Program.NoProcessor))!.SetValue(null, true);
            return job();
        }, CancellationToken.None).GetAwaiter().GetResult();
    }

    internal static string NewRoot()
    {
        var root = Directory.CreateTempSubdirectory("azg-gui-options").FullName;
        new ProfileStore(root).Save(new ProcessingProfile { Name = "Muster GmbH" });
        return root;
    }

    internal static T Find<T>(Control scope, Func<T, bool> match) where T : Control =>
        scope.GetLogicalDescendants().OfType<T>().First(match);

    internal static void Click(Control scope, string key)
    {
        Find<Button>(scope, b => Equals(b.Content, UIStrings.Get(key))).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }

    private static OptionsWindow Page(int index)
    {
        var window = new OptionsWindow();
        window.Show();
        window.SelectCategory(index);
        return window;
    }

    [Fact]
    public void General_page_saves_language_and_theme_and_asks_for_a_restart()
    {
        var root = NewRoot();
        var restart = OnUi(root, () =>
        {
            var w = Page(0);
            Find<ComboBox>(w, c => c.Name == "LanguageCombo").SelectedIndex = 1;
            Find<ComboBox>(w, c => c.Name == "ThemeCombo").SelectedIndex = 2;
            Click(w, "common.apply");
            return w.GetResult().RestartNow;
        });
        var saved = AppOptions.Load(root);
        Assert.True(restart);
        Assert.Equal(LanguageCodes.German, saved.Language);
        Assert.Equal(AppTheme.Dark, saved.Theme);
    }

    [Fact]
    public void Processing_page_interval_reaches_the_options_the_processor_reads()
    {
        var root = NewRoot();
        OnUi(root, () =>
        {
            var w = Page(1);
            Find<NumericUpDown>(w, n => n.Value == 10).Value = 45;
            Click(w, "common.ok");
            return 0;
        });
        Assert.Equal(45, AppOptions.Load(root).CheckIntervalSeconds); // AZGProcessor: AppOptions.Load(root).CheckIntervalSeconds
    }

    [Fact]
    public void Mail_page_settings_are_saved_and_a_copy_goes_to_the_sender()
    {
        var root = NewRoot();
        OnUi(root, () =>
        {
            var w = Page(2);
            var boxes = w.GetLogicalDescendants().OfType<TextBox>().ToList();
            boxes[0].Text = "127.0.0.1";
            boxes[4].Text = "azg@test.example"; // host, user, password, sender name, sender address
            Find<NumericUpDown>(w, n => n.Value == 587).Value = 2525;
            Find<CheckBox>(w, c => Equals(c.Content, UIStrings.Get("mail_send_copy"))).IsChecked = true;
            Click(w, "common.ok");
            return 0;
        });
        var mail = AppOptions.Load(root).Mail;
        Assert.Equal(("127.0.0.1", 2525), (mail.Host, mail.Port));
        var message = MailSender.Build(mail, new[] { "empf@test.example" }, "", "", "Test", "Text", Array.Empty<string>());
        Assert.Contains("azg@test.example", message.Bcc.Mailboxes.Select(m => m.Address));
    }

    [Fact]
    public void Service_page_switches_processing_to_the_service()
    {
        var root = NewRoot();
        OnUi(root, () =>
        {
            var w = Page(3);
            Find<CheckBox>(w, c => c.Name == "ExternalCheck").IsChecked = true;
            Click(w, "common.ok");
            return 0;
        });
        Assert.True(AppOptions.Load(root).ExternalProcessor);
    }

    // The service page's jobs off Windows, through the service manager's stand-in: set up (and started), found
    // with its account and start mode, running, stopped, removed.
    [Fact]
    public void Service_page_service_is_set_up_running_stopped_and_removed()
    {
        var root = NewRoot();
        var exe = Path.Combine(root, "AZGProcessor");
        File.WriteAllText(exe, "#!/bin/sh\nexec sleep 60\n");
        File.SetUnixFileMode(exe, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        const string name = "AZGTestService";
        OnUi(root, () =>
        {
            Assert.Equal(ServiceSetupOutcome.Success, ServiceSetupHelper.SetUpService(name, @".\azg", "pw", exe, root, out _));
            var service = ServiceLocator.Find(exe)!;
            Assert.Equal((name, ServiceConfigState.Ok, ServiceStartMode.Automatic, true, @".\azg"),
                (service.ServiceName, service.ConfigState, service.StartMode, service.DelayedAutoStart, service.Account));
            Assert.True(ServiceLocator.IsRunning(name));
            Assert.Equal(ServiceSetupOutcome.Success, ServiceSetupHelper.StopService(name, out _));
            Assert.False(ServiceLocator.IsRunning(name));
            Assert.Equal(ServiceSetupOutcome.Success, ServiceSetupHelper.RemoveService(name, out _));
            Assert.Null(ServiceLocator.Find(exe));
            return 0;
        });
    }

    [Fact]
    public void Backup_page_backs_up_keeps_the_newest_and_the_backup_brings_a_deleted_profile_back()
    {
        var root = NewRoot();
        var folder = BackupManager.DefaultFolder(root);
        Directory.CreateDirectory(folder);
        foreach (var day in new[] { "01", "02" })
            File.WriteAllText(Path.Combine(folder, $"Backup 2026-01-{day} 10-00-00.azgbackup"), "old");

        var kept = OnUi(root, () =>
        {
            var w = Page(4);
            Find<NumericUpDown>(w, n => n.Value == 50).Value = 2;
            Click(w, "Backups.BackupNow");
            var files = Directory.GetFiles(folder).Select(Path.GetFileName).Order().ToList();
            File.Delete(Directory.GetFiles(Path.Combine(root, "profiles")).Single());
            BackupService.Instance.Restore(Path.Combine(folder, files[^1]!), out _);
            return files;
        });

        Assert.Equal(2, kept.Count); // the oldest of the three went
        Assert.Equal("Backup 2026-01-02 10-00-00.azgbackup", kept[0]);
        Assert.Equal("Muster GmbH", new ProfileStore(root).Load().Single().Name);
    }
}
