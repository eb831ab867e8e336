namespace MelroLia {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die ".ResX"-Datei und führen dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    public partial class SharedGlobalStrings {
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Diese E-Rechnung hat nicht die Struktur eines Dokuments des Typs ORDER oder ORDERX ähnelt.
        /// </summary>
        internal static string KeineOrderStruktur() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398625), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Der HTTP-POST-Wert des Parameters &quot;{0}&quot; darf nicht &quot;null&quot; sein. ähnelt.
        /// </summary>
        internal static string HttpPostParameterNull() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398663), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die PDF stellt nicht gültige Daten für eine Rechnung bereit. ähnelt.
        /// </summary>
        internal static string PdfKeineGueltigenRechnungsdaten() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398695), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Invoice.Currency wird auch in Invoice.Amount.Currency anzugeben, wenn Invoice.Amount.Currency festgelegt ist, muss der Währungscode mit Invoice.Currency ähnelt.
        /// </summary>
        internal static string WaehrungAbweichend() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398726), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die UBL-Daten enthält, aber die Eigenschaft Invoice.Profile ist nicht auf den Wert eines zulässigen Profils für UBL festgelegt ähnelt.
        /// </summary>
        internal static string UblProfilUngueltig() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398757), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Maximale Länge ist {0}. ähnelt.
        /// </summary>
        internal static string MaximaleLaenge() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398789), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Der Wert ist nicht gültig für Währung ähnelt.
        /// </summary>
        internal static string WertUngueltigFuerWaehrung() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398815), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die All converted XRechnung files processed! ähnelt.
        /// </summary>
        internal static string AlleKonvertiertenDateienVerarbeitet() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398341), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Der HTTP-Inhaltstyp &quot;{0}&quot; wird nicht unterstützt. ähnelt.
        /// </summary>
        internal static string HttpInhaltstypNichtUnterstuetzt() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398385), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zugriff auf Pfad &apos;{0}&apos; war ungültig. ähnelt.
        /// </summary>
        internal static string PfadzugriffUngueltig() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398436), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Datum ähnelt.
        /// </summary>
        internal static string Datum() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398474), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Generische E-Rechnungsdatei zur Verarbeitung erkannt ähnelt.
        /// </summary>
        internal static string GenerischeERechnungErkannt() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398505), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Hinzufügen ähnelt.
        /// </summary>
        internal static string Hinzufuegen() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398544), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Auswählen ähnelt.
        /// </summary>
        internal static string Auswaehlen() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398577), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Eigene:  ähnelt.
        /// </summary>
        internal static string Eigene() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760399117), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cloud safe ähnelt.
        /// </summary>
        internal static string CloudSafe() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760399151), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die .XML ähnelt.
        /// </summary>
        internal static string EndungXml() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760399182), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die .PDF ähnelt.
        /// </summary>
        internal static string EndungPdf() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760399212), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kann nicht gegen &apos;{0}&apos; – Validierung durchgeführt werden. ähnelt.
        /// </summary>
        internal static string ValidierungNichtMoeglich() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760399250), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Der Wert &apos;{0}&apos; ist kein gültiger Wert für Typ &apos;{1}&apos;. ähnelt.
        /// </summary>
        internal static string WertUngueltigFuerTyp() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760399273), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Überprüfen ähnelt.
        /// </summary>
        internal static string Ueberpruefen() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760399314), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die EN 16931-Validator ähnelt.
        /// </summary>
        internal static string En16931Validator() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760399333), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ZUGFeRD-Validator ähnelt.
        /// </summary>
        internal static string ZugferdValidator() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760399352), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehler können nicht in Datei {0} geschrieben werden. ähnelt.
        /// </summary>
        internal static string FehlerDateiSchreibenFehlgeschlagen() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760339776), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehler können nicht zu Dateiprotokoll {0} hinzugefügt werden. ähnelt.
        /// </summary>
        internal static string FehlerProtokollHinzufuegenFehlgeschlagen() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760339826), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die E-Mail-Adresse ähnelt.
        /// </summary>
        internal static string EMailAdresse() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760339598), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die E-Rechnung hat eine ungültige Struktur ähnelt.
        /// </summary>
        internal static string ERechnungUngueltigeStruktur() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760339632), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehler ähnelt.
        /// </summary>
        internal static string Fehler() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760352483), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ungültiger Dateipfad angegeben nach Ausgabe as: &apos;&quot;prompt&quot;&apos; ähnelt.
        /// </summary>
        internal static string UngueltigerAusgabepfad() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760353025), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dateiname ähnelt.
        /// </summary>
        internal static string Dateiname() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760353066), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Datei nicht interpretiert werden kann als ein XRechnung (UBL oder UN/CEFACT CII) ähnelt.
        /// </summary>
        internal static string DateiKeineXRechnung() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760339865), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dateipfad ähnelt.
        /// </summary>
        internal static string Dateipfad() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760350677), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Datei ähnelt.
        /// </summary>
        internal static string Datei() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760339520), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Datum ähnelt.
        /// </summary>
        internal static string DatumFeld() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760353373), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Verzeichnispfad ähnelt.
        /// </summary>
        internal static string Verzeichnispfad() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760353583), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Prüfsumme ähnelt.
        /// </summary>
        internal static string Pruefsumme() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760353784), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Typ ähnelt.
        /// </summary>
        internal static string Typ() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760353684), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Status ähnelt.
        /// </summary>
        internal static string Status() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760353739), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zielspeicher ähnelt.
        /// </summary>
        internal static string Zielspeicher() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760339083), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Quelle ähnelt.
        /// </summary>
        internal static string Quelle() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760339118), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Verzeichnis stellt keine gültige Liste von XRechnung-Dateien dar (UBL oder UN/CEFACT CII) ähnelt.
        /// </summary>
        internal static string VerzeichnisKeineXRechnungen() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760339714), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Das Format des Geldbeträge ist nicht gültig ähnelt.
        /// </summary>
        internal static string GeldbetragFormatUngueltig() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760339747), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Der Wert ist nicht gültig für Ressource ähnelt.
        /// </summary>
        internal static string WertUngueltigFuerRessource() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398874), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Warnung ähnelt.
        /// </summary>
        internal static string Warnung() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398899), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Der Wert des HTTP-POST-Parameters &quot;{0}&quot; darf keine leere Zeichenfolge sein. ähnelt.
        /// </summary>
        internal static string HttpPostParameterLeer() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398922), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die UBL 2.1 ähnelt.
        /// </summary>
        internal static string Ubl21() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398950), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die UN-CEFACT CII ähnelt.
        /// </summary>
        internal static string UnCefactCii() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398972), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Validierungsdetails werden angezeigt, wenn die Validierung ungültig ergibt (&apos;&quot;yes&quot;&apos; or &apos;&quot;no&quot;&apos;) ähnelt.
        /// </summary>
        internal static string ValidierungsdetailsAnzeigen() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760399003), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Validieren ähnelt.
        /// </summary>
        internal static string Validieren() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760399023), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die Profil-ID &quot;{0}&quot; ist im aktuell angegebenen &quot;{1}&quot; nicht enthalten. ähnelt.
        /// </summary>
        internal static string ProfilIdNichtEnthalten() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760399041), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Das XML-Attribut {0} des {1} (UBL/CII) Elements ist leer. ähnelt.
        /// </summary>
        internal static string XmlAttributLeer() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760399072), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Der Wert ist ungültig für das Feld {0} des Typs {1} (UBL/CII). ähnelt.
        /// </summary>
        internal static string WertUngueltigFuerFeld() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760399097), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Schreiben ähnelt.
        /// </summary>
        internal static string Schreiben() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395540), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die erkannten Dateien wurden erfolgreich in Ausgabeverzeichnis kopiert ähnelt.
        /// </summary>
        internal static string DateienKopiert() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395571), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Alle Dateien ähnelt.
        /// </summary>
        internal static string AlleDateien() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395596), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die XML wurde erfolgreich erstellt ähnelt.
        /// </summary>
        internal static string XmlErstellt() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395612), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die PDF/A-3B: The embedded file must not be encrypted ähnelt.
        /// </summary>
        internal static string PdfA3bAnhangVerschluesselt() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395649), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die E-Mail wurde erfolgreich gesendet ähnelt.
        /// </summary>
        internal static string EMailGesendet() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395676), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aktivieren ähnelt.
        /// </summary>
        internal static string Aktivieren() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395689), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die
        ///Die ERechnung kann nicht validiert werden.
        ///Ursache: Validierung im Profil &quot;{0}&quot; (QName {1}) nicht auf gültige documentYp im Kontext von {2} kann nicht verwendet werden &quot;{3}&quot;; ist &quot;header-content-profile&quot; signifikant? ähnelt.
        /// </summary>
        internal static string ValidierungProfilFehler() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395708), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Der Ausgabedokumententyp ist MOD für einen MOD-Auftrag, XML_DISC nur für Rabatte und ORDERX für den Rest. ähnelt.
        /// </summary>
        internal static string AusgabedokumententypHinweis() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395741), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die PDF enthält keinen XML-Anhang nach Factur-X/ZUGFeRD ähnelt.
        /// </summary>
        internal static string PdfOhneXmlAnhang() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395774), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die HTTP-Posting-Parameter &quot;{0}&quot; konnte nicht gebunden werden. ähnelt.
        /// </summary>
        internal static string HttpPostParameterNichtGebunden() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395278), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Der {1} fehlt die zwingende Attributstyp-XSI als &quot;{0}&quot;. ähnelt.
        /// </summary>
        internal static string XsiTypFehlt() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395302), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die falscher Typ ähnelt.
        /// </summary>
        internal static string FalscherTyp() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395320), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die maximale Länge des Elements {0} des Typs {1} wurde überschritten ähnelt.
        /// </summary>
        internal static string MaximaleLaengeUeberschritten() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395341), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zahl ähnelt.
        /// </summary>
        internal static string Zahl() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395356), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die Lizenz ist nicht mehr gültig ähnelt.
        /// </summary>
        public static string LizenzNichtMehrGueltig {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395375), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die Lizenz ist nicht gültig, die Verarbeitung wird angehalten. ähnelt.
        /// </summary>
        public static string LizenzUngueltigVerarbeitungAngehalten {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395400), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Extrahierte XML-Datei ähnelt.
        /// </summary>
        public static string ProfilTeilExtrahierteXML {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395444), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die PDF-Datei ähnelt.
        /// </summary>
        public static string ProfilTeilPDFDatei {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395479), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die XML-Datei ähnelt.
        /// </summary>
        public static string ProfilTeilXMLDatei {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395500), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sie müssen das Kontrollkästchen &quot;{0}&quot; aktivieren, um eine Lizenz zu erwerben und zu akzeptieren! ähnelt.
        /// </summary>
        internal static string LizenzKontrollkaestchenAktivieren() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396037), dje_zVXSZNXNT7YBFN3A_ejd);
        }
    }
}
