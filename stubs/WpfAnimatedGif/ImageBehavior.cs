// Stand-in for WpfAnimatedGif (Thomas Levesque), which no registry serves here.
// Does the real work in part: AnimatedSource sets the Image's source, so the picture shows;
// an animated GIF shows its first frame only and is not animated (GetAnimationController gives null,
// as the real library does for an image it does not animate).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfAnimatedGif
{
    /// <summary>
    /// 给 Image 设置（动画）图片源的附加属性
    /// </summary>
    public static class ImageBehavior
    {
        public static readonly DependencyProperty AnimatedSourceProperty =
            DependencyProperty.RegisterAttached("AnimatedSource", typeof(ImageSource), typeof(ImageBehavior),
                new PropertyMetadata(null, AnimatedSourceChanged));

        public static ImageSource GetAnimatedSource(Image obj)
        {
            return (ImageSource)obj.GetValue(AnimatedSourceProperty);
        }

        public static void SetAnimatedSource(Image obj, ImageSource value)
        {
            obj.SetValue(AnimatedSourceProperty, value);
        }

        /// <summary>
        /// 取图片的动画控制器；本替身不播放动画，总是返回 null
        /// </summary>
        public static ImageAnimationController GetAnimationController(Image imageControl)
        {
            return null;
        }

        private static void AnimatedSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Image image = o as Image;
            if (image != null)
            {
                image.Source = e.NewValue as ImageSource;
            }
        }
    }

    /// <summary>
    /// 动画控制器（本替身从不创建它：GIF 只显示第一帧）
    /// </summary>
    public class ImageAnimationController
    {
        internal ImageAnimationController()
        {
        }

        public void Play()
        {
        }

        public void Pause()
        {
        }
    }
}
