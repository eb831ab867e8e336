/*
 * Holds a source name, a list of Profile parts, a flag and warning strings, with no logic of its
 * own.
 */
using System.Collections.Generic;

namespace MelroLia
{
    public class V1ProfileGroup
    {
        private string _SourceName;
        public string SourceName { get => _SourceName; set => _SourceName = value; }

        /// <summary>
        /// The list cannot be replaced, but callers can change its items through Parts.
        /// </summary>
        private readonly List<Profile> _Parts = new List<Profile>();
        public List<Profile> Parts => _Parts;

        private bool _IsFromV1;
        public bool IsFromV1 { get => _IsFromV1; set => _IsFromV1 = value; }

        private readonly List<string> _Warnings = new List<string>();
        public List<string> Warnings => _Warnings;
    }
}
