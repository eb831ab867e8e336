/*
 * Holds one booking row as plain settable properties, with no logic of its own; the German
 * summaries give each field's booking meaning.
 */
using System;

namespace MelroLia
{
        /// <summary>
        /// String properties start empty rather than null and DebitCredit starts as "S", so a new
        /// row is debit until set; GrossAmount holds no direction, which lives only in DebitCredit.
        /// </summary>
        public class DatevBookingRow
        {
                /// <summary>Umsatz (ohne Soll/Haben-Kz)</summary>
                public decimal GrossAmount { get; set; }

                /// <summary>Soll/Haben-Kennzeichen (S / H)</summary>
                public string DebitCredit { get; set; } = "S";

                /// <summary>Konto</summary>
                public string Account { get; set; } = string.Empty;

                /// <summary>Gegenkonto (ohne BU-Schlüssel)</summary>
                public string ContraAccount { get; set; } = string.Empty;

                /// <summary>BU-Schlüssel</summary>
                public string TaxKey { get; set; } = string.Empty;

                /// <summary>Belegdatum</summary>
                public DateTime DocumentDate { get; set; }

                /// <summary>Belegfeld 1</summary>
                public string DocumentField1 { get; set; } = string.Empty;

                /// <summary>Buchungstext</summary>
                public string BookingText { get; set; } = string.Empty;
        }
}
