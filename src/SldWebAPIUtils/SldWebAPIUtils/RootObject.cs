/*
 * Typed shape of the search response that GetDuplicateTitlesFromJSON binds, reading only Results.
 */
using System.Collections.Generic;

namespace SldWebAPIUtils.JSONHandling
{
    
    public class RootObject
    {
        public Infos Infos { get; set; }
        public List<Result> Results { get; set; }
        public List<Facet> Facets { get; set; }
    }
}
