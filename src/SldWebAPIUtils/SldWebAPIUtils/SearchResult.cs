/*
 * Plain property holders with no logic, nested through lists: a Result holds Attribute entries,
 * and a WorkObject holds Policy entries that each hold State entries.
 */
using System.Collections.Generic;

namespace SldWebAPIUtils.JSONHandling
{
    public class Result
    {
        public List<Attribute> Attributes { get; set; }
    }

    public class Attribute
    {
        public string Name { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Value is always held as a string whatever Type says, and nothing here converts it.
        /// </summary>
        public string Value { get; set; }
    }

    public class Facet
    {
        public string Sixw { get; set; }
        public string Type { get; set; }
        public string Field { get; set; }
        public string Object { get; set; }
        /// <summary>
        /// Null until assigned, like every list property in these classes, since none is
        /// initialized.
        /// </summary>
        public List<string> Sources { get; set; }
        public int Count { get; set; }
    }

    public class WorkObject
    {
        public List<Policy> policies { get; set; }
    }

    public class Policy
    {
        public string policyName { get; set; }
        public List<State> states { get; set; }
    }

    public class State
    {
        public string stateSysName { get; set; }
        public string inactiveColor { get; set; }
        public string activeColor { get; set; }
        public string stateUserName { get; set; }
    }
}
