/*
 * Describes one printable line item with its quantity, tax, prices, parent link and attached
 * references.
 */
using System;
using System.Collections.Generic;

namespace MelroLia
{
    public class PrintableLineItem
    {
        public string LineID { get; set; }

        public string SellerAssignedID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
        public decimal BilledQuantity { get; set; }
        public string UnitCode { get; set; }

        public decimal TaxPercent { get; set; }

        public bool TaxRateIsExplicit { get; set; }

        public decimal NetUnitPrice { get; set; }

        /// <summary>
        /// Nullable, so a missing line total stays distinct from a zero total.
        /// </summary>
        public decimal? LineTotalAmount { get; set; }
        public string ParentLineID { get; set; } = string.Empty;
        public string LineKind { get; set; } = string.Empty;
        public int Level { get; set; }
        /// <summary>
        /// True for the default empty LineKind or a base item; a null LineKind gives false.
        /// </summary>
        public bool IsRelevantForTotals => LineKind == string.Empty || LineKind == LineKinds.BaseItem;
        public DateTime? BillingPeriodStart { get; set; }
        public DateTime? BillingPeriodEnd { get; set; }
        /// <summary>
        /// Both lists start empty, so items can be added without a null check.
        /// </summary>
        public List<(string Name, string Value)> ProductCharacteristics { get; set; } = new();
        public List<PrintableReferencedDocument> AdditionalReferencedDocuments { get; set; } = new();
        public PrintableDeliveryNote DeliveryNoteReferencedDocument { get; set; }
    }
}
