using System;
using System.Threading; // Thread.Sleep
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace MelroLia
{
    /// <summary>
    /// Liest und schreibt Objekte als JSON-Dateien. Save() serialisiert in eine Temp-Datei neben dem
    /// Ziel, prueft sie per Lese-Verifikation und verschiebt sie dann auf den Ziel-Pfad; vorher wird
    /// eine Sicherungskopie der bisherigen Datei angelegt. Load() faellt bei Fehlern auf diese Kopie zurueck.
    /// </summary>
    public class Serializer
    {
        private string _filePath;

        /// <summary>
        /// Hands over a full qualified file path to a serializer instance.
        /// </summary>
        public Serializer(string fullPath)
        {
            _filePath = fullPath;
            try { System.IO.Directory.CreateDirectory(AppData.GetAppDataDirectory()); } catch { }
        }


        // Zentrale JSON-Serialisierungsoptionen: Enums als lesbare Strings, Datumswerte in UTC.
        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            Converters = new System.Collections.Generic.List<JsonConverter> { new StringEnumConverter() },
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        };


        /// <summary>
        /// Deserializes a JSON file to an object. Falls back to the backup copy if the file cannot be read.
        /// </summary>
        /// <typeparam name="T">Type of object to create.</typeparam>
        /// <param name="jsonObject">Instance of object to create.</param>
        /// <returns>TRUE, if loading was successful, otherwise FALSE.</returns>
        public bool Load<T>(out T jsonObject) where T : class
        {
            jsonObject = default;
            bool isLoaded = false;
            int count = 0;
            if (System.IO.File.Exists(_filePath))
            {
                FileHelper.WaitUntilFileIsAvailable(_filePath, out bool isAvailable, 10, 0);
                if (isAvailable)
                    do
                    {
                        count++;
                        isLoaded = TryReadObject(_filePath, throwOnError: false, out jsonObject);
                        if (!isLoaded)
                            Thread.Sleep(100);
                    }
                    while (!isLoaded && count <= 10);
            }

            // Bei Fehlschlag erneut lesen und Fehler protokollieren
            if (!isLoaded)
                isLoaded = TryReadObject(_filePath, throwOnError: true, out jsonObject);

            // Im Notfall die Sicherungskopie lesen
            if (!isLoaded)
                TryReadObject(GetBackupPath(), throwOnError: true, out jsonObject);

            return (jsonObject is not null);
        }


        /// <summary>
        /// Liest eine Datei und deserialisiert sie als JSON, sofern ihr Inhalt eine der erkannten Formen hat.
        /// Fehler werden nur protokolliert, wenn throwOnError gesetzt ist.
        /// </summary>
        private bool TryReadObject<T>(string filePath, bool throwOnError, out T jsonObject) where T : class
        {
            jsonObject = default;
            try
            {
                if (System.IO.File.Exists(filePath))
                {
                    string raw = System.IO.File.ReadAllText(filePath, System.Text.Encoding.UTF8).Trim();
                    if (string.IsNullOrWhiteSpace(raw))
                        return false;

                    bool isObject = raw.StartsWith("{") && raw.EndsWith("}");
                    bool isOther = raw.StartsWith("<") && raw.EndsWith(">");
                    if (isObject | isOther)
                        jsonObject = JsonConvert.DeserializeObject<T>(raw, JsonSettings);
                }
            }
            catch (Exception ex)
            {
                jsonObject = default;
                if (throwOnError && typeof(T) != typeof(ErrorLog))
                    ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
            }
            return (jsonObject is not null);
        }


        /// <summary>
        /// Version of Save that allows to react on an error while saving the file.
        /// </summary>
        /// <typeparam name="T">Type of object to serialize.</typeparam>
        /// <param name="objectToSerialize">Instance of object to serialize.</param>
        /// <param name="errorMessage">Message indicating an error when serializing.</param>
        /// <returns>TRUE if saving was successful, otherwise FALSE.</returns>
        public bool TrySave<T>(T objectToSerialize, out string errorMessage) where T : class
        {
            errorMessage = string.Empty;
            try
            {
                if (Save(objectToSerialize, out errorMessage))
                    return true;
                else
                {
                    if (string.IsNullOrEmpty(errorMessage))
                        errorMessage = "Failed to write file - File could not be written to " + _filePath;
                }
                return false;
            }
            catch (Exception ex)
            {
                errorMessage = (ex.InnerException ?? ex).Message;
                return false;
            }
        }


        /// <summary>
        /// Immediately serializes object. Use this if you already have encapsulated individual serializer with correct
        /// filename as constructor value.
        /// </summary>
        /// <typeparam name="T">Type of object to serialize.</typeparam>
        /// <param name="objectToSerialize">Object to serialize.</param>
        public void Save<T>(T objectToSerialize) where T : class
        {
            Save(objectToSerialize, out _);
        }


        /// <summary>
        /// Serialisiert als JSON in eine Temp-Datei, verifiziert sie per Rueckleseprobe und ersetzt dann
        /// die Zieldatei. Vorher wird eine Sicherungskopie der bestehenden Datei angelegt.
        /// </summary>
        /// <typeparam name="T">Type of object to serialize.</typeparam>
        /// <param name="objectToSerialize">Instance of object to serialize.</param>
        /// <param name="lastError">Message indicating an error when serializing.</param>
        /// <returns>TRUE, if saving was successful, otherwise FALSE.</returns>
        public bool Save<T>(T objectToSerialize, out string lastError) where T : class
        {
            lastError = string.Empty;
            string backupPath = GetBackupPath();

            // Sicherungskopie der bisherigen Datei anlegen.
            try
            {
                if (System.IO.File.Exists(_filePath))
                    if (LooksLikeSerializedFile(_filePath))
                        System.IO.File.Copy(_filePath, backupPath, true);
            }
            catch (Exception ex)
            {
                if (!_filePath.Contains("-log"))
                    ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
            }

            bool isSaved = false;
            string jsonString = JsonConvert.SerializeObject(objectToSerialize, Formatting.Indented, JsonSettings);
            byte[] newContent = System.Text.Encoding.UTF8.GetBytes(jsonString);

            // Vollstaendig serialisierte Form zuerst in eine Temp-Datei im selben Verzeichnis schreiben,
            // verifizieren, dann Move/overwrite auf das Ziel.
            string tempPath = FileHelper.GetTempPathBeside(_filePath);
            try
            {
                int count = 0;
                do
                {
                    try
                    {
                        count++;
                        using (var fs = new System.IO.FileStream(tempPath, System.IO.FileMode.Create))
                        {
                            fs.Write(newContent, 0, newContent.Length);
                            fs.Flush(true);
                        }
                        // Verifiziere, dass die Temp-Datei lesbar und parsebar ist.
                        if (!TryReadObject(tempPath, throwOnError: false, out T writtenObject))
                        {
                            lastError = "Save verification: temp file is not readable/parseable: " + tempPath;
                            Thread.Sleep(10 + count * 10);
                            continue;
                        }
                        System.IO.File.Move(tempPath, _filePath, true);
                        isSaved = true;
                        lastError = string.Empty;
                    }
                    catch (Exception ex)
                    {
                        lastError = (ex.InnerException ?? ex).Message;
                        if (count > 20)
                        {
                            if (!_filePath.Contains("-log"))
                                ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
                            break; // aussteigen
                        }
                        Thread.Sleep(10 + count * 10);
                    }
                }
                while (!isSaved && count <= 20);
            }
            catch (Exception ex)
            {
                lastError = (ex.InnerException ?? ex).Message;
                if (!_filePath.Contains("-log"))
                    ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
            }
            finally
            {
                // Temp-Datei entfernen (best-effort).
                try
                {
                    if (System.IO.File.Exists(tempPath))
                        System.IO.File.Delete(tempPath);
                }
                catch { }
            }

            return isSaved;
        }


        /// <summary>
        /// Creates a deep copy of an object by serializing it to JSON and deserializing it again.
        /// </summary>
        /// <typeparam name="T">Type of object to serialize.</typeparam>
        /// <param name="objectToSerialize">Instance of object to serialize.</param>
        /// <returns>Copy of object.</returns>
        public static T GetObjectCopy<T>(T objectToSerialize) where T : class
        {
            return JsonConvert.DeserializeObject<T>(
                JsonConvert.SerializeObject(objectToSerialize, Formatting.Indented, JsonSettings), JsonSettings);
        }


        /// <summary>
        /// Provides the current object serialized to JSON as a string.
        /// </summary>
        /// <param name="objectToSerialize">Instance of object to serialize.</param>
        /// <returns>JSON string.</returns>
        public static string GetAsJSON(object objectToSerialize)
        {
            return JsonConvert.SerializeObject(objectToSerialize, Formatting.Indented, JsonSettings);
        }


        // Does an existing file already carry one of the recognized serialized forms?
        private static bool LooksLikeSerializedFile(string filePath)
        {
            try
            {
                string raw = System.IO.File.ReadAllText(filePath, System.Text.Encoding.UTF8).Trim();
                if (string.IsNullOrWhiteSpace(raw))
                    return false; // freshly created empty file -> do not overwrite the old backup with it
                return (raw.StartsWith("{") && raw.EndsWith("}")) || (raw.StartsWith("<") && raw.EndsWith(">"));
            }
            catch
            {
                return false;
            }
        }


        private string GetBackupPath()
        {
            string folder = System.IO.Path.GetDirectoryName(_filePath);
            string file = System.IO.Path.GetFileName(_filePath);
            return System.IO.Path.Combine(folder, ".partialxamlbk--" + file);
        }

    }
}
