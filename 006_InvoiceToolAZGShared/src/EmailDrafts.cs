using System.Text.Json;
using System.Text.Json.Serialization;
using MimeKit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PrisaRel
{
    /// <summary>
    /// Lokale iDMS-Entwürfe: speichert eine Mail komplett (inkl. PDF) in
    /// &lt;Root&gt;\.iDMS\EaMailDrafts\&lt;Id&gt;.eml + .json.
    /// Weder der normale Mailcache (EaMail) noch das Papierkorb-Verzeichnis (EaMailDeleted)
    /// werden dabei berührt.
    /// </summary>
    public static class EmailDrafts
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { WriteIndented = true, PropertyNameCaseInsensitive = true, Converters = { new JsonStringEnumConverter() } };

        /// <summary>
        /// All draft files live flat in this one folder and are keyed by the draft Id. Only the
        /// extension tells the .eml, .json, .xml and .sently files of one draft apart.
        /// </summary>
        public static string Folder(string root) => Path.Combine(root, ".iDMS", "EaMailDrafts");
        private static string EmlPath(string root, string id) => Path.Combine(Folder(root), id + ".eml");
        private static string JsonPath(string root, string id) => Path.Combine(Folder(root), id + ".json");
        private static string XmlPath(string root, string id) => Path.Combine(Folder(root), id + ".xml");
        private static string SentMarkerPath(string root, string id) => Path.Combine(Folder(root), id + ".sently");

        /// <summary>Speichert Mail + optional die durch Reparatur entstandene prepared.xml.</summary>
        public static void Save(string root, MimeMessage message, EmailDraftInfo info, byte[] xml)
        {
            Directory.CreateDirectory(Folder(root));
            // The .eml is written before the JSON. List only shows a draft whose .eml exists, so a
            // draft becomes visible only once its message is on disk.
            WriteMessage(root, info.Id, message);
            // A null or empty xml writes nothing. An existing .xml from an earlier save stays in
            // place.
            if (xml != null && xml.Length > 0) File.WriteAllBytes(XmlPath(root, info.Id), xml);
            SaveInfo(root, info);
        }

        public static void SaveInfo(string root, EmailDraftInfo info)
        {
            Directory.CreateDirectory(Folder(root));
            string path = JsonPath(root, info.Id);
            // The file is written to .tmp first and then moved over the target, so a reader sees
            // either the old or the new JSON and never a half-written one.
            File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(info, JsonOptions), new UTF8Encoding(false));
            File.Move(path + ".tmp", path, true);
        }

        /// <summary>Schreibt die bearbeitete Mail ab der Stufe „Geprüft" zurück in den Entwurf.</summary>
        public static void SaveMessage(string root, EmailDraftInfo info, MimeMessage message)
        {
            WriteMessage(root, info.Id, message);
            // Only To addresses go into info.To, joined with "; ". Cc and Bcc are not reflected
            // here.
            info.To = string.Join("; ", message.To.Mailboxes.Select(mailbox => mailbox.Address));
            info.Subject = message.Subject ?? string.Empty;
            SaveInfo(root, info);
        }

        private static void WriteMessage(string root, string id, MimeMessage message)
        {
            string emlPath = EmlPath(root, id);
            using (FileStream stream = File.Create(emlPath + ".tmp")) message.WriteTo(stream);
            File.Move(emlPath + ".tmp", emlPath, true);
        }

        /// <summary>Alle noch vorhandenen (nicht gelöschten) Entwürfe, neueste zuerst.</summary>
        public static List<EmailDraftInfo> List(string root)
        {
            var result = new List<EmailDraftInfo>();
            string folder = Folder(root);
            if (!Directory.Exists(folder)) return result;
            // Drafts with a .sently marker are removed before listing, so they never show up
            // again.
            CleanupSent(root); // Leichen halb fertig gesendeter Entwürfe wegräumen
            foreach (string file in Directory.GetFiles(folder, "*.json"))
                try
                {
                    EmailDraftInfo draft = JsonSerializer.Deserialize<EmailDraftInfo>(File.ReadAllText(file), JsonOptions);
                    if (draft != null && File.Exists(EmlPath(root, draft.Id)) && !File.Exists(SentMarkerPath(root, draft.Id)))
                        result.Add(draft);
                }
                catch { }
            return result.OrderByDescending(draft => draft.CreatedAt).ToList();
        }

        public static int Count(string root)
        {
            string folder = Folder(root);
            if (!Directory.Exists(folder)) return 0;
            // This counts JSON files without a marker only. Unlike List, it does not parse them or
            // check for the .eml, so it can be higher than List(root).Count.
            return Directory.GetFiles(folder, "*.json").Count(file => !File.Exists(Path.ChangeExtension(file, ".sently")));
        }

        private static void CleanupSent(string root)
        {
            try
            {
                foreach (string marker in Directory.GetFiles(Folder(root), "*.sently"))
                {
                    string id = Path.GetFileNameWithoutExtension(marker);
                    try
                    {
                        foreach (string file in new[] { EmlPath(root, id), JsonPath(root, id), XmlPath(root, id) })
                            if (File.Exists(file)) File.Delete(file);
                        // The marker is deleted last. If any file deletion throws, the marker
                        // stays and the next cleanup retries.
                        File.Delete(marker);
                    }
                    catch { }
                }
            }
            catch { }
        }

        public static MimeMessage LoadMessage(string root, EmailDraftInfo info) => MimeMessage.Load(EmlPath(root, info.Id));

        public static byte[] LoadXml(string root, EmailDraftInfo info)
        {
            string path = XmlPath(root, info.Id);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public static void Delete(string root, EmailDraftInfo info)
        {
            foreach (string file in new[] { EmlPath(root, info.Id), JsonPath(root, info.Id), XmlPath(root, info.Id) })
                if (File.Exists(file)) File.Delete(file);
        }

        /// <summary>Versendet einen Entwurf. Bei Erfolg wird er gelöscht (zurück bleibt nur der Versendet-Eintrag).</summary>
        public static bool Send(string root, EmailDraftInfo info, MailSettings settings, out string error)
        {
            error = string.Empty;
            // Bereits gesendet (Markerfile noch da, Entwurf bloss nicht mehr weggeräumt) -> Leiche wegräumen, SMTP aussparen.
            if (File.Exists(SentMarkerPath(root, info.Id)))
            {
                CleanupSent(root);
                return true;
            }
            try
            {
                MimeMessage message = LoadMessage(root, info);
                // Drafts without any To, Cc or Bcc recipient are rejected before From is touched.
                if (message.To.Count + message.Cc.Count + message.Bcc.Count == 0) { error = "Der Entwurf enthält keinen Empfänger."; return false; }
                message.From.Clear();
                message.From.Add(MailSender.Sender(settings)); // immer Absender des jetzigen Postfachs (bei alten Entwuerfen gespeicherte ungueltige Adresse ueberschreiben)
                MailSender.Send(root, settings, message);
                // The send has already succeeded here, so a failed delete must not report an
                // error. The marker written below hides the draft instead, and only its existence
                // matters, not the timestamp inside.
                try { FileLockRetry.Run(() => Delete(root, info)); }
                // Nicht loeschbar (Watcher haengt an der Datei oder die lokale Datei liegt nicht in dieser App) -> Entwurf ausblenden statt doppelt zu senden; List() raeumt spaeter auf.
                catch { try { File.WriteAllText(SentMarkerPath(root, info.Id), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")); } catch { } } return true;
            }
            catch (Exception ex) { error = (ex.InnerException ?? ex).Message; return false; }
        }

        /// <summary>Dateiname + Größe der Anhänge im Mailtext (aktueller Zustand = aus dem Entwurf).</summary>
        public static List<(string Name, long Size)> Attachments(MimeMessage message)
            => message.Attachments.OfType<MimePart>().Select(part => (part.FileName ?? "attachment", part.Content?.Stream?.Length ?? 0)).ToList();

        /// <summary>Schreibt den Anhang „index" in den Zielordner; liefert den vollen Pfad.</summary>
        public static string ExtractAttachment(MimeMessage message, int index, string targetFolder)
        {
            List<MimePart> list = message.Attachments.OfType<MimePart>().ToList();
            // An index outside the attachment list returns null instead of throwing.
            if (index < 0 || index >= list.Count) return null;
            Directory.CreateDirectory(targetFolder);
            MimePart part = list[index];
            // File.Create overwrites an existing file with the same sanitized name in the target
            // folder.
            string path = Path.Combine(targetFolder, Placeholders.SanitizeFileName(part.FileName ?? "attachment"));
            using (FileStream stream = File.Create(path)) part.Content?.DecodeTo(stream);
            return path;
        }
    }
}
