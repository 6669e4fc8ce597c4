/*
 * Walks the school-switch flow without the WPF view model. It queries the school list over HTTP
 * against a local CoreServer, turns the first record into a SchoolItem, points the server address
 * settings at it, and round-trips it through SchoolConfig.xml. Each step feeds the next: the
 * record from the reply supplies both the address checked in the login path and the fields checked
 * after deserializing.
 */
using DrariBex.Common.Helpers;
using DrariBex.Core;
using DrariBex.Core.Config;
using DrariBex.Core.Data;
using DrariBex.Core.Proxy;
using DrariBex.Login.ViewModel;
using DrariBex.Tests.Core;
using Xunit;

namespace DrariBex.Tests.Login
{
    /// <summary>
    /// 选择学校（登录窗口的“切换学校”）。SchoolListViewModel 带分页视图模型（其中有 WPF 的 Visibility 字段），Mono 下不能加载；
    /// 这里按 SearchSchoolList、SelectSchool 的做法调用它们所依赖的学校列表接口、服务器地址设置和 SchoolConfig.xml 的保存
    /// </summary>
    [Collection("Core")]
    public class SchoolListTests
    {
        [Fact]
        public void ChooseSchool_SearchesByName_SelectedSchoolBecomesTheServerAndIsSaved()
        {
            SchoolSearchResult result;
            using (CoreServer server = new CoreServer(200, "{\"pageCount\":2,\"recordsCount\":9,\"schoolList\":[{\"id\":\"s2\",\"schoolname\":\"第一中学\",\"platformName\":\"云校园\",\"ip\":\"10.0.0.2\",\"port\":\"8080\",\"version\":\"lexueserver\"}]}"))
            {
                //第一页，每页7条
                Assert.True(new HttpDrariBexLoginProxy(null).GetCommonSchoolList("yz", 1, 7, out result));
                // The query, page number and page size travel in the form body; only the path is
                // checked against RawUrl.
                Assert.EndsWith("/school/getCommonSchoolList.do", server.RawUrl);
                Assert.Contains("query=yz", server.Body);
                Assert.Contains("page=1", server.Body);
                Assert.Contains("limit=7", server.Body);
            }
            // recordsCount comes from the reply as sent (9), independent of the single record in
            // schoolList.
            Assert.Equal(9, result.recordsCount);
            SchoolIPRecord record = result.schoolList[0];
            SchoolItem school = new SchoolItem(record.platformName, record.schoolname, record.id, record.ip, record.port, record.version);

            MainConstantConfig.SetIP(school.IP, school.Port, school.PTVersion);
            Assert.Contains("10.0.0.2:8080", MainConstantConfig.ECAMPUS_LOGINPATH);

            ApplicationDataCacheDir.InitDir();
            // The path is joined with a backslash, Windows style, under the cache folder that
            // InitDir set up.
            string file = ApplicationDataCacheDir.AppDataCacheDir + "\\SchoolConfig.xml";
            // Serialize and then DeSerialize on the same file checks that name, id, port and
            // version survive the round trip.
            XmlSerializerHelper<SchoolItem>.Serialize(file, school);
            SchoolItem saved;
            XmlSerializerHelper<SchoolItem>.DeSerialize(file, out saved);
            Assert.Equal("第一中学", saved.SchoolName);
            Assert.Equal("s2", saved.SchoolId);
            Assert.Equal("8080", saved.Port);
            Assert.Equal("lexueserver", saved.PTVersion);
        }
    }
}
