using System.Windows;
using System.Windows.Controls;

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

}
