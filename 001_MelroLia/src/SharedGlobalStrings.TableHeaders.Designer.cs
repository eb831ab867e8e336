namespace MelroLia {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    public partial class SharedGlobalStrings {
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Beträge überschrift ähnelt.
        /// </summary>
        internal static string AmountsHeader() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327114), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Beträge w77 ähnelt.
        /// </summary>
        internal static string AmountsW77() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327120), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Beträge s77 ähnelt.
        /// </summary>
        internal static string AmountsS77() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327129), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Positionen überschrift ähnelt.
        /// </summary>
        internal static string PositionsHeader() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327143), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Positionen w77 ähnelt.
        /// </summary>
        internal static string PositionsW77() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327155), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Positionen s77 ähnelt.
        /// </summary>
        internal static string PositionsS77() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327164), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die correction based on serie X05B ähnelt.
        /// </summary>
        internal static string CorrectionBasedOnSerieX05B() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760326669), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kunde ähnelt.
        /// </summary>
        internal static string Kunde() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760326705), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Debitor ähnelt.
        /// </summary>
        internal static string Debitor() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760326719), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Beleg Nr ähnelt.
        /// </summary>
        internal static string BelegNr() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760326725), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Netto amount ähnelt.
        /// </summary>
        internal static string NettoAmount() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760326739), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gross amount ähnelt.
        /// </summary>
        internal static string GrossAmount() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760326758), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Salesman ähnelt.
        /// </summary>
        internal static string Salesman() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760326765), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Verkäufer ähnelt.
        /// </summary>
        internal static string Verkaeufer() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760326786), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Invoice date ähnelt.
        /// </summary>
        internal static string InvoiceDate() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760326810), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Rechnungsdatum ähnelt.
        /// </summary>
        internal static string Rechnungsdatum() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760326826), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Personal ähnelt.
        /// </summary>
        internal static string Personal() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760326837), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Customervat id ähnelt.
        /// </summary>
        internal static string CustomerVatId() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760326858), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die allocation key for indirect charges for group sharing concern ähnelt.
        /// </summary>
        internal static string AllocationKeyIndirectChargesGroupSharing() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760326874), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die not possible to calculate allocation key for indirect charges in order {0} because no or empty turnover in order {1} ähnelt.
        /// </summary>
        internal static string AllocationKeyNotPossibleNoTurnover() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760326905), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Position ähnelt.
        /// </summary>
        internal static string Position() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327467), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Statistical amounts ähnelt.
        /// </summary>
        internal static string StatisticalAmounts() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327488), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Statistisch ähnelt.
        /// </summary>
        internal static string Statistisch() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327522), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text1760302122() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760302122), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Position für mapping of gl account with lower level only ähnelt.
        /// </summary>
        internal static string PositionMappingGlAccountLowerLevelOnly() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327538), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Position für die Zuordnung von Sachkonto zu Statistikgruppe ähnelt.
        /// </summary>
        internal static string PositionZuordnungSachkontoStatistikgruppe() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327561), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Korrektur basierend auf Serie X05B ähnelt.
        /// </summary>
        internal static string KorrekturBasierendAufSerieX05B() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327587), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die mitarbeiter Nr name ähnelt.
        /// </summary>
        internal static string MitarbeiterNrName() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327616), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Produktkennung ähnelt.
        /// </summary>
        internal static string Produktkennung() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327651), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die payment period from ähnelt.
        /// </summary>
        internal static string PaymentPeriodFrom() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327657), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die begin of commission payment month concerns ähnelt.
        /// </summary>
        internal static string BeginOfCommissionPaymentMonth() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327668), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Das Texteingabefeld {0} ist leer. ähnelt.
        /// </summary>
        internal static string TextInputFieldEmpty() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327176), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die aktuell angemeldeten Benutzer {0} haben folgende Berechtigung: {1} - {2} - {3}. ähnelt.
        /// </summary>
        internal static string CurrentUsersPermission() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327198), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Provisionabrechnung 4 ähnelt.
        /// </summary>
        internal static string CommissionStatement4() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327222), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Provisionsabrechnung 4 GmbH ähnelt.
        /// </summary>
        internal static string CommissionStatement4Company() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327239), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Provisions-Prüfmodus ähnelt.
        /// </summary>
        internal static string CommissionCheckMode() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327278), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Vorbereitung von Provisionsabrechnungen ähnelt.
        /// </summary>
        internal static string CommissionStatementPreparation() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327307), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die alle ähnelt.
        /// </summary>
        internal static string All() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327323), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die alle Provisionsansprüche ähnelt.
        /// </summary>
        internal static string AllCommissionClaims() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327339), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Art der Buchungs ähnelt.
        /// </summary>
        internal static string BookingType() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327353), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die allocation of invoice number (received invoice) ähnelt.
        /// </summary>
        internal static string AllocationOfInvoiceNumberReceived() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327381), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Order-Position ähnelt.
        /// </summary>
        internal static string OrderPosition() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760327404), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die saveas Methode wird möglicherweise Daten ändern, obwohl der Standardwert im ValueChanged Ereignishandler auf „{0}“ festgelegt ist. ähnelt.
        /// </summary>
        internal static string SaveAsMayChangeData() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760323841), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bitte wählen Sie einen Datensatz zum Exportieren aus. ähnelt.
        /// </summary>
        internal static string SelectRecordToExport() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760323870), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kontoart ähnelt.
        /// </summary>
        internal static string AccountType() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760323895), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gruppe ähnelt.
        /// </summary>
        internal static string Group() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760323901), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die Kontonummer {0} enthält ungültige Zeichen. Das Konto muss entweder ausschließlich numerisch oder alphanumerisch sein. Bei einem alphanumerischen Konto darf die Konstenstelle (erste Stelle) nur nummerisch belegt sein. ähnelt.
        /// </summary>
        internal static string AccountNumberInvalidCharacters() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760323918), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die Gesamtsumme wurde neu berechnet, da sie nicht auf Null aufgegangen ist ähnelt.
        /// </summary>
        internal static string TotalRecalculated() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760323944), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die Skontosumme differiert durch Rundung mehr als {0} vom exakten Wert. ähnelt.
        /// </summary>
        internal static string DiscountSumRoundingDifference() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760323974), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sie möchten keine neuen Änderungen speichern? ähnelt.
        /// </summary>
        internal static string DoNotSaveNewChanges() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760324001), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die %000000000009 ähnelt.
        /// </summary>
        internal static string NumberFormat() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760324046), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Filtern ähnelt.
        /// </summary>
        internal static string Filter() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760324070), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die archivierten Daten zu allen ausgewählten Organisationseinheiten sind vollständig. ähnelt.
        /// </summary>
        internal static string ArchivedDataComplete() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760323592), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die Datei ist größer als 2GB und die Tabelle kann nicht befüllt werden. ähnelt.
        /// </summary>
        internal static string FileLargerThan2GB() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760323638), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die Datei ist leer ähnelt.
        /// </summary>
        internal static string FileIsEmpty() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760323649), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die Datei kann nicht geöffnet werden, da sie nicht existiert. ähnelt.
        /// </summary>
        internal static string FileDoesNotExist() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760323660), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nicht-gelesen ähnelt.
        /// </summary>
        internal static string NotRead() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760323696), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zeitplan ähnelt.
        /// </summary>
        internal static string Schedule() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760323713), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Schließe die Datei aus ähnelt.
        /// </summary>
        internal static string ExcludeFile() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760323734), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Saldovortrag ähnelt.
        /// </summary>
        internal static string BalanceCarriedForward() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760323760), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Betrag am {0:dd.MM.yyyy} ähnelt.
        /// </summary>
        internal static string AmountAtDate() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760323787), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die LICENSE_KEY_PLACEHOLDER ähnelt.
        /// </summary>
        internal static string KeyValue() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760323828), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Eigene Tabelle ähnelt.
        /// </summary>
        internal static string OwnTable() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760324421), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mandant ähnelt.
        /// </summary>
        internal static string Tenant() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760324464), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ansprechpartner ähnelt.
        /// </summary>
        internal static string ContactPerson() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760324473), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bitte wählen Sie einen Wert aus der Liste aus ähnelt.
        /// </summary>
        internal static string SelectValueFromList() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760324493), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Besonderheiten ähnelt.
        /// </summary>
        internal static string Particulars() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760324519), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bitte wählen Sie einen Ansprechpartner aus ähnelt.
        /// </summary>
        internal static string SelectContactPerson() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760324534), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die automatische Berechnung der Preise bei einer Konditions- oder Wertänderung ist nicht möglich. ähnelt.
        /// </summary>
        internal static string AutomaticPriceCalculationNotPossible() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760324555), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die nachberechnen ähnelt.
        /// </summary>
        internal static string Recalculate() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760324576), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ständiger Ansprechpartner ähnelt.
        /// </summary>
        internal static string PermanentContactPerson() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760324600), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Alle Stornierungen ähnelt.
        /// </summary>
        internal static string AllCancellations() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760324115), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Buchung/Trx.Typ ähnelt.
        /// </summary>
        internal static string BookingTransactionType() {
            return GetResourceManager().GetString(ELRENEXGlobalization.GetKey(1760324138), dje_zVXSZNXNT7YBFN3A_ejd);
        }
    }
}
