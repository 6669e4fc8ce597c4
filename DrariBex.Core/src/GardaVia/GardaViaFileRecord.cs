/*
 * Data shapes for a resource list: a top object holding an array of records, each with name,
 * source and thumb strings.
 */
using System.Windows;
using DrariBex.Core.Config;
using DrariBex.Core.GardaVia;

namespace DrariBex.Core.GardaVia
{
    public class GardaViaFileRecord
    {
        public string name;
        public string source;
        public string thumb;
    }

    public class GardaViaFileRecordJsonTop
    {
        public GardaViaFileRecord[] resourceList;

    }
}
