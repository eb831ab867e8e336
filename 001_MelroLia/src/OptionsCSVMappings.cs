/*
 * Wraps a mutable list of CSV mappings that starts empty and can be replaced whole through Items.
 */
using System.Collections.Generic;

namespace MelroLia
{
   public class OptionsCSVMappings
    {
        private List<CSVMapping> _items = new();

        public OptionsCSVMappings()
        {
        }

        public List<CSVMapping> Items
        {
            get { return _items; }
            set { _items = value; }
        }
    }
}
