/*
 * Base control for a box on a Canvas that the user resizes by dragging its edges and corners and
 * moves with the arrow keys. Each of the eight DragDelta handlers first lets SetBeyondBorder pull
 * an out-of-range size back inside the Min and Max width and height. Only then does it apply the
 * change through SetThumbLeft, SetThumbTop, SetThumbRight or SetThumbBottom. Those helpers keep
 * the box between 0,0 and canvasWidth, canvasHeight, and move Canvas.Left or Top when the left or
 * top edge moves so the opposite edge stays put. The owner must fill canvasWidth and canvasHeight
 * and set Canvas.Left and Top before any drag or key move, since an unset Canvas.Left or Top reads
 * as NaN.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows;
namespace DrariBex.Common
{
    public class ThumbExBase : UserControl
    {
        public ThumbExBase()
        {

        }
        /// <summary>
        /// Right-hand limit for resizing and moving; at its default of 0 every rightward resize or
        /// move is clamped against 0.
        /// </summary>
        public double canvasWidth;
        /// <summary>
        /// Bottom limit for resizing and moving, used the same way as canvasWidth.
        /// </summary>
        public double canvasHeight;
        #region 状态变量
        /// <summary>
        /// Step, in canvas units, for each arrow-key press.
        /// </summary>
        int _velocity = 1;//速度        
        #endregion
        #region 拉拽效果
        public virtual void lt_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // If the size was already out of range, this delta only triggers the correction and is
            // otherwise dropped.
            if (SetBeyondBorder()) return;
            SetThumbLeft(e.HorizontalChange);
            SetThumbTop(e.VerticalChange);
        }
        public virtual void t_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (SetBeyondBorder()) return;
            SetThumbTop(e.VerticalChange);

        }
        public virtual void rt_DragDelta(object sender, DragDeltaEventArgs e)
        {

            if (SetBeyondBorder()) return;
            // The two helpers run independently, so the vertical change can be applied while the
            // horizontal one is rejected by its range check, or the reverse.
            SetThumbTop(e.VerticalChange);

            SetThumbRight(e.HorizontalChange);
        }
        public virtual void r_DragDelta(object sender, DragDeltaEventArgs e)
        {

            if (SetBeyondBorder()) return;

            SetThumbRight(e.HorizontalChange);
        }
        public virtual void rb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (SetBeyondBorder()) return;

            SetThumbRight(e.HorizontalChange);

            SetThumbBottom(e.VerticalChange);
        }
        public virtual void b_DragDelta(object sender, DragDeltaEventArgs e)
        {

            if (SetBeyondBorder()) return;
            SetThumbBottom(e.VerticalChange);
        }
        public virtual void lb_DragDelta(object sender, DragDeltaEventArgs e)
        {

            if (SetBeyondBorder()) return;
            SetThumbLeft(e.HorizontalChange);

            SetThumbBottom(e.VerticalChange);
        }
        public virtual void l_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (SetBeyondBorder()) return;

            SetThumbLeft(e.HorizontalChange);
        }
        #endregion

        #region 方法区
        /// <summary>
        /// 根据垂直偏移量设置高宽
        /// </summary>
        /// <param name="verticalChange"></param>
        void SetThumbTop(double verticalChange)
        {
            // The whole delta is dropped if the new height would leave MinHeight..MaxHeight; it is
            // never partly applied.
            double value = this.Height - verticalChange;
            if (!(value < this.MinHeight) && !(value > this.MaxHeight))
            {
                double top = Canvas.GetTop(this);
                // Dragging past the canvas top pins Top at 0 and grows the height by the old top,
                // keeping the bottom fixed: Height 100 at top 20 dragged by -30 gives top 0 and
                // Height 120, bottom still 120.
                if (top + verticalChange <= 0)
                {
                    Canvas.SetTop(this, 0);
                    this.Height = this.Height + top;
                }
                else
                {
                    // Otherwise the top moves by the delta and the height shrinks by the same
                    // amount, so the bottom edge stays where it was.
                    this.Height = this.Height - verticalChange;
                    Canvas.SetTop(this, top + verticalChange);
                }
            }
        }
        /// <summary>
        /// 根据垂直偏移量设置高宽
        /// </summary>
        /// <param name="verticalChange"></param>
        void SetThumbBottom(double verticalChange)
        {
            double value = this.Height + verticalChange;
            if (!(value < this.MinHeight) && !(value > this.MaxHeight))
            {
                double top = Canvas.GetTop(this);
                // Reaching the canvas bottom sets the height to canvasHeight - top: canvasHeight
                // 500, top 300, Height 150, change 80 gives 530 >= 500, so Height becomes 200.
                if ((top + this.Height + verticalChange) >= canvasHeight)
                {
                    this.Height = this.Height + canvasHeight - this.Height - top;
                    return;
                }
                this.Height = this.Height + verticalChange;
            }
        }
        /// <summary>
        /// 根据水平偏移量设置宽高
        /// </summary>
        /// <param name="horizontalChange"></param>
        void SetThumbLeft(double horizontalChange)
        {
            double value = this.Width - horizontalChange;
            if (!(value < this.MinWidth) && !(value > this.MaxWidth))
            {
                double left = Canvas.GetLeft(this);
                // Same as the top edge: left 20, Width 100 dragged by -30 pins Left at 0 and gives
                // Width 120, keeping the right edge at 120.
                if (left + horizontalChange <= 0)
                {
                    Canvas.SetLeft(this, 0);
                    this.Width = this.Width + left;
                }
                else
                {
                    this.Width = this.Width - horizontalChange;
                    Canvas.SetLeft(this, left + horizontalChange);
                }
            }
        }
        /// <summary>
        /// 根据水平偏移量设置宽高
        /// </summary>
        /// <param name="horizontalChange"></param>
        void SetThumbRight(double horizontalChange)
        {
            double value = this.Width + horizontalChange;
            if (!(value < this.MinWidth) && !(value > this.MaxWidth))
            {
                double left = Canvas.GetLeft(this);
                // Reaching the canvas edge sets Width to canvasWidth - left, so the right edge
                // lands exactly on canvasWidth.
                if ((left + this.Width + horizontalChange) >= canvasWidth)
                {
                    this.Width = this.Width + canvasWidth - this.Width - left;
                    return;
                }
                this.Width = this.Width + horizontalChange;
            }
        }
        /// <summary>
        /// 边界处理
        /// </summary>
        /// <returns></returns>
        bool SetBeyondBorder()
        {
            // All four limits are checked before returning, so one call can fix both width and
            // height; MaxWidth and MaxHeight default to infinity, so only set maximums take
            // effect.
            bool flag = false;
            if (this.Width < this.MinWidth)
            {
                this.Width = this.MinWidth;
                flag = true;
            }
            if (this.Height < this.MinHeight)
            {
                this.Height = this.MinHeight;
                flag = true;
            }
            if (this.Width > this.MaxWidth)
            {
                this.Width = this.MaxWidth;
                flag = true;
            }
            if (this.Height > this.MaxHeight)
            {
                this.Height = this.MaxHeight;
                flag = true;
            }
            return flag;
        }
        /// <summary>
        /// 按键处理
        /// </summary>
        /// <param name="e"></param>
        public void KeyDown(KeyEventArgs e)
        {
            // Only the arrow keys do anything, and the event is not marked handled. This is a
            // plain method, so the owner must call it from its own key handling.
            switch (e.Key)
            {
                case Key.Left:
                    SetHorizontalMove(_velocity * -1);
                    break;
                case Key.Up:
                    SetVerticalMove(_velocity * -1);
                    break;
                case Key.Right:
                    SetHorizontalMove(_velocity);
                    break;
                case Key.Down:
                    SetVerticalMove(_velocity);
                    break;
            }
        }
        /// <summary>
        /// 水平移动
        /// </summary>
        /// <param name="v"></param>
        void SetHorizontalMove(int v)
        {
            double left = Canvas.GetLeft(this);
            left = left + v;
            // Clamps to 0 first, then to canvasWidth - Width: with canvasWidth 400 and Width 100,
            // Left 300 moved by +1 reaches 401 >= 400, so Left stays 300.
            if (left <= 0)
            {
                Canvas.SetLeft(this, 0);
                return;
            }
            if ((left + this.Width) >= canvasWidth)
            {
                Canvas.SetLeft(this, canvasWidth - this.Width);
                return;
            }
            Canvas.SetLeft(this, left);
        }
        /// <summary>
        /// 垂直移动
        /// </summary>
        /// <param name="v"></param>
        void SetVerticalMove(int v)
        {
            double top = Canvas.GetTop(this);
            top = top + v;
            // Same clamping vertically, against 0 and canvasHeight - Height.
            if (top <= 0)
            {
                Canvas.SetTop(this, 0);
                return;
            }
            if ((top + this.Height) >= canvasHeight)
            {
                Canvas.SetTop(this, canvasHeight - this.Height);
                return;
            }
            Canvas.SetTop(this, top);
        }

        /// <summary>
        /// Does nothing here; derived classes may override it.
        /// </summary>
        public virtual void SetMaxWidthAndHeight(double width, double height)
        {

        }
        #endregion
    }
}
