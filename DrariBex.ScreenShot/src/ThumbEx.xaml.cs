/*
 * Selection rectangle for screenshots that can be moved, resized and drawn on. move_DragDelta
 * drags the whole box inside the canvas size set by SetMaxWidthAndHeight. Thumb_DragDelta and
 * Thumb_DragCompleted pass their thumb's drag events on to listeners. UnEnableDrag switches
 * between adjusting the box and drawing in subcanvas, SetCursor picks the cursor for the drawing
 * tool, and HiddenRect removes the frame before the image is produced.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DrariBex.Common;

namespace DrariBex.ScreenShot
{
    /// <summary>
    /// 截图选区：可拖动、可拉伸，内含绘图画板 subcanvas
    /// </summary>
    public partial class ThumbEx : ThumbExBase
    {
        public ThumbEx()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 选区拖动或拉伸时
        /// </summary>
        public event DragDeltaEventHandler ThumbDragDelta;

        /// <summary>
        /// 选区拖动或拉伸结束时
        /// </summary>
        public event DragCompletedEventHandler ThumbDragComplate;

        /// <summary>
        /// Only relays the event with its original sender; the listeners do the resizing.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (ThumbDragDelta != null)
            {
                ThumbDragDelta(sender, e);
            }
        }

        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (ThumbDragComplate != null)
            {
                ThumbDragComplate(sender, e);
            }
        }

        /// <summary>
        /// 拖动整个选区（不超出画布）
        /// </summary>
        private void move_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The new position is clamped to between 0 and canvasWidth minus Width. For example,
            // on a canvas 1000 wide, a 300-wide box at left 650 dragged by +100 stops at 700. A
            // box wider than the canvas is held at 0.
            double left = Math.Max(0, Math.Min(canvasWidth - Width, Canvas.GetLeft(this) + e.HorizontalChange));
            double top = Math.Max(0, Math.Min(canvasHeight - Height, Canvas.GetTop(this) + e.VerticalChange));
            Canvas.SetLeft(this, left);
            Canvas.SetTop(this, top);
        }

        /// <summary>
        /// 禁止（true）或允许（false）拖动和拉伸选区；禁止时鼠标在画板上绘图
        /// </summary>
        public void UnEnableDrag(bool unEnable)
        {
            // Collapsing the move thumb and disabling grdHandles turns off both moving and
            // resizing.
            move.Visibility = unEnable ? Visibility.Collapsed : Visibility.Visible;
            grdHandles.IsEnabled = !unEnable;
        }

        /// <summary>
        /// 按绘图类型设置鼠标样式
        /// </summary>
        public void SetCursor(ElementType type, int size)
        {
            // None gives an arrow, Text an I-beam, and every other type a cross.
            if (type == ElementType.None)
            {
                subcanvas.Cursor = Cursors.Arrow;
            }
            else if (type == ElementType.Text)
            {
                subcanvas.Cursor = Cursors.IBeam;
            }
            else
            {
                subcanvas.Cursor = Cursors.Cross;
            }
        }

        /// <summary>
        /// 出图前隐藏选区边框、拉伸点和文字框的边框
        /// </summary>
        public void HiddenRect()
        {
            bdRect.Visibility = Visibility.Collapsed;
            grdHandles.Visibility = Visibility.Collapsed;
            foreach (UIElement item in subcanvas.Children)
            {
                // Only TextBox children lose their borders; their text stays as it is.
                TextBox text = item as TextBox;
                if (text != null)
                {
                    text.BorderThickness = new Thickness(0);
                }
            }
            // Layout is updated right away so the hidden parts are already gone from the canvas
            // when the image is produced.
            subcanvas.UpdateLayout();
        }

        /// <summary>
        /// 设置选区能达到的最大宽高
        /// </summary>
        public override void SetMaxWidthAndHeight(double width, double height)
        {
            // The limits are kept for move_DragDelta's clamping, and then the box fills the whole
            // area; for example, 1920 by 1080 gives Width 1920 and Height 1080.
            canvasWidth = width;
            canvasHeight = height;
            MaxHeight = height;
            MaxWidth = width;
            Height = MaxHeight;
            Width = MaxWidth;
        }
    }
}
