/*
 * Checks that the work notice view model keeps only the notices dated on the chosen day. The same
 * three-notice reply serves every load, so the filtering is done by the view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using DrariBex.Contacts.ViewModel;
using DrariBex.Tests.Core;
using Xunit;

namespace DrariBex.Tests.Contacts
{
    [Collection("Core")]
    public class WorkNoticeTests
    {
        static string Notice(string title, DateTime time)
        {
            // dateline is milliseconds since the epoch taken at 08:00. For example, a time exactly
            // one day after that base gives 86400000.
            return "{\"id\":\"" + title + "\",\"title\":\"" + title + "\",\"url\":\"http://oa.test/" + title + "\",\"dateline\":" + (long)(time - new DateTime(1970, 1, 1, 8, 0, 0)).TotalMilliseconds + "}";
        }

        /// <summary>
        /// Sets the day, runs InitData and waits until IsBusy turns false, then returns the titles
        /// left in the list. The handler is removed so a second Load on the same view model does
        /// not touch an already-set event.
        /// </summary>
        static string[] Load(WorkNoticeViewModel vm, string day)
        {
            ManualResetEvent done = new ManualResetEvent(false);
            PropertyChangedEventHandler handler = (s, e) =>
            {
                if (e.PropertyName == "IsBusy" && !vm.IsBusy)
                {
                    done.Set();
                }
            };
            vm.SearchDate = day;
            vm.PropertyChanged += handler;
            vm.InitData();
            Assert.True(done.WaitOne(10000));
            vm.PropertyChanged -= handler;
            return vm.Schoolnotifylst.Select(n => n.Title).ToArray();
        }

        /// <summary>
        /// 工作通知：取学校通知，只留所选日期（今天、昨天）的
        /// </summary>
        [Fact]
        public void InitData_KeepsTheNoticesOfTheChosenDay()
        {
            // n3 is three days old, so neither day choice keeps it.
            string reply = "{\"total\":3,\"data\":[" + Notice("n1", DateTime.Today.AddHours(9)) + "," + Notice("n2", DateTime.Today.AddDays(-1).AddHours(9)) + "," + Notice("n3", DateTime.Today.AddDays(-3)) + "]}";
            using (RouteServer server = new RouteServer(new Dictionary<string, string> { { "/oa/notices.do", reply } }))
            {
                WorkNoticeViewModel vm = new WorkNoticeViewModel();
                Assert.Equal(new[] { "n1" }, Load(vm, "今天"));
                Assert.Equal(new[] { "n2" }, Load(vm, "昨天"));
                // The first request asks for page 1 with 20 notices per page.
                Assert.Contains("/oa/notices.do?page=1&perPage=20&dateflag=0", server.Requests[0]);
            }
        }
    }
}
