// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls), which no registry serves.
// Does the real work as the nearest WPF controls: buttons, radio buttons, and a button that drops its content down in a popup.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// 按钮
    /// </summary>
    public class RadButton : Button
    {
    }

    /// <summary>
    /// 单选按钮
    /// </summary>
    public class RadRadioButton : RadioButton
    {
    }

    /// <summary>
    /// 下拉按钮：点击时在下方弹出 DropDownContent，点中其中的菜单项后收起
    /// </summary>
    public class RadDropDownButton : RadButton
    {
        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register(
            "DropDownContent", typeof(object), typeof(RadDropDownButton), new PropertyMetadata(null, OnDropDownContentChanged));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(RadDropDownButton), new PropertyMetadata(false, OnIsOpenChanged));

        private readonly Popup _popup;

        public RadDropDownButton()
        {
            _popup = new Popup { PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
            _popup.Closed += (s, e) => IsOpen = false;
            _popup.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler((s, e) => IsOpen = false));
            AddLogicalChild(_popup);
        }

        public object DropDownContent
        {
            get { return GetValue(DropDownContentProperty); }
            set { SetValue(DropDownContentProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            IsOpen = !IsOpen;
        }

        private static void OnDropDownContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadDropDownButton button = (RadDropDownButton)d;
            button._popup.Child = e.NewValue as UIElement ?? new ContentPresenter { Content = e.NewValue };
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadDropDownButton)d)._popup.IsOpen = (bool)e.NewValue;
        }
    }
}
