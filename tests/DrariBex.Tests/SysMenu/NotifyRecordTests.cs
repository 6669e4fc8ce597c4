/*
 * Checks the system-notice view model's paging and ignore behaviour, and that a notice's Text is
 * the name of the menu its content points to.
 */
using DrariBex.SysMenu.ViewModel;
using Xunit;

namespace DrariBex.Tests.SysMenu
{
    public class NotifyRecordTests
    {
        /// <summary>
        /// Builds a system-message item whose text serves as both its display text and its content.
        /// </summary>
        static MessageItemViewModel Notice(string text)
        {
            return new MessageItemViewModel(null, text, "u1", 1, CusMessageType.SystemMsg, text);
        }

        [Fact]
        public void SystemNoticesPageAndIgnore()
        {
            SystemMsgViewModel vm = new SystemMsgViewModel();
            MessageItemViewModel m1 = Notice("一"), m2 = Notice("二"), m3 = Notice("三");
            vm.AddMessage(m1);
            vm.AddMessage(m2);
            vm.AddMessage(m3);
            // Each added notice becomes the current one, so after three adds the last one is
            // shown.
            Assert.Same(m3, vm.CurrentMessage);

            // Three PrePage calls from the third item stop at index 1 without wrapping.
            vm.PrePage();
            vm.PrePage();
            vm.PrePage();
            Assert.Equal(1, vm.CurrentIndex);
            Assert.Same(m1, vm.CurrentMessage);

            vm.NextPage();
            // From m2 at index 2, Ingore removes it and shows the following item, m3, leaving two.
            vm.Ingore();
            Assert.Same(m3, vm.CurrentMessage);
            Assert.Equal(2, vm.TotalCount);

            // Ignoring m3, the last item, falls back to m1 at index 1.
            vm.Ingore();
            Assert.Same(m1, vm.CurrentMessage);
            Assert.Equal(1, vm.CurrentIndex);
        }

        [Fact]
        public void SystemNoticeIsNamedAfterItsMenu()
        {
            // Text carrying the #$x$#[...] marker gets the menu name 云盘, and plain text gets 系统消息.
            Assert.Equal("云盘", Notice("张三分享了文件#$x$#[44ebc2c78f6f4d2f9cfa7dc09624dbd4]").Text);
            Assert.Equal("系统消息", Notice("今天放假").Text);
        }
    }
}
