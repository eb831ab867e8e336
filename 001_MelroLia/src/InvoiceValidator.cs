/*
 * Validates raw invoice bytes by loading them as the current invoice of
 * InvoicePropertyReader.Instance; that reader's result and message become the answer.
 */
namespace MelroLia
{
    using System;

    public class InvoiceValidator
    {
        public InvoiceValidator()
        {
        }

        public static bool GetIsValidInvoice(byte[] fileContent, out string errorMsg)
        {
            errorMsg = string.Empty;

            try
            {
                return InvoicePropertyReader.Instance.TrySetCurrentInvoice(fileContent, out errorMsg);
            }
            catch (Exception ex)
            {
                // An exception is logged with an empty file name, and its message is returned with
                // a false result.
                ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
                errorMsg = ex.Message;
                return false;
            }
        }
    }
}
