using System.IO.Compression;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Threading;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.ViewModels;
using AutomaticZugferdGenerator.Views;
using MailSink;
using MimeKit;
using PrisaRel;
using Xunit;
using static GUI.Tests.OptionsTests;

namespace GUI.Tests;

// The dialogs' jobs, each through its window or view model as the main window wires it.
public class DialogTests
{
    private static SmtpSink MailTo(string folder)
    {
        var sink = new SmtpSink(folder);
        AppData.Options.Mail = new MailSettings { Host = "127.0.0.1", Port = sink.Port, Encryption = MailEncryption.None, SenderEmailAddress = "azg@test.example" };
        return sink;
    }

    private static string[] WaitForMail(string folder)
    {
        for (var i = 0; i < 200 && Directory.GetFiles(folder, "*.eml").Length == 0; i++)
        {
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(50);
        }
        Thread.Sleep(300);
        Dispatcher.UIThread.RunJobs();
        return Directory.GetFiles(folder, "*.eml");
    }

    [Fact]
    public void Support_request_mails_a_package_with_the_request_and_the_profile()
    {
        var root = NewRoot();
        var mails = Directory.CreateTempSubdirectory("azg-gui-mail").FullName;
        var entries = OnUi(root, () =>
        {
            using var sink = MailTo(mails);
            var w = new SupportRequestWindow();
            w.Show();
            w.FillForScreenshot();
            Click(w, "Hilfe_Senden");
            var zip = MimeMessage.Load(WaitForMail(mails).Single()).Attachments.OfType<MimePart>().Single();
            using var stream = new MemoryStream();
            zip.Content.DecodeTo(stream);
            return new ZipArchive(stream).Entries.Select(e => e.FullName).ToList();
        });
        Assert.Contains("Support/Anfrage.txt", entries);
        Assert.Contains(entries, e => e.StartsWith("Daten/profiles/"));
    }

    [Fact]
    public void Registration_refuses_a_licence_key()
    {
        var vm = OnUi(NewRoot(), () =>
        {
            var m = new RegistrationViewModel { LicenseKey = "ABCD-EFGH-1234-5678" };
            m.OnNext();
            return m;
        });
        Assert.False(vm.RegistrationSuccessful);
        Assert.False(vm.IsSuccess);
        Assert.False(AZGLManager.Instance.Valid);
    }

    [Fact]
    public void Profile_package_import_installs_the_profile_with_the_folders_given()
    {
        var root = NewRoot();
        var zip = Path.Combine(root, "Paket.zip");
        var input = Path.Combine(root, "Eingang");
        var saved = OnUi(root, () =>
        {
            ProfilePackageFile.Write(new ProcessingProfile { Name = "Lieferant AG", Tasks = { new ProfileTask() } }, zip);
            var package = ProfilePackageFile.Read(zip);
            var w = new ProfilePackageImportWindow(package.Manifest, package.Profile);
            w.Show();
            w.FillForScreenshot(input, Path.Combine(root, "Ausgabe"), Path.Combine(root, "Beispiele"));
            Click(w, "WindowProfilePackageImportPrimary");
            AppData.Store.Save(package.Install(w.Result!));
            return AppData.Store.Load();
        });
        Assert.Equal(input, saved.Single(p => p.Name == "Lieferant AG").InputFolder);
    }

    [Fact]
    public void Json_import_adds_the_profiles_of_the_file()
    {
        var root = NewRoot();
        var file = Path.Combine(root, "Profile.json");
        File.WriteAllText(file, ProfileTransfer.Export(new[] { new ProcessingProfile { Name = "Neu KG" } }));
        var names = OnUi(root, () =>
        {
            var mode = new JsonImportWindow().SelectedMode;
            var vm = new MainWindowViewModel();
            vm.ImportProfilesFromFileAsync(file, mode).GetAwaiter().GetResult();
            return AppData.Store.Load().Select(p => p.Name).ToList();
        });
        Assert.Equal(new[] { "Muster GmbH", "Neu KG" }, names.Order()); // the demo allows two profiles
    }

    [Fact]
    public void Draft_is_sent_and_leaves_the_drafts()
    {
        var root = NewRoot();
        var mails = Directory.CreateTempSubdirectory("azg-gui-mail").FullName;
        var left = OnUi(root, () =>
        {
            using var sink = MailTo(mails);
            var message = MailSender.Build(AppData.Options.Mail, new[] { "kunde@test.example" }, "", "", "Rechnung 4711", "Anbei", Array.Empty<string>());
            EmailDrafts.Save(root, message, new EmailDraftInfo { Subject = "Rechnung 4711", InvoiceNo = "4711" }, Array.Empty<byte>());
            var w = new DraftSendWindow(EmailDrafts.List(root));
            w.Show();
            Click(w, "draftsend.sendnow");
            Assert.Contains("Rechnung 4711", MimeMessage.Load(WaitForMail(mails).Single()).Subject);
            return EmailDrafts.Count(root);
        });
        Assert.Equal(0, left);
    }
}
