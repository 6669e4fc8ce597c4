using DrariBex.Common.Model;
using DrariBex.Core.Data;
using DrariBex.Core.Database;
using DrariBex.Core.Images;
using DrariBex.Core.Log;
using DrariBex.Core.Model;
using IMMsg = DrariBex.Core.Message.IMMessposs;

namespace DrariBex.Core
{
    class DataHistoryModel
    {
        public DataType dataType;
        public DT_MessageHistoryRecord obj;
    }
}
