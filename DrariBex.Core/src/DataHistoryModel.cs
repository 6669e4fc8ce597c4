/*
 * Pairs a data type with one message history record.
 */
using DrariBex.Core.Data;

namespace DrariBex.Core
{
    class DataHistoryModel
    {
        public DataType dataType;
        public DT_MessageHistoryRecord obj;
    }
}
