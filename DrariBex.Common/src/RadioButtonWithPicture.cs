/*
 * Extends RadioButton with dependency properties for a normal-state image path, a selected-state
 * image path, and the visibility of an unread marker, so that a template can bind to them. The
 * class itself never reads them.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrariBex.Common
{
    public class RadioButtonWithPicture : RadioButton
    {
        /// <summary>
        /// Registered as attached, unlike the other two properties. It is still read and written
        /// here through this instance's GetValue and SetValue.
        /// </summary>
        public static readonly DependencyProperty NormalImageUrlProperty = DependencyProperty.RegisterAttached("NormalImageUrl", typeof(string), typeof(RadioButtonWithPicture), new FrameworkPropertyMetadata());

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

        public static readonly DependencyProperty SelectedImageUrlProperty = DependencyProperty.Register("SelectedImageUrl", typeof(string), typeof(RadioButtonWithPicture), new FrameworkPropertyMetadata());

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
        /// Defaults to Collapsed, so the unread marker stays hidden until it is set to Visible.
        /// </summary>
        public static readonly DependencyProperty UnReadVisibleProperty = DependencyProperty.Register("UnReadVisible", typeof(Visibility), typeof(RadioButtonWithPicture), new PropertyMetadata(Visibility.Collapsed));

        public Visibility UnReadVisible
        {
            get
            {
                return (Visibility)GetValue(UnReadVisibleProperty);
            }
            set
            {
                SetValue(UnReadVisibleProperty, value);
            }
        }
    }
}
