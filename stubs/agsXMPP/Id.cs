// Stands in for the agsXMPP library (ag-software), which no registry serves.
// Does the real work: hands out unique stanza ids.
using System.Threading;

namespace agsXMPP
{
    /// <summary>
    /// 报文ID生成
    /// </summary>
    public static class Id
    {
        private static long counter;

        public static string GetNextId()
        {
            return "agsXMPP_" + Interlocked.Increment(ref counter);
        }
    }
}
