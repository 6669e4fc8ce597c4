/*
 * Extends the WPF Button with three dependency properties: an image path for the normal state, an
 * image path for the selected state, and a margin for the image. A style or template can bind to
 * them, and the class itself never reads them.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrariBex.Common
{
    /// <summary>
    /// 底部的按钮，可以显示图片的按钮
    /// </summary>
    public class ButtonWithPicture : Button
    {
        /// <summary>
        /// This one is registered with RegisterAttached, while SelectedImageUrl uses Register. The
        /// wrapper below behaves the same either way because it goes through this instance's
        /// GetValue and SetValue.
        /// </summary>
        public static readonly DependencyProperty NormalImageUrlProperty = DependencyProperty.RegisterAttached("NormalImageUrl", typeof(string), typeof(ButtonWithPicture), new FrameworkPropertyMetadata());

        public string NormalImageUrl
        {
            get
            {
                return (string)GetValue(NormalImageUrlProperty);
            }
            set
            {
                SetValue(NormalImageUrlProperty, value);
            }
        }

        public static readonly DependencyProperty SelectedImageUrlProperty = DependencyProperty.Register("SelectedImageUrl", typeof(string), typeof(ButtonWithPicture), new FrameworkPropertyMetadata());

        public string SelectedImageUrl
        {
            get
            {
                return (string)GetValue(SelectedImageUrlProperty);
            }
            set
            {
                SetValue(SelectedImageUrlProperty, value);
            }
        }

        /// <summary>
        /// No default value is given, so the margin starts as an all-zero Thickness.
        /// </summary>
        public static readonly DependencyProperty ImageMarginProperty = DependencyProperty.RegisterAttached("ImageMargin", typeof(Thickness), typeof(ButtonWithPicture), new FrameworkPropertyMetadata());

        public Thickness ImageMargin
        {
            get
            {
                return (Thickness)GetValue(ImageMarginProperty);
            }
            set
            {
                SetValue(ImageMarginProperty, value);
            }
        }
    }
}
