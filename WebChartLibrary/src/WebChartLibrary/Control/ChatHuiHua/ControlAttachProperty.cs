/*
 * Declares two attached ImageSource properties, NormalImage and MouseOverImage, that any element
 * can carry. Both default to null and have no change callback, so they only hold values for styles
 * and bindings to read.
 */
using System.Windows;
using System.Windows.Media;

namespace WebChartLibrary.Control.ChatHuiHua
{
    /// <summary>
    /// 聊天窗口右键菜单项的附加属性：平时与鼠标移上时显示的图标
    /// </summary>
    public static class ControlAttachProperty
    {
        public static readonly DependencyProperty NormalImageProperty = DependencyProperty.RegisterAttached("NormalImage", typeof(ImageSource), typeof(ControlAttachProperty), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty MouseOverImageProperty = DependencyProperty.RegisterAttached("MouseOverImage", typeof(ImageSource), typeof(ControlAttachProperty), new FrameworkPropertyMetadata(null));
    }
}
