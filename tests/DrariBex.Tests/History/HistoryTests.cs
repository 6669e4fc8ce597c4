/*
 * Covers stored login accounts, clearing the header cache, reading chat history from the database,
 * and the XML history files: saving, reloading, and deleting one message from every file.
 * LoginManager writes to a fixed file under the app data cache folder, which the first test
 * deletes before and after running. TempDirHistory redirects MessageDir to a temp folder so the
 * delete test works in a directory it controls.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.History;
using DrariBex.History.Data;
using DrariBex.Tests.Core;
using Xunit;

namespace DrariBex.Tests.History
{
    [Collection("Core")]
    public class HistoryTests
    {
        [Fact]
        public void LoginManager_KeepsAccountsWithPasswordEncrypted()
        {
            //与程序相同的拼接
            string file = ApplicationDataCacheDir.AppDataCacheDir + "\\LoginSetting.xml";
            // Starting without the file means the account list holds only the accounts this test
            // saves.
            File.Delete(file);
            try
            {
                Assert.True(new LoginManager().SaveLoginConfig("t001", "pw-one", true, false));
                Assert.True(new LoginManager().SaveLoginConfig("t002", "pw-two", false, false));
                // Neither the password nor the user name may appear as plain text in the file.
                string onDisk = File.ReadAllText(file);
                Assert.DoesNotContain("pw-one", onDisk);
                Assert.DoesNotContain("t001", onDisk);

                ObservableCollection<LoginUserItem> users;
                Assert.True(new LoginManager().GetLoginConfigList(out users));
                // The most recently saved account comes first.
                Assert.Equal(new[] { "t002", "t001" }, users.Select(u => u.UserName).ToArray());
                // The remembered password comes back decrypted.
                Assert.Equal("pw-one", users[1].Password);
                //未记住密码的账号不保存密码
                Assert.Equal("", users[0].Password);

                //再次登录的账号排到最前，自动登录取它
                Assert.True(new LoginManager().SaveLoginConfig("t001", "pw-one", true, true));
                string user, pwd;
                bool remember, auto;
                // GetLoginConfig returns the front account, now t001, saved again with auto login
                // set.
                Assert.True(new LoginManager().GetLoginConfig(out user, out pwd, out remember, out auto));
                Assert.Equal("t001", user);
                Assert.Equal("pw-one", pwd);
                Assert.True(auto);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ClearCacheHelper_EmptiesHeaderCache()
        {
            string dir = ApplicationDataCacheDir.UserHeaderDir;
            // A nested folder with a file and a loose file are both created, so clearing has to
            // remove subfolders as well as files.
            Directory.CreateDirectory(Path.Combine(dir, "u1@im"));
            File.WriteAllText(Path.Combine(dir, "u1@im", "a.png"), "x");
            File.WriteAllText(Path.Combine(dir, "b.png"), "x");

            ClearCacheHelper.ClearUserHeaderDir();

            // The header folder itself survives; only its contents go.
            Assert.True(Directory.Exists(dir));
            Assert.Empty(Directory.GetFileSystemEntries(dir));
        }

        [Fact]
        public void ChartMessageHistory_ReadsChatFromDatabase()
        {
            CoreDatabase.Open();
            ManualResetEvent done = new ManualResetEvent(false);
            // The record is queued and written later; the callback signals when the write is done,
            // so the read below sees the row.
            DataBaseManager.AddHistoryRecordToQueue(DataType.AddToNormalMessage, new DT_MessageHistoryRecord
            {
                UUID = "h1", UserBare = "u8@im", ToUserBare = "u8@im", Msg = "{\"body\":\"你好\"}", MessageType = "0", IsSend = true,
                ReceivedTimestamp = "2024-05-01 08:00:00.000"
            }, e => done.Set());
            Assert.True(done.WaitOne(5000));

            XMLHistory xml;
            // With true, GetMsgHistoryRecord finds the single row just queued for u8@im.
            Assert.True(new ChartMessageHistory("u8@im", true).GetMsgHistoryRecord(out xml));
            RecordRow row = Assert.Single(xml.record);
            Assert.Equal("{\"body\":\"你好\"}", row.Msg);
            Assert.True(row.IsSend);
            // The stored timestamp text comes back in the numeric form asserted here, not as it
            // was written.
            Assert.Equal("1714550400000", row.receivedTimestamp);
        }

        [Fact]
        public void MessageHistory_XmlFileStoresAndReloads()
        {
            // The JID carries a resource; deleting MessageDir first leaves only the file this test
            // writes.
            ChartMessageHistory his = new ChartMessageHistory("u9@im/pc", false);
            if (Directory.Exists(his.MessageDir))
            {
                Directory.Delete(his.MessageDir, true);
            }
            his.MessgeFile = Path.Combine(his.MessageDir, "1.xml");
            XMLHistory xml = new XMLHistory();
            xml.record.Add(new RecordRow { UUID = "x1", Msg = "你好", IsSend = true });
            xml.record.Add(new RecordRow { UUID = "x2", Msg = "再见" });
            his.Save(xml);

            XMLHistory loaded;
            // Records come back in saved order, with IsSend true only on the first one.
            Assert.True(his.GetOldMsgHistoryRecord(out loaded));
            Assert.Equal(new[] { "你好", "再见" }, loaded.record.Select(r => r.Msg).ToArray());
            Assert.True(loaded.record[0].IsSend);
        }

        [Fact]
        public void MessageHistory_DeleteRemovesMessageFromEveryFile()
        {
            //程序拼接的目录带"\\", Mono下DirectoryInfo不认, 这里换成临时目录
            TempDirHistory his = new TempDirHistory(Path.Combine(Path.GetTempPath(), "delete-history-test"));
            if (Directory.Exists(his.MessageDir))
            {
                Directory.Delete(his.MessageDir, true);
            }
            Directory.CreateDirectory(his.MessageDir);
            foreach (string name in new[] { "1.xml", "2.xml" })
            {
                his.MessgeFile = Path.Combine(his.MessageDir, name);
                XMLHistory xml = new XMLHistory();
                xml.record.Add(new RecordRow { UUID = "d1", Msg = "你好" });
                xml.record.Add(new RecordRow { UUID = "d2", Msg = "再见" });
                his.Save(xml);
            }

            // DeleteHistory must find d1 in both files and remove it from each.
            Assert.True(his.DeleteHistory("d1"));
            foreach (string name in new[] { "1.xml", "2.xml" })
            {
                // Each file is read as raw XML, so only the UUID elements actually stored are
                // checked.
                Assert.Equal(new[] { "d2" }, XDocument.Load(Path.Combine(his.MessageDir, name)).Descendants("UUID").Select(e => e.Value).ToArray());
            }
        }

        /// <summary>
        /// Replaces MessageDir with the folder passed in and keeps everything else from
        /// ChartMessageHistory.
        /// </summary>
        class TempDirHistory : ChartMessageHistory
        {
            public TempDirHistory(string dir) : base("u12@im", false)
            {
                MessageDir = dir;
            }
        }
    }
}
