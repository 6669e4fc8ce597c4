using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace DrariBex.SkyDrive.Hepler
{
    /// <summary>
    /// 拖拽辅助类
    /// </summary>
    public class DragDropAdorner : Adorner
    {
        private FrameworkElement mDraggedElement = null;

        /// <summary>
        /// Constructor of DragDropAdorner 
        /// </summary>
        /// <param name="parent">Create by which UIElement</param>
        public DragDropAdorner(UIElement parent)
            : base(parent)
        {
            // The adorner ignores hit testing, so mouse and drop events reach the elements under
            // the cursor.
            this.IsHitTestVisible = false;
            mDraggedElement = parent as FrameworkElement;
        }

        /// <summary>
        /// Draws a copy of the dragged element at the current cursor position
        /// </summary>
        /// <param name="drawingContext">Create element's draw shape</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (mDraggedElement != null)
            {

                // The screen cursor position is read on every render and turned into adorner
                // coordinates. The copy's top-left corner then sits at the cursor.
                Win32.POINT position = new Win32.POINT();

                // If GetCursorPos fails, nothing is drawn on this pass.
                if (Win32.GetCursorPos(ref position))
                {
                    ///current screen position.
                    Point tmpPoint = PointFromScreen(new Point(position.X, position.Y));
                    Rect rectangle = new Rect(tmpPoint.X, tmpPoint.Y, mDraggedElement.ActualWidth, mDraggedElement.ActualHeight);

                    // The VisualBrush paints a live image of the dragged element at its actual
                    // size.
                    VisualBrush visualBrush = new VisualBrush(mDraggedElement);
                    // This push must stay paired with the Pop below, or later drawing keeps the
                    // pushed state.
                    drawingContext.PushOpacity(1);
                    object tmp = mDraggedElement.TryFindResource(SystemColors.HighlightBrushKey);

                    // A transparent pen of width 0 draws no outline around the copy.
                    drawingContext.DrawRectangle(visualBrush, new Pen(Brushes.Transparent, 0), rectangle);
                    drawingContext.Pop();
                }
            }
        }
    }
}
