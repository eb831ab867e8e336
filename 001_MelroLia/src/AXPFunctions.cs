/*
 * Holds a name and value pair with a Guid identity that is freshly generated for each new instance
 * and may be overwritten; GetAsPlaceholder renders that Guid as a [MAP:…] tag.
 */
using System;

namespace MelroLia
{
    public class SimpleMapping
    {
        private Guid id = Guid.NewGuid();
        private string name = string.Empty;
        private string value = string.Empty;

        public SimpleMapping() { }
        public Guid Id { 
            get => id; 
            set => id = value;
        }
    
        public string Name { 
            get => name; 
            set => name = value ;
        }
        public string Value {
            get => value; 
            set => this.value = value;
        }

        public string GetAsPlaceholder() => $"[MAP:{Id}]";
    }
}
