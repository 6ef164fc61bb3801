/*
 * Plain property holders with no logic: an Infos groups counts, a flag and strings, and owns a
 * list of Source entries.
 */
using System.Collections.Generic;

namespace SldWebAPIUtils.JSONHandling
{
    public class Infos
    {
        public bool Estimated { get; set; }
        public int Nresults { get; set; }
        public int Nmatches { get; set; }
        public int Nhits { get; set; }
        public string Version { get; set; }
        public string NextStart { get; set; }
        /// <summary>
        /// Stays null unless assigned, because no constructor creates the list.
        /// </summary>
        public List<Source> Sources { get; set; }
    }

    public class Source
    {
        public bool Status { get; set; }
        public string Name { get; set; }
        public string Service { get; set; }
        public string Time { get; set; }
    }

}
