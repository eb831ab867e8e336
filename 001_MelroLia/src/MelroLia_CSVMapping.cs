using System;
using System.Collections.Generic;

namespace MelroLia
{
	public class CSVMapping
	{
		/// <summary>
		/// Every new instance gets a fresh Id. Placeholders already written into custom fields
		/// embed it, so changing Id breaks them.
		/// </summary>
		private System.Guid id = System.Guid.NewGuid();
		private string name = String.Empty;
		/// <summary>
		/// Guid.Empty means no list has been chosen yet. The same applies to the result column.
		/// </summary>
		private System.Guid managedListId = System.Guid.Empty;
		private System.Guid resultColumnId = System.Guid.Empty;
		private List<CSVFilterMapping> filterMappings = new List<CSVFilterMapping>();
		private CSVMappingOptions options = new CSVMappingOptions();

		public System.Guid Id
		{
			get { return this.id; }
			set { this.id = value; }
		}

		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		/// <summary>
		/// Guid of the list that contains the filter columns and the result column.
		/// </summary>
		public System.Guid ManagedListId
		{
			get { return this.managedListId; }
			set { this.managedListId = value; }
		}

		/// <summary>
		/// Guid of the column in that list whose value fills the custom field.
		/// </summary>
		public System.Guid ResultColumnId
		{
			get { return this.resultColumnId; }
			set { this.resultColumnId = value; }
		}

		public List<CSVFilterMapping> FilterMappings
		{
			get { return this.filterMappings; }
			set { this.filterMappings = value; }
		}

		public CSVMappingOptions Options
		{
			get { return this.options; }
			set { this.options = value; }
		}

		/// <summary>
		/// Placeholder that is added to a custom field to read the value from the list:
		/// #HLCSVMAP|<[Guid]>
		/// </summary>
		public string GetAsPlaceholder()
		{
			// The Guid is appended in its default hyphenated 36-character form, so readers of the
			// placeholder must expect that format.
			return "#HLCSVMAP|<" + this.Id + ">";
		}
	}
}
