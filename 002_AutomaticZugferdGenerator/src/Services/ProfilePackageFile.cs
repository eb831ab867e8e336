using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using PrisaRel;

namespace AutomaticZugferdGenerator.Services;

/// <summary>
/// The file of a profile package (PrisaRel.ProfilePackage): one ZIP with manifest.json, profile.json and the files of the
/// profile's sample folder under samples/ (sample PDFs, confirmations, extraction rules).
/// </summary>
public sealed class ProfilePackageFile
{
    private const string ManifestEntry = "manifest.json";
    private const string ProfileEntry = "profile.json";
    private const string SamplesPrefix = "samples/";

    private readonly string _zipPath;

    private ProfilePackageFile(string zipPath, ProfilePackageManifest manifest, ProcessingProfile profile)
    {
        _zipPath = zipPath;
        Manifest = manifest;
        Profile = profile;
    }

    public ProfilePackageManifest Manifest { get; }
    public ProcessingProfile Profile { get; }

    /// <summary>Writes the profile and its sample folder to a package.</summary>
    public static void Write(ProcessingProfile profile, string zipPath)
    {
        var profileJson = profile.ToJson();
        var manifest = new ProfilePackageManifest
        {
            ProfileName = profile.Name,
            ProfileHash = Hash(Encoding.UTF8.GetBytes(profileJson)),
            ConfirmedCount = profile.ConfirmedSampleCount(),
        };
        var samples = !string.IsNullOrWhiteSpace(profile.SampleFolder) && Directory.Exists(profile.SampleFolder)
            ? Directory.GetFiles(profile.SampleFolder, "*", SearchOption.AllDirectories)
            : Array.Empty<string>();
        if (File.Exists(zipPath)) File.Delete(zipPath);
        using var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create);
        foreach (var file in samples)
        {
            var name = Path.GetRelativePath(profile.SampleFolder, file).Replace('\\', '/');
            manifest.SampleHashes[name] = Hash(File.ReadAllBytes(file));
            if (name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) && !name.Contains('/')) manifest.SampleCount++;
            zip.CreateEntryFromFile(file, SamplesPrefix + name);
        }
        WriteText(zip, ProfileEntry, profileJson);
        WriteText(zip, ManifestEntry, JsonSerializer.Serialize(manifest, new JsonSerializerOptions { WriteIndented = true }));
    }

    /// <summary>Reads a package and checks the hashes of its parts.</summary>
    public static ProfilePackageFile Read(string zipPath)
    {
        using var zip = ZipFile.OpenRead(zipPath);
        var manifest = JsonSerializer.Deserialize<ProfilePackageManifest>(ReadText(zip, ManifestEntry))
                       ?? throw new InvalidDataException(ManifestEntry);
        var profileJson = ReadText(zip, ProfileEntry);
        if (manifest.ProfileHash.Length > 0 && Hash(Encoding.UTF8.GetBytes(profileJson)) != manifest.ProfileHash)
            throw new InvalidDataException(ProfileEntry + ": hash mismatch");
        foreach (var (name, hash) in manifest.SampleHashes)
        {
            var entry = zip.GetEntry(SamplesPrefix + name) ?? throw new InvalidDataException(name + ": missing");
            using var s = entry.Open();
            if (Convert.ToHexString(SHA256.HashData(s)) != hash) throw new InvalidDataException(name + ": hash mismatch");
        }
        return new ProfilePackageFile(zipPath, manifest, ProcessingProfile.FromJson(profileJson));
    }

    /// <summary>Unpacks the samples into the chosen folder and returns the profile set up with the install options.</summary>
    public ProcessingProfile Install(ProfilePackageInstall o)
    {
        Directory.CreateDirectory(o.SampleFolder);
        using (var zip = ZipFile.OpenRead(_zipPath))
        {
            var root = Path.GetFullPath(o.SampleFolder);
            if (!Path.EndsInDirectorySeparator(root)) root += Path.DirectorySeparatorChar;
            foreach (var entry in zip.Entries.Where(e => e.FullName.StartsWith(SamplesPrefix) && e.Name.Length > 0))
            {
                var target = Path.GetFullPath(Path.Combine(root, entry.FullName[SamplesPrefix.Length..]));
                if (!target.StartsWith(root, StringComparison.Ordinal)) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(target)!);
                entry.ExtractToFile(target, overwrite: true);
            }
        }
        var profile = Profile.Clone();
        profile.Id = Guid.NewGuid().ToString();
        profile.Name = o.Name.Trim();
        profile.InputFolder = o.InputFolder.Trim();
        profile.OutputFolder = o.OutputFolder.Trim();
        profile.ErrorFolder = profile.ReviewFolder = profile.ProcessedFolder = string.Empty;
        profile.SampleFolder = o.SampleFolder.Trim();
        profile.TrainingCount = o.TrainingInvoices;
        profile.CreationTime = DateTime.Now;
        profile.Locked = false;
        profile.LockReason = string.Empty;
        return profile;
    }

    private static string Hash(byte[] data) => Convert.ToHexString(SHA256.HashData(data));

    private static void WriteText(ZipArchive zip, string name, string text)
    {
        using var w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false));
        w.Write(text);
    }

    private static string ReadText(ZipArchive zip, string name)
    {
        var entry = zip.GetEntry(name) ?? throw new InvalidDataException(name + ": missing");
        using var r = new StreamReader(entry.Open(), Encoding.UTF8);
        return r.ReadToEnd();
    }
}
