/*
 * Turns a ZUGFeRD reference type code into display text for the program. A single static method
 * maps each recognised code to its matching SharedGlobalStrings property and falls back to the
 * code's own name for the rest. It holds no state, so callers use it without creating an instance.
 */
using s2industries.ZUGFeRD;

namespace MelroLia
{
	public class ReferenceTypeCodeHelper
	{
		/// <summary>
		/// Only the static method does any work, so an instance created here carries no data.
		/// </summary>
		public ReferenceTypeCodeHelper()
		{
		}

		/// <summary>
		/// Takes a nullable code so callers can pass an absent reference type directly, without
		/// checking for null first.
		/// </summary>
		public static string GetReferenceTypeCodeAsString(ReferenceTypeCodes? code)
		{
			// A missing code becomes an empty string rather than null, so the result can be placed
			// into text without a null check.
			if (code == null)
				return string.Empty;

			// Each case returns at once, so matching a code ends the method with no fall-through;
			// the 33 listed codes each map to exactly one string.
			switch (code)
			{
				case ReferenceTypeCodes.CAE:
					return SharedGlobalStrings.Catalogue_reference;
				case ReferenceTypeCodes.CR:
					return SharedGlobalStrings.Customer_reference;
				case ReferenceTypeCodes.ABO:
					return SharedGlobalStrings.Consignment_note;
				case ReferenceTypeCodes.ACE:
					return SharedGlobalStrings.Industry_assigned_Catalogue_reference;
				case ReferenceTypeCodes.ACW:
					return SharedGlobalStrings.Industry_Consignment_Number;
				case ReferenceTypeCodes.AGO:
					return SharedGlobalStrings.Industry_Order_Number;
				case ReferenceTypeCodes.API:
					return SharedGlobalStrings.Industry_Purchase_Order_Number;
				case ReferenceTypeCodes.FF:
					return SharedGlobalStrings.Simplified_procedure_single_transfer_document_number;
				case ReferenceTypeCodes.GN:
					return SharedGlobalStrings.Government_Reference_Number;
				case ReferenceTypeCodes.ICO:
					return SharedGlobalStrings.Invoice_Related_Object_Identifier;
				case ReferenceTypeCodes.MA:
					return SharedGlobalStrings.Seller_Financial_Account;
				case ReferenceTypeCodes.MG:
					return SharedGlobalStrings.Financial_Registry_Number;
				case ReferenceTypeCodes.ON:
					return SharedGlobalStrings.Order_Number;
				case ReferenceTypeCodes.PK:
					return SharedGlobalStrings.Delivery_Note_Number;
				case ReferenceTypeCodes.POR:
					return SharedGlobalStrings.Purchase_Order_Reference;
				case ReferenceTypeCodes.PP:
					return SharedGlobalStrings.Product_Certification;
				case ReferenceTypeCodes.PQ:
					return SharedGlobalStrings.Price_List_Number;
				case ReferenceTypeCodes.PW:
					return SharedGlobalStrings.Production_Batch_Number;
				case ReferenceTypeCodes.QYR:
					return SharedGlobalStrings.Quotation_reference;
				case ReferenceTypeCodes.RN:
					return SharedGlobalStrings.Registration_Order_Number;
				case ReferenceTypeCodes.UC:
					return SharedGlobalStrings.Unique_Consignment_Reference;
				case ReferenceTypeCodes.UCN:
					return SharedGlobalStrings.Unique_Consignment_Reference_Australia_and_New_Zealand;
				case ReferenceTypeCodes.VN:
					return SharedGlobalStrings.Vendor_order_reference_number;
				case ReferenceTypeCodes.VR:
					return SharedGlobalStrings.Allowance;
				case ReferenceTypeCodes.WT:
					return SharedGlobalStrings.Works_Task_ID;
				case ReferenceTypeCodes.XA:
					return SharedGlobalStrings.Credit_Note_Related_Data;
				case ReferenceTypeCodes.YC:
					return SharedGlobalStrings.Object_identifier;
				case ReferenceTypeCodes.AVV:
					return SharedGlobalStrings.Consignment_Number;
				case ReferenceTypeCodes.DQ:
					return SharedGlobalStrings.Due_Date;
				case ReferenceTypeCodes.PID:
					return SharedGlobalStrings.Paid_Date;
				case ReferenceTypeCodes.FI:
					return SharedGlobalStrings.Fiscal_Reference;
				case ReferenceTypeCodes.LAN:
					return SharedGlobalStrings.Project;
				case ReferenceTypeCodes.LS:
					return SharedGlobalStrings.Lot_Number;
			}

			// Any code not listed above returns its enum member name, for example a code outside
			// the switch yields its identifier; an undefined numeric value yields its digits.
			return code.ToString();
		}
	}
}
