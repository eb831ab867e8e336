/*
 * Holds a list of managed lists and looks one up by its Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelroLia
{
    public class OptionsManagedLists
    {
        private List<ManagedList> items = new List<ManagedList>();

        public List<ManagedList> Items { get => items; set => items = value; }

        /// <summary>
        /// Returns the first item whose Id matches, or the default value when no item matches or
        /// the list is empty.
        /// </summary>
        public ManagedList GetById(Guid id)
        {
            return Items.FirstOrDefault(x => x.Id == id);
        }
    }
}
