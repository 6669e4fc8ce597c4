/*
 * Checks that a message marked deleted through its cDeleted column stays out of the history for
 * user u9@im. It must stay hidden even when the same record is stored again or arrives in a batch
 * sync. Store queues a record and blocks until the queue's callback fires. Record builds a record
 * whose timestamp seconds digit comes from the uuid, so "d2" ends in ":02.000" and sorts after
 * "d1".
 */
using System.Collections.Generic;
using System.Threading;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Tests.Core;
using Xunit;

namespace DrariBex.Tests.Contacts
{
    [Collection("Core")]
    public class DeleteMessageTests
    {
        [Fact]
        public void DeletedMessage_IsMarkedAndStaysOutOfTheHistory()
        {
            CoreDatabase.Open();
            foreach (string uuid in new[] { "d1", "d2" })
            {
                Store(uuid);
            }

            // ContactCharBase.DeleteMessage 的删除方式
            DataBaseManager.UpdateMessageistoryColumns("", "d2", new Dictionary<string, object> { { "cDeleted", "1" } });

            // Only d1 may come back; d2 is still stored but marked deleted.
            Assert.Equal(new[] { "d1" }, DataBaseManager.GetMessageHistory("u9@im", "", "", -1, 0).ConvertAll(r => r.UUID));
            Assert.True(DataBaseManager.IsMsgDeleted("u9@im", "", "", -1, 0, true));

            // 回执后再存一次、同步服务器上的记录时又写入同一条：仍是删除的
            Store("d2");
            // The second write and the batch upsert must not clear the cDeleted mark that was set
            // earlier.
            DataBaseManager.BatchInsertOrUpdateMessageHistory(new List<DT_MessageHistoryRecord> { Record("d2") }, null, "u9@im", "1");
            Assert.Equal(new[] { "d1" }, DataBaseManager.GetMessageHistory("u9@im", "", "", -1, 0).ConvertAll(r => r.UUID));
        }

        static DT_MessageHistoryRecord Record(string uuid)
        {
            return new DT_MessageHistoryRecord
            {
                UUID = uuid, UserBare = "u9@im", ToUserBare = "u9@im", Message = uuid, MessageType = "0", R = 1, ReceivedTimestamp = "2024-06-01 08:00:0" + uuid.Substring(1) + ".000"
            };
        }

        static void Store(string uuid)
        {
            ManualResetEvent done = new ManualResetEvent(false);
            DataBaseManager.AddHistoryRecordToQueue(DataType.AddToNormalMessage, Record(uuid), e => done.Set());
            // WaitOne returns false after 5000 ms, so a callback that never fires fails the test
            // instead of hanging it.
            Assert.True(done.WaitOne(5000));
        }
    }
}
