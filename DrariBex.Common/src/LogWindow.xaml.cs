/*
 * A window with one shared instance, LogWin. Its AddLog appends text to the log control through
 * the window's dispatcher, so it can be called from any thread, and it adds no line break of its
 * own.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DrariBex.Common
{
    /// <summary>
    /// LogWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LogWindow : Window
    {
        public static readonly LogWindow LogWin = new LogWindow();
        public LogWindow()
        {
            InitializeComponent();
        }

        public void AddLog(String strlog)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                log.Text += strlog;
            }));
        }
    }
}
