/*
 * Lets the user draw on a canvas with rectangles, ellipses, arrows, freehand strokes, mosaic
 * strokes and text boxes. A pop_ method sets the tool state (type, size, colour or mosaic cell
 * size), and the next left press on the bare canvas reads it to create an element. That element is
 * added as the last child. While the button is held, mouse moves grow it, and the release clears
 * it. Undo removes the last child, so elements, text boxes included, are undone newest first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DrariBex.ScreenShot
{
    public enum ElementType
    {
        Rectangle, Ellipse, Arrow, Brush, Text, Masic,None,
    }
    public enum CanvasState
    {
        Drag, Edit
    }

    /// <summary>
    /// 截图上的绘图画板：矩形、椭圆、箭头、画刷、文字、马赛克，可逐个撤销
    /// </summary>
    public class DrawPanel : Canvas
    {
        /// <summary>
        /// None makes presses do nothing until a pop_ method picks a tool.
        /// </summary>
        private ElementType type = ElementType.None;
        private int size = 1;
        private Color color = Colors.Red;
        /// <summary>
        /// Mosaic cell size. The brush tile is twice this, so 12 gives a 24 by 24 tile of four
        /// 12-unit squares.
        /// </summary>
        private double masicValue = 12;
        private Point start;
        /// <summary>
        /// The shape being dragged; it is null when no drag is in progress, and OnMouseMove checks
        /// for that.
        /// </summary>
        private Shape current;

        /// <summary>
        /// 选择绘图类型、线宽（文字为字号）和颜色
        /// </summary>
        public void pop_DrawShape(ElementType type, int size, Color color)
        {
            this.type = type;
            this.size = size;
            this.color = color;
        }

        /// <summary>
        /// 选择马赛克：笔宽和格子大小
        /// </summary>
        public void pop_DrawMasic(ElementType type, int size, double masicValue)
        {
            // Colour is left unchanged, since the mosaic stroke uses its own brush instead.
            this.type = type;
            this.size = size;
            this.masicValue = masicValue;
        }

        /// <summary>
        /// 撤销最后画的一个
        /// </summary>
        public void pop_RollBack()
        {
            // Guard so that undo on an empty canvas does nothing.
            if (Children.Count > 0)
            {
                Children.RemoveAt(Children.Count - 1);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Clicks that land on an existing child, such as a text box being edited, are skipped
            // so they do not start a new element.
            if (type == ElementType.None || e.Source != this)
            {
                return;
            }
            start = e.GetPosition(this);
            Brush brush = new SolidColorBrush(color);
            if (type == ElementType.Text)
            {
                TextBox text = new TextBox { Foreground = brush, BorderBrush = brush, FontSize = size, Background = Brushes.Transparent, MinWidth = 40, AcceptsReturn = true };
                SetLeft(text, start.X);
                SetTop(text, start.Y);
                Children.Add(text);
                // Focus is queued on the dispatcher so that it runs after this mouse event
                // finishes.
                Dispatcher.BeginInvoke(new Action(() => text.Focus()));
            }
            else
            {
                if (type == ElementType.Rectangle)
                {
                    current = new Rectangle { Stroke = brush, StrokeThickness = size };
                }
                else if (type == ElementType.Ellipse)
                {
                    current = new Ellipse { Stroke = brush, StrokeThickness = size };
                }
                else if (type == ElementType.Arrow)
                {
                    // The path has no Data until the first move sets it, so a click without a drag
                    // leaves an empty path.
                    current = new Path { Stroke = brush, Fill = brush, StrokeThickness = size };
                }
                else
                {
                    Polyline line = new Polyline { StrokeThickness = size, StrokeLineJoin = PenLineJoin.Round, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round };
                    line.Stroke = type == ElementType.Masic ? MasicBrush() : brush;
                    if (type == ElementType.Masic)
                    {
                        // The mosaic stroke is four times the chosen size, so size 3 gives a
                        // stroke 12 wide.
                        line.StrokeThickness = size * 4;
                    }
                    line.Points.Add(start);
                    current = line;
                }
                Children.Add(current);
                // Capturing keeps moves and the release coming here even when the pointer leaves
                // the canvas.
                CaptureMouse();
            }
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (current == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Point p = e.GetPosition(this);
            if (current is Polyline)
            {
                ((Polyline)current).Points.Add(p);
            }
            else if (current is Path)
            {
                ((Path)current).Data = ArrowGeometry(start, p);
            }
            else
            {
                // Min and Abs allow a drag in any direction: start (100,50) and p (60,80) give
                // left 60, top 50, width 40 and height 30.
                SetLeft(current, Math.Min(start.X, p.X));
                SetTop(current, Math.Min(start.Y, p.Y));
                current.Width = Math.Abs(p.X - start.X);
                current.Height = Math.Abs(p.Y - start.Y);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Every left release ends the drag, whether or not anything was drawn.
            current = null;
            ReleaseMouseCapture();
        }

        /// <summary>
        /// 箭头：线段加三角形箭头
        /// </summary>
        private Geometry ArrowGeometry(Point from, Point to)
        {
            Vector v = to - from;
            StreamGeometry geometry = new StreamGeometry();
            // Drags shorter than one unit return an empty geometry, so a zero vector never reaches
            // Normalize.
            if (v.Length < 1)
            {
                return geometry;
            }
            v.Normalize();
            // The head length grows with the line width (size 2 gives 12). n is half the head
            // length, perpendicular to the shaft, so the head's base is as wide as the head is
            // long.
            double head = 6 + size * 3;
            Vector n = new Vector(-v.Y, v.X) * head / 2;
            Point b = to - v * head;
            using (StreamGeometryContext c = geometry.Open())
            {
                // The shaft is an open, unfilled figure from the start point to the head's base.
                // The head is a separate closed triangle, so only the head takes the Path's fill.
                c.BeginFigure(from, false, false);
                c.LineTo(b, true, false);
                c.BeginFigure(to, true, true);
                c.LineTo(b + n, true, false);
                c.LineTo(b - n, true, false);
            }
            return geometry;
        }

        /// <summary>
        /// 马赛克笔刷：边长为 masicValue 的深浅方格
        /// </summary>
        private Brush MasicBrush()
        {
            DrawingGroup group = new DrawingGroup();
            // A 2 by 2 grey square with darker cells at (0,0) and (1,1) forms a checkerboard. The
            // Viewport scales it so that each cell is masicValue wide.
            group.Children.Add(new GeometryDrawing(Brushes.Gray, null, new RectangleGeometry(new Rect(0, 0, 2, 2))));
            group.Children.Add(new GeometryDrawing(Brushes.DarkGray, null, new RectangleGeometry(new Rect(0, 0, 1, 1))));
            group.Children.Add(new GeometryDrawing(Brushes.DarkGray, null, new RectangleGeometry(new Rect(1, 1, 1, 1))));
            return new DrawingBrush(group)
            {
                TileMode = TileMode.Tile,
                Viewport = new Rect(0, 0, masicValue * 2, masicValue * 2),
                ViewportUnits = BrushMappingMode.Absolute,
            };
        }
    }
}
