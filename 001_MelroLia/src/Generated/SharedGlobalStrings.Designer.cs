namespace MelroLia {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Nachschlagen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder
    // automatisch generiert. Zum Hinzufügen oder Entfernen strukturierter Member wurde 
    // die ResGen-Anwendung neu zu starten (möglicherweise mit der -str-Option) oder die Datei erneut aus Ihrem VS-Projekt 
    // generieren.
    public partial class SharedGlobalStrings {
        
        internal static string t_AgbtFromPlanner() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322454), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_AgbtFromPort() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322473), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_AgbtMakeOutOfferings() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322500), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_AgbtReformField() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760341786), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_AgbtSummenSetzen() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322531), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_AngeboteRaten() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322559), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Angebot_bearbeitet_() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322069), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Anrede__Brief_() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322103), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Anz() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322120), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Anzahl() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322146), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Auftrag_angelegt() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322164), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Auftr_Art() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322184), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Auftr_Nr() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322211), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Ausgabe() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322232), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Ausgabebeleg() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322271), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Ausgabetag() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322288), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Ausztg() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322825), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Ausztgnr() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322855), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Ausztgseitenvon() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322873), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Auszug() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322897), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_auszugsdatum() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322927), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Avanz() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322950), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_backup() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322965), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_bank() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322982), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_bearb() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323002), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Bearbeiter() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323013), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_bearbeitet_am() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323045), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_bearbeitet_unter_dem_Namen() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323067), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_BereitsEnthaltenIn() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322586), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Betrag() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322616), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Betreff() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322634), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_blz() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322653), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Branch() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322678), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Branche() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322690), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_BrsDurchid() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322700), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_BrsDurchTxt() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322718), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Brsl_BetragDM() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322728), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Brsl_datum() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322746), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_bsr() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322756), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_bsrart() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322774), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_bsrszerlegung() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322784), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_bsrvgl() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322802), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Buch_datum() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760322812), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Buchtxt() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323342), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Buch_Vorf() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323352), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_DarinEnthaltenIn() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323370), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Datum() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323380), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_datum_und_uhrzeit_der_Einspielung() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323398), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_datum_und_uhrzeit_der_Speicherung() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323408), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Datum_Stand() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323426), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_Differenzen() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323436), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_dispolager() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323454), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_dipomengen() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323464), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_dipomengenvksplitten() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323482), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_dispowert() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323495), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_disposplitten() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323504), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_diposplittenfm() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323517), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_disposplittenvk() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323534), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_dispwaehrung() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323547), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_dispowaehrungfm() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323556), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_dispogebuehr() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323569), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_dm_betrag() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323074), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_DMBrutto() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323087), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_DmGeschaeftsBetrag() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323097), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_DmLastschriftBetrag() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323114), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_DMNetto() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323124), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_DmOriginalBetrag() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323137), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_DmRueckBetrag() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323162), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_DmSollBetrag() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323171), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_dmtransbetragmwst() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323185), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_durchsuchen() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323202), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_e_Mail_Adresse() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323220), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_e_Mail_Adresse_des_Empfaengers() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760323282), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_einlieferung() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760401693), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_einspielung() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760401748), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string t_EntsorgungDm() {
            return ResourceManager.GetString(StringDecryptor.Decrypt(1760401762), dje_zVXSZNXNT7YBFN3A_ejd);
        }
    }
}
