/*
 * Pairs a Uuid with a list of record strings.
 */
using System.Collections.Generic;

namespace DrariBex.Contacts
{
    public class RecordTimeDic
    {
        public string Uuid { get; set; }
        public List<string> RecordList { get; set; }
    }
}
