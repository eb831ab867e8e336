using System.Collections.Generic;

namespace PrisaRel
{
    public sealed class ImportResult
    {
        public int Added       { get; set; }
        public int Overwritten { get; set; }
        public int Skipped     { get; set; }
        public int Imported => Added + Overwritten;
        public List<ProcessingProfile> ToSave { get; } = new List<ProcessingProfile>();
    }
}
