/*
 * Holds a delivery note's identifier and its optional issue date.
 */
using System;

namespace MelroLia
{
    public class PrintableDeliveryNote
    {
        public string ID { get; set; }

        public DateTime? IssueDateTime { get; set; }
    }
}
