using MelroLia;
using Xunit;

namespace AZG.Tests.Service;

public class ProfileInactivityTests
{
    [Fact]
    public void InactiveProfile_IsReported_AndAFailedMailIsLogged()
    {
        DateTime now = new DateTime(2026, 3, 2, 8, 0, 0, DateTimeKind.Utc);
        var profile = new Profile { General = { Id = 7, Name = "Eingang Lieferanten", CreationTime = now.AddDays(-90) } };
        profile.Status.LastApplicationTime = now.AddDays(-46);
        var processing = new OptionsProcessing { NotifyOnProfileInactivity = true, RecipientsOnProfileInactivity = "buchhaltung@example.org" };
        var sent = new List<string>();
        var log = new List<string>();
        bool mailDown = true;
        var monitor = new ProfileInactivityMonitor(() => now, () => new List<Profile> { profile }, () => processing,
            _ => Enumerable.Empty<InvoiceFileInfo>(),
            (hit, noMatch, noData) => sent.Add(mailDown ? throw new IOException("SMTP down") : hit.Recipients + "|" + Notification.BuildProfileInactivityBody(hit, noMatch, noData)),
            _ => { }, log: log.Add);

        Assert.Equal(0, monitor.RunIfDue());
        Assert.Contains("Eingang Lieferanten ... SMTP down", Assert.Single(log));

        mailDown = false;
        now = now.AddHours(1);
        Assert.Equal(1, monitor.RunIfDue());
        Assert.StartsWith("buchhaltung@example.org|Das Profil „Eingang Lieferanten“ hat seit 45 Tagen", Assert.Single(sent));
        Assert.Equal(now, profile.Status.LastInactivityNotificationTime);
        now = now.AddHours(1);
        Assert.Equal(0, monitor.RunIfDue());
    }
}
