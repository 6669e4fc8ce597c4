using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace DrariBex.Common.Helper
{
   /// <summary>
   /// Bit values for FLASHWINFO.dwFlags.
   /// </summary>
   public enum falshType : uint
    {
        FLASHW_STOP = 0, //Stop flashing. The system restores the window to its original state. 
        FALSHW_CAPTION = 1, //Flash the window caption. 
        FLASHW_TRAY = 2, //Flash the taskbar button.
        FLASHW_ALL = 3, //Flash both the window caption and taskbar button.这是FLASHW_CAPTION | FLASHW_TRAY的组合
        FLASHW_PARAM1 = 4, //Reserved.
        FLASHW_PARAM2 = 12, //Reserved.
        /// <summary>
        /// The expression evaluates to 6, so it also sets the FLASHW_TRAY bit.
        /// </summary>
        FLASHW_TIMER = 4 | 2, //Flash continuously, until the FLASHW_STOP flag is set. 
        /// <summary>
        /// The expression evaluates to 14.
        /// </summary>
        FLASHW_TIMERNOFG = 12 | 2 //Flash continuously until the window comes to the foreground. 
    }
    /// <summary>
    /// Flags combine, e.g. Control | Shift = 6; the values follow RegisterHotKey's modifier bits.
    /// </summary>
    [Flags]
    public enum KeyModifiers
    {
        None = 0,
        Alt = 1,
        Control = 2,
        /// <summary>
        /// Alias with the same value as Control.
        /// </summary>
        Ctrl = Control,
        Shift = 4,
        Windows = 8
    }
    /// <summary>
    /// Sequential layout keeps the field order of the native structure; cbSize must hold the
    /// structure size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]//C# structure
    public struct FLASHWINFO
    {
        public uint cbSize;  //size of the structure in bytes.
        public IntPtr hwnd;  //The window to be flashed
        public uint dwFlags; //falshType type.
        public uint uCount; //The number of times to flash the window
        public uint dwTimeout; //flash window in microseconds.
    }
    /// <summary>
    /// 矩形结构。系统定义的函数中，很多参数的类型是RECT结构。
    /// </summary>
    public struct RECT
    {
        /// <summary>
        /// Structs default to sequential layout, so this field order is the order native code sees.
        /// </summary>
        public int Left; //最左坐标
        public int Top; //最上坐标
        public int Right; //最右坐标
        public int Bottom; //最下坐标
    }
}
