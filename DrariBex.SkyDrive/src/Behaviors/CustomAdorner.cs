/*
 * Draws the drag-selection rectangle over the adorned panel. Callers set HighlightArea as the
 * mouse moves, and each change repaints the adorner.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace DrariBex.SkyDrive.Behaviors
{
    /// <summary>
    /// 框选装饰层：在面板上画出鼠标拖出的选择区域
    /// </summary>
    public class CustomAdorner : Adorner
    {
        private Rect highlightArea;

        public CustomAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // The adorner is not hit-testable, so mouse input passes through the overlay to the
            // panel underneath.
            this.IsHitTestVisible = false;
        }

        /// <summary>
        /// 选择区域
        /// </summary>
        public Rect HighlightArea
        {
            get
            {
                return highlightArea;
            }
            set
            {
                highlightArea = value;
                // InvalidateVisual makes WPF call OnRender again so the new rectangle is drawn.
                this.InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // A translucent blue fill with a 1-pixel SteelBlue outline; the low alpha of 0x33
            // keeps the items underneath visible.
            drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(0x33, 0x33, 0x99, 0xFF)), new Pen(Brushes.SteelBlue, 1), highlightArea);
        }
    }
}
