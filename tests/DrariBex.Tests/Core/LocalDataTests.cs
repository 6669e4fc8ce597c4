/*
 * Tests the local SQLite message store and the saved system settings. A helper opens one temporary
 * database per test process. History rows are written through the database queue and awaited by
 * callback, then read back by page and by day, and finally deleted. Settings are saved, replaced
 * by a fresh instance, and reloaded.
 */
using System;
using System.IO;
using System.Threading;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.SystemSetting;
using Xunit;

namespace DrariBex.Tests.Core
{
    static class CoreDatabase
    {
        /// <summary>
        /// 打开临时目录下的消息数据库。SQLite 的本地库（包中只有 linux-x64 可在 Mono 下用）放在测试程序旁，
        /// 测试须不用 shadow copy 运行（xunit.runner.json 的 shadowCopy: false），否则 Mono 找不到它
        /// </summary>
        public static void Open()
        {
            // The file is set only once, so later calls reuse the database already opened.
            if (DataBaseManager.DataBaseFile == null)
            {
                DataBaseManager.DataBaseFile = Path.Combine(Path.GetTempPath(), "draribex_core_" + Guid.NewGuid().ToString("N") + ".db");
                Assert.True(DataBaseManager.Init());
            }
        }
    }

    [Collection("Core")]
    public class LocalDataTests
    {
        static void Store(string uuid, string time)
        {
            ManualResetEvent done = new ManualResetEvent(false);
            // Writes go through a queue and finish on another thread, and the callback signals the
            // wait.
            DataBaseManager.AddHistoryRecordToQueue(DataType.AddToNormalMessage, new DT_MessageHistoryRecord
            {
                UUID = uuid, UserBare = "u7@im", ToUserBare = "u7@im", Message = "消息" + uuid, MessageType = "0", R = 1, ReceivedTimestamp = time
            }, e => done.Set());
            Assert.True(done.WaitOne(5000));
        }

        [Fact]
        public void History_StoresPagesAndDeletes()
        {
            CoreDatabase.Open();
            Store("m1", "2024-05-01 08:00:00.000");
            Store("m2", "2024-05-01 09:00:00.000");
            Store("m3", "2024-05-03 10:00:00.000");

            // Pages come newest first, so a count of 2 from offset 0 gives m3 then m2.
            Assert.Equal(new[] { "m3", "m2" }, DataBaseManager.GetMessageHistory("u7@im", "", "", 2, 0).ConvertAll(r => r.UUID));
            // Skipping 2 leaves only the oldest message, m1.
            Assert.Equal("m1", DataBaseManager.GetMessageHistory("u7@im", "", "", 2, 2)[0].UUID);
            // m1 is older than m2's time, so more messages remain before it.
            Assert.True(DataBaseManager.IsHasMoreMessage("u7@im", "2024-05-01 09:00:00.000", "", ""));
            // Days are listed once each in ascending order, since m1 and m2 share a day.
            Assert.Equal(new[] { "2024-05-01", "2024-05-03" }, DataBaseManager.GetAllMessageDay("u7@im"));

            DataBaseManager.DeleteMessageHistory("u7@im");
            Assert.Empty(DataBaseManager.GetMessageHistory("u7@im", "", "", -1, 0));
        }

        [Fact]
        public void SystemSetting_SavedAndReloaded()
        {
            XntSystemSetting.SysSetting.Useful.SendMsgForEnter = false;
            XntSystemSetting.SysSetting.RoamingCfg.RoamingTime = 30;
            Assert.True(XntSystemSetting.SysSetting.SaveXntSystemSetting());

            // A fresh instance shows the values come from what was saved rather than from memory.
            XntSystemSetting.SysSetting = new XntSystemSetting();
            XntSystemSetting.SysSetting.UpdateXntSystemSetting();
            Assert.False(XntSystemSetting.SysSetting.Useful.SendMsgForEnter);
            Assert.Equal(30, XntSystemSetting.SysSetting.RoamingCfg.RoamingTime);
        }
    }
}
