/*
 * Lets a rectangle on a Canvas be resized by eight edge and corner drag handlers, each turning a
 * drag delta into new Width, Height and Canvas Left/Top values. Handlers for the left and top
 * edges move the position and change the size by the opposite amount, so the far edge stays put,
 * and they stop at the canvas origin. Handlers for the right and bottom edges only change the
 * size, and they stop at canvasWidth and canvasHeight. MinWidth/MaxWidth and MinHeight/MaxHeight
 * bound every change, and SetMaxWidthAndHeight sets both the outer bounds and the maxima. Drag
 * events are also re-raised to outside subscribers, and the SizeChanged handler writes the rounded
 * size into the W/H labels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;



namespace DrariBex.Header
{
    /// <summary>
    /// ThumbEx.xaml 的交互逻辑
    /// </summary>
    public partial class ThumbEx : UserControl
    {
        public FrameworkElement ele;

        public ThumbEx()
        {
            InitializeComponent();
        }

        #region Thumb模拟实现拖拽功能
        /// <summary>
        /// Top-left handle: the horizontal part moves the left edge and the vertical part moves the
        /// top edge, each keeping the opposite edge fixed. The horizontal step is only skipped when
        /// the resulting width would leave the min/max range, whereas an out-of-range height ends
        /// the handler before the vertical step.
        /// </summary>
        private void lt_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // If the current size is already outside the limits, the first violated limit is
            // snapped back and the whole delta is dropped. Only one dimension is corrected per
            // event, so a size that is off on both axes takes two drag events to settle.
            if (this.Width < MinWidth)
            {
                this.Width = MinWidth;
                return;
            }
            else if (this.Height < MinHeight)
            {
                this.Height = MinHeight;
                return;
            }
            else if (this.Width > MaxWidth)
            {
                this.Width = MaxWidth;
                return;
            }
            else if (this.Height > MaxHeight)
            {
                this.Height = MaxHeight;
                return;
            }

            // Dragging the left edge to the right gives a positive HorizontalChange and a narrower
            // control, hence Width minus the change.
            if ((this.Width - e.HorizontalChange >= MinWidth) && (this.Width - e.HorizontalChange <= MaxWidth))
            {
                double left = Canvas.GetLeft(this);
                // Stops at the canvas origin. With left 10, width 100 and a change of -15, left
                // would be -5, so left becomes 0 and width 110, keeping the right edge at 110.
                // With a change of +5 the else branch gives width 95 and left 15, and the right
                // edge is again at 110.
                if (left + e.HorizontalChange <= 0)
                {
                    Canvas.SetLeft(this, 0);
                    this.Width = this.Width + left;
                }
                else
                {
                    this.Width = this.Width - e.HorizontalChange;
                    Canvas.SetLeft(this, left + e.HorizontalChange);
                }
            }
            // Same rule vertically: a positive VerticalChange moves the top edge down and shrinks
            // the height.
            if (this.Height - e.VerticalChange < MinHeight)
                return;
            if (this.Height - e.VerticalChange > MaxHeight)
                return;
            double top = Canvas.GetTop(this);
            // Mirrors the left-edge clamp: top 20, height 80 and a change of -30 give top 0 and
            // height 100, with the bottom still at 100.
            if (top + e.VerticalChange <= 0)
            {
                Canvas.SetTop(this, 0);
                this.Height = this.Height + top;
            }
            else
            {
                this.Height = this.Height - e.VerticalChange;
                Canvas.SetTop(this, top + e.VerticalChange);
            }
        }

        /// <summary>
        /// Top edge only: the vertical logic of lt_DragDelta without any width handling.
        /// </summary>
        private void t_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this.Height < MinHeight)
            {
                this.Height = MinHeight;
                return;
            }
            else if (this.Height > MaxHeight)
            {
                this.Height = MaxHeight;
                return;
            }

            if (this.Height - e.VerticalChange < MinHeight)
                return;
            if (this.Height - e.VerticalChange > MaxHeight)
                return;
            double top = Canvas.GetTop(this);
            if (top + e.VerticalChange <= 0)
            {
                Canvas.SetTop(this, 0);
                this.Height = this.Height + top;
            }
            else
            {
                this.Height = this.Height - e.VerticalChange;
                Canvas.SetTop(this, top + e.VerticalChange);
            }
        }

        /// <summary>
        /// Outer bounds used by the right and bottom handlers. SetMaxWidthAndHeight fills them with
        /// the same values it gives MaxWidth and MaxHeight.
        /// </summary>
        public double canvasWidth;
        public double canvasHeight;

        /// <summary>
        /// Top-right handle: the right edge grows toward canvasWidth while the top edge moves as in
        /// lt_DragDelta.
        /// </summary>
        private void rt_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this.Width < MinWidth)
            {
                this.Width = MinWidth;
                return;
            }
            else if (this.Height < MinHeight)
            {
                this.Height = MinHeight;
                return;
            }
            else if (this.Width > MaxWidth)
            {
                this.Width = MaxWidth;
                return;
            }
            else if (this.Height > MaxHeight)
            {
                this.Height = MaxHeight;
                return;
            }

            if ((this.Width + e.HorizontalChange >= MinWidth) && (this.Width + e.HorizontalChange <= MaxWidth))
            {
                #region 约束图片超出固定大小部分
                double cropWidth = Canvas.GetLeft(this);
                // Stops at the canvas's right side. With canvasWidth 300, left 50, width 200 and a
                // change of 60, 50+200+60=310 passes the bound, so width becomes
                // 200+(300-200-50)=250 and the control ends exactly at 300.
                if (cropWidth + this.Width + e.HorizontalChange >= canvasWidth)
                {
                    this.Width = this.Width + (canvasWidth - this.Width - cropWidth);
                }
                else
                {
                    this.Width = this.Width + e.HorizontalChange;
                }
                #endregion
            }

            if (this.Height - e.VerticalChange < MinHeight)
                return;
            if (this.Height - e.VerticalChange > MaxHeight)
                return;
            double top = Canvas.GetTop(this);
            if (top + e.VerticalChange <= 0)
            {
                Canvas.SetTop(this, 0);
                this.Height = this.Height + top;
            }
            else
            {
                this.Height = this.Height - e.VerticalChange;
                Canvas.SetTop(this, top + e.VerticalChange);
            }

        }

        /// <summary>
        /// Right edge only. Unlike the corner handlers, it returns outright when the new width
        /// would leave the min/max range.
        /// </summary>
        private void r_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this.Width < MinWidth)
            {
                this.Width = MinWidth;
                return;
            }
            else if (this.Width > MaxWidth)
            {
                this.Width = MaxWidth;
                return;
            }

            if (this.Width + e.HorizontalChange < MinWidth)
                return;
            if (this.Width + e.HorizontalChange > MaxWidth)
                return;

            #region 约束图片超出固定大小部分
            double cropWidth = Canvas.GetLeft(this);
            if (cropWidth + this.Width + e.HorizontalChange >= canvasWidth)
            {
                this.Width = this.Width + (canvasWidth - this.Width - cropWidth);
            }
            else
            {
                this.Width = this.Width + e.HorizontalChange;
            }
            #endregion
        }

        /// <summary>
        /// Bottom-right handle: both sizes change from a fixed top-left corner, with the width
        /// clamped at canvasWidth and the height at canvasHeight.
        /// </summary>
        private void rb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this.Width < MinWidth)
            {
                this.Width = MinWidth;
                return;
            }
            else if (this.Height < MinHeight)
            {
                this.Height = MinHeight;
                return;
            }
            else if (this.Width > MaxWidth)
            {
                this.Width = MaxWidth;
                return;
            }
            else if (this.Height > MaxHeight)
            {
                this.Height = MaxHeight;
                return;
            }

            if ((this.Width + e.HorizontalChange >= MinWidth) && (this.Width + e.HorizontalChange <= MaxWidth))
            {
                #region 约束图片超出固定大小部分
                double cropWidth = Canvas.GetLeft(this);
                if (cropWidth + this.Width + e.HorizontalChange >= canvasWidth)
                {
                    this.Width = this.Width + (canvasWidth - this.Width - cropWidth);
                }
                else
                {
                    this.Width = this.Width + e.HorizontalChange;
                }
                #endregion
            }

            if (this.Height + e.VerticalChange < MinHeight)
                return;
            if (this.Height + e.VerticalChange > MaxHeight)
                return;

            #region 约束图片超出固定大小部分
            double cropHeight = Canvas.GetTop(this);
            // Height counterpart of the right-side clamp: canvasHeight 200, top 40, height 150 and
            // a change of 20 give 210, so height becomes 160 and the bottom lands on 200.
            if (cropHeight + this.Height + e.VerticalChange >= canvasHeight)
            {
                this.Height = this.Height + (canvasHeight - this.Height - cropHeight);
            }
            else
            {
                this.Height = this.Height + e.VerticalChange;
            }
            #endregion
        }

        /// <summary>
        /// Bottom edge only, using the same height clamp as rb_DragDelta.
        /// </summary>
        private void b_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this.Height < MinHeight)
            {
                this.Height = MinHeight;
                return;
            }
            else if (this.Height > MaxHeight)
            {
                this.Height = MaxHeight;
                return;
            }

            if (this.Height + e.VerticalChange < MinHeight)
                return;
            if (this.Height + e.VerticalChange > MaxHeight)
                return;

            #region 约束图片超出固定大小部分
            double cropHeight = Canvas.GetTop(this);
            if (cropHeight + this.Height + e.VerticalChange >= canvasHeight)
            {
                this.Height = this.Height + (canvasHeight - this.Height - cropHeight);
            }
            else
            {
                this.Height = this.Height + e.VerticalChange;
            }
            #endregion
        }

        /// <summary>
        /// Bottom-left handle: the left edge moves as in lt_DragDelta while the bottom edge grows
        /// toward canvasHeight.
        /// </summary>
        private void lb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this.Width < MinWidth)
            {
                this.Width = MinWidth;
                return;
            }
            else if (this.Height < MinHeight)
            {
                this.Height = MinHeight;
                return;
            }
            else if (this.Width > MaxWidth)
            {
                this.Width = MaxWidth;
                return;
            }
            else if (this.Height > MaxHeight)
            {
                this.Height = MaxHeight;
                return;
            }

            if ((this.Width - e.HorizontalChange >= MinWidth) && (this.Width - e.HorizontalChange <= MaxWidth))
            {
                double left = Canvas.GetLeft(this);
                if (left + e.HorizontalChange <= 0)
                {
                    Canvas.SetLeft(this, 0);
                    this.Width = this.Width + left;
                }
                else
                {
                    this.Width = this.Width - e.HorizontalChange;
                    Canvas.SetLeft(this, left + e.HorizontalChange);
                }
            }

            if (this.Height + e.VerticalChange < MinHeight)
                return;
            if (this.Height + e.VerticalChange > MaxHeight)
                return;

            #region 约束图片超出固定大小部分
            double cropHeight = Canvas.GetTop(this);
            if (cropHeight + this.Height + e.VerticalChange >= canvasHeight)
            {
                this.Height = this.Height + (canvasHeight - this.Height - cropHeight);
            }
            else
            {
                this.Height = this.Height + e.VerticalChange;
            }
            #endregion
        }

        /// <summary>
        /// Left edge only. An out-of-range resulting width ends the handler instead of just
        /// skipping a step.
        /// </summary>
        private void l_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this.Width < MinWidth)
            {
                this.Width = MinWidth;
                return;
            }
            else if (this.Width > MaxWidth)
            {
                this.Width = MaxWidth;
                return;
            }

            if (this.Width - e.HorizontalChange < MinWidth)
                return;
            if (this.Width - e.HorizontalChange > MaxWidth)
                return;
            double left = Canvas.GetLeft(this);
            if (left + e.HorizontalChange <= 0)
            {
                Canvas.SetLeft(this, 0);
                this.Width = this.Width + left;
            }
            else
            {
                this.Width = this.Width - e.HorizontalChange;
                Canvas.SetLeft(this, left + e.HorizontalChange);
            }
        }
        #endregion

        #region DragDelta事件

        /// <summary>
        /// Re-raises the drag delta to outside subscribers with the original sender and arguments.
        /// Nothing is raised when there are no subscribers.
        /// </summary>
        public event DragDeltaEventHandler ThumbDragDelta;
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (ThumbDragDelta != null)
            {
                ThumbDragDelta(sender, e);
            }
        }

        #endregion

        #region DragComplete事件

        /// <summary>
        /// Re-raised from Thumb_DragCompleted in the same way, so listeners can act once a drag
        /// ends.
        /// </summary>
        public event DragCompletedEventHandler ThumbDragComplate;

        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (ThumbDragComplate != null)
            {
                ThumbDragComplate(sender, e);
            }
        }
        #endregion

        /// <summary>
        /// 设置拖拽源最大能达到的宽高
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void SetMaxWidthAndHeight(double width, double height)
        {
            // The given size becomes both the outer bound for the right and bottom handlers and
            // the maximum size.
            canvasWidth = width;
            canvasHeight = height;
            MaxHeight = height;
            MaxWidth = width;
            // Starts the control at its largest size, filling the given area.
            Height = MaxHeight;
            Width = MaxWidth;
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Math.Round with no mode rounds halves to even, so a width of 122.5 shows as W:122
            // and 123.5 shows as W:124.
            txtW.Text = string.Format("W:{0}", Math.Round(Width, 0));
            txtH.Text = string.Format("H:{0}", Math.Round(Height, 0));
        }
    }
}
