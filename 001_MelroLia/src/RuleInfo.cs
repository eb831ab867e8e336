/*
 * RuleInfo picks one source property for a rule, either a file property or an invoice property,
 * and PropertyType decides which of the two enum fields is used. GetValue and GetName route to
 * FilePropertyReader, which is built fresh per call from the invoice file info and processed date,
 * or to the shared InvoicePropertyReader instance. The unused enum field keeps its value but is
 * ignored.
 */
using System;

namespace MelroLia
{
    public class RuleInfo
    {
        public enum PropertyTypes
        {
            FileProperty,
            InvoiceProperty,
        }

        /// <summary>
        /// A new rule defaults to the InvoiceDate invoice property; the file property default
        /// matters only after PropertyType is switched.
        /// </summary>
        private PropertyTypes pPropertyType = PropertyTypes.InvoiceProperty;
		private FileProperties pFileProperty = FileProperties.FileNameForExtraction;
        private InvoiceProperties pInvoiceProperty = InvoiceProperties.InvoiceDate;

        #region "Initialization"

        public RuleInfo()
        {
        }

        #endregion

        #region "Properties"

        public PropertyTypes PropertyType
        {
            get
            {
                return pPropertyType;
            }

            set
            {
                pPropertyType = value;
            }
        }

        public FileProperties FileProperty
        {
            get
            {
                return pFileProperty;
            }

            set
            {
                pFileProperty = value;
            }
        }

        public InvoiceProperties InvoiceProperty
        {
            get
            {
                return pInvoiceProperty;
            }

            set
            {
                pInvoiceProperty = value;
            }
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// A null other throws NullReferenceException. Two file-property rules with the same
        /// FileProperty are equal even if their InvoiceProperty values differ.
        /// </summary>
        public bool IsEqualTo(RuleInfo other)
        {
            bool isSameType = (this.PropertyType == other.PropertyType);
            // Only the property matching this rule's type is compared; a type mismatch is caught
            // by isSameType.
            bool isSameProperty = (this.PropertyType == PropertyTypes.FileProperty) ? (this.FileProperty == other.FileProperty) : (this.InvoiceProperty == other.InvoiceProperty);
            return isSameType && isSameProperty;
        }

        public string GetValue(InvoiceFileInfo invoiceFileInfo, DateTime processedDate)
        {
            switch (PropertyType)
            {
                case PropertyTypes.FileProperty:
                    FilePropertyReader fileReader = new FilePropertyReader(invoiceFileInfo, processedDate);
                    return fileReader.GetPropertyValue(FileProperty, null);
                case PropertyTypes.InvoiceProperty:
                    return InvoicePropertyReader.Instance.GetPropertyValue(InvoiceProperty);
            }

            // Reached only when PropertyType holds a value outside the two defined members.
            return string.Empty;
        }

        /// <summary>
        /// Line-item invoice properties are read at lineItemIndex; file properties and
        /// invoice-level properties ignore the index.
        /// </summary>
        public string GetValue(InvoiceFileInfo invoiceFileInfo, int lineItemIndex, DateTime processedDate)
        {
            switch (PropertyType)
            {
                case PropertyTypes.FileProperty:
                    FilePropertyReader fileReader = new FilePropertyReader(invoiceFileInfo, processedDate);
                    return fileReader.GetPropertyValue(FileProperty, null);
                case PropertyTypes.InvoiceProperty:
                    if (InvoicePropertyReader.GetIsLineItemProperty(InvoiceProperty))
                    {
                        return InvoicePropertyReader.Instance.GetLineItemPropertyValue(InvoiceProperty, lineItemIndex);
                    }

                    return InvoicePropertyReader.Instance.GetPropertyValue(InvoiceProperty);
            }

            return string.Empty;
        }

        /// <summary>
        /// File properties use their short description, invoice properties their full description.
        /// </summary>
        public string GetName()
        {
            switch (PropertyType)
            {
                case PropertyTypes.FileProperty:
                    return FilePropertyReader.GetDescription(FileProperty);
                case PropertyTypes.InvoiceProperty:
                    return InvoicePropertyReader.GetFullDescription(InvoiceProperty);
            }
            return string.Empty;
        }

        #endregion
    }
}
