namespace MelroLia {
    public partial class SharedGlobalStrings {
        
        internal static string CopyReady_Ok() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319120), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string CopyReady_DownloadOnly() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319160), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string copyReadyLogNameOrdnerUndTempServer() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319205), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenUnterbrochen() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315661), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenUnterbrochenZugriffsproblem() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315710), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendet() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315739), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetAnhanderes() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315762), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetXMLIndexungenKorrigiert() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315772), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetManuelleDokumenteSindNichtTiffZip() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315792), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetManuelleDokumenteSindZuDuenn() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315814), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetEsIstEinFehlerAufgetreten() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315829), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetNachbereitungsprogrammEinerFehler() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315855), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetNachbereitungsprogrammAllgemeinerFehler() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315878), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetManuelleDokumenteWurdenNichtUebernommen() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315891), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetIndexungsDateiDarfNichtLeerSein() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315410), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetDieCBDatenSind0() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315443), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetKeinBearbeitungsprogramm() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315481), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetUnbekannterTrenner() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315515), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetManuelleDokumenteSindNGA() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315532), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularCBPruefdaten_CBNuetzliche() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315559), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularCBPruefdaten_CBNichtExistierende() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315583), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularCBPruefdaten_CBAlte() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315610), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularCBPruefdaten_Fehlerhafte() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315634), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularCBPruefdaet_Unbekannter() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316180), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularCBPruefdaten_Unvollstaendige() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316219), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularCBPruefdaten_Zu_viele() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316241), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularCBPruefdaten_Anzahl_der_CB_() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316282), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularCBPruefdaten_Anzahl_der_Dokumente() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316310), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularCBPruefdaten_Seiten_ohne_Index() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316328), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularCBPruefdaten_CB_ohne_Dokumente() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316351), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularCBPruefdaten_Seiten_mit_NGA() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316369), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularCBPruefdaten_NGA_vs_Index() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316393), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularCBPruefdaten_Falsche_Verschiebungen() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315907), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularCBPruefdaten_Trenner_ohne_eine_Seite() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315921), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_CBNuetzliche() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315942), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_CBNichtExistierende() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315962), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_CBAlte() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760315998), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_Fehlerhafte() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316032), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_Doppelte() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316082), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_Nuzliche_CB() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316116), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_Nichtvorhandene_CB() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316157), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_Alte_CB() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316684), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_Fehlerhafte_CB() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316718), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_Doppelte_CB() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316743), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_Unvollstaendige() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316766), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_zuviele() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316792), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_AnzahlderCBDokumente() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316819), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_AnzahDerIndexSeiten() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316849), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_SeitenOhneIndex() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316869), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_CBOhneDokument() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316886), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_SeitenmitNGA() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316902), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_NGAvsIndex() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316421), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_TrennerOhneEineSeite() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316456), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetKeineDokumenteVorhanden() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316486), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetManuelleDokumenteAnScannerUebergeben() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316520), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetIndexerProgrammiertWurdeNichtInititalisiertPkgFileNameIsEmpty() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316544), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetXSDNichtInitialisiertValidateManualXSD() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316586), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetFehlerBeiSeitenzaehlungXMLDatei() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316617), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetEsWurdenDokumenteEntferntAberKeineIndexaenderungen() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316663), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetProtokoll_der_Unstimmigkeiten() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760317212), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetDieManuellenDokumenteBefindenSichMomentanAufAnderemComputer() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760317259), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string manuellBearbeitenBeendetManuellBearbeitungUnterbrochenDieGelesenenSeitenstimmenNichtMitDenIndexangabenUeberein() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760317300), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_LetzeSeiteDerXMLIndexDateientsprichtNichtDenGelesenTiffimageSeitenzahl() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760317351), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_MoeglicheUrsache1EbenenfehlerWeiseUeberallEbene2Hin_ManuellBearbeitungsProgramm() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760317397), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FormularKonsistenzpruefung_MoeglicheUrsache2DasSplittingProgrammErstelltInkorrekteRotationInDenXmlFile() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760317437), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Zusatzmeldung1() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760316962), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Zusatzmeldung2() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760317000), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Zusatzmeldung3() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760317025), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Zusatzmeldung4() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760317062), dje_zVXSZNXNT7YBFN3A_ejd);
        }
    }
}
