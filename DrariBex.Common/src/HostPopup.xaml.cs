/*
 * Hosts one child element in an owned window that fades in over 0.3 s after loading and fades out
 * over 0.3 s before it really closes. The first close request is cancelled and starts the fade-out
 * storyboard. That storyboard's Completed handler sets IsCloseFlag and calls Close again, and this
 * second call goes through. On load the window is sized and placed over the owner's content. After
 * that, every move of this window is mirrored onto the application's main window. InitChild puts
 * the window in the child's Tag, and the Closed handler clears that Tag and removes the children.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DrariBex.Common
{
    public partial class HostPopup : Window
    {
        /// <summary>
        /// Both storyboards animate this window's Opacity. They are built once in the constructor
        /// and reused for every fade.
        /// </summary>
        Storyboard fadeInStoryboard;
        Storyboard fadeOutStoryboard;
        /// <summary>
        /// Set at the end of HostPopup_Loaded. Until then Window_LocationChanged ignores moves, so
        /// the initial positioning does not shift the main window.
        /// </summary>
        bool isInited;

        /// <summary>
        /// Static, so it is shared by every HostPopup. While it is true, mouse dragging is disabled
        /// for all of them.
        /// </summary>
        public static bool IsFullScreen = false;

        /// <summary>
        /// Becomes true only when the fade-out finishes. While it is false, HostPopup_Closing
        /// cancels every close attempt.
        /// </summary>
        public bool IsCloseFlag { get; private set; }

        public bool IsContentVisible
        {
            get;
            set;
        }

        /// <summary>
        /// Same setup as the overload below, except that the owner is always
        /// Application.Current.MainWindow.
        /// </summary>
        public HostPopup()
        {
            InitializeComponent();
            IsCloseFlag = false;
            IsContentVisible = false;
            fadeInStoryboard = new Storyboard();
            fadeInStoryboard.Completed += new EventHandler(this.fadeInStoryboard_Completed);
            // Animates Opacity from 0 to 1 in 0.3 s. The fade-out storyboard does the reverse,
            // from 1 to 0.
            DoubleAnimation fadeInDoubleAnimation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(0.3)));
            Storyboard.SetTarget(fadeInDoubleAnimation, this);
            Storyboard.SetTargetProperty(fadeInDoubleAnimation, new PropertyPath(OpacityProperty));
            fadeInStoryboard.Children.Add(fadeInDoubleAnimation);

            fadeOutStoryboard = new Storyboard();
            fadeOutStoryboard.Completed += new EventHandler(this.fadeOutStoryboard_Completed);
            DoubleAnimation fadeOutDoubleAnimation = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.3)));
            Storyboard.SetTarget(fadeOutDoubleAnimation, this);
            Storyboard.SetTargetProperty(fadeOutDoubleAnimation, new PropertyPath(OpacityProperty));
            fadeOutStoryboard.Children.Add(fadeOutDoubleAnimation);

            this.Loaded += new RoutedEventHandler(HostPopup_Loaded);
            this.Closed += new EventHandler(HostPopup_Closed);
            this.Closing += new System.ComponentModel.CancelEventHandler(HostPopup_Closing);

            this.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.ContentRendered += new EventHandler(this.HostPopup_ContentRendered);
        }

        /// <summary>
        /// Writing new HostPopup() with no argument binds to the parameterless constructor above,
        /// not to this one.
        /// </summary>
        public HostPopup(Window window = null)
        {
            InitializeComponent();
            IsCloseFlag = false;
            IsContentVisible = false;
            fadeInStoryboard = new Storyboard();
            fadeInStoryboard.Completed += new EventHandler(this.fadeInStoryboard_Completed);
            DoubleAnimation fadeInDoubleAnimation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(0.3)));
            Storyboard.SetTarget(fadeInDoubleAnimation, this);
            Storyboard.SetTargetProperty(fadeInDoubleAnimation, new PropertyPath(OpacityProperty));
            fadeInStoryboard.Children.Add(fadeInDoubleAnimation);

            fadeOutStoryboard = new Storyboard();
            fadeOutStoryboard.Completed += new EventHandler(this.fadeOutStoryboard_Completed);
            DoubleAnimation fadeOutDoubleAnimation = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.3)));
            Storyboard.SetTarget(fadeOutDoubleAnimation, this);
            Storyboard.SetTargetProperty(fadeOutDoubleAnimation, new PropertyPath(OpacityProperty));
            fadeOutStoryboard.Children.Add(fadeOutDoubleAnimation);

            this.Loaded += new RoutedEventHandler(HostPopup_Loaded);
            this.Closed += new EventHandler(HostPopup_Closed);
            this.Closing += new System.ComponentModel.CancelEventHandler(HostPopup_Closing);
            this.Owner = window;
            // A null argument falls back to the application's main window.
            if (window == null)
            {
                this.Owner = Application.Current.MainWindow;
            }
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.ContentRendered += new EventHandler(this.HostPopup_ContentRendered);
        }

        void HostPopup_ContentRendered(object sender, EventArgs e)
        {
            IsContentVisible = true;
        }

        /// <summary>
        /// On the first close request the close is cancelled and the fade-out starts. The real
        /// close happens in fadeOutStoryboard_Completed.
        /// </summary>
        void HostPopup_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!this.IsCloseFlag)
            {
                e.Cancel = true;
                FadeOut();
            }
        }

        /// <summary>
        /// The flag is set before Close so that HostPopup_Closing lets this second request through
        /// instead of starting another fade-out.
        /// </summary>
        void fadeOutStoryboard_Completed(object sender, EventArgs e)
        {
            this.IsCloseFlag = true;
            this.Close();
        }

        void fadeInStoryboard_Completed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Queued on the window's dispatcher at Render priority, so the call returns before the
        /// animation begins.
        /// </summary>
        public void FadeIn()
        {
            this.Dispatcher.BeginInvoke(new Action(fadeInStoryboard.Begin), System.Windows.Threading.DispatcherPriority.Render);
        }

        public void FadeOut()
        {
            this.Dispatcher.BeginInvoke(new Action(fadeOutStoryboard.Begin), System.Windows.Threading.DispatcherPriority.Render);
        }

        private double oldTop = 0;
        private double oldLeft = 0;

        /// <summary>
        /// Makes the window cover the owner's content: it copies the content's ActualWidth and
        /// ActualHeight and moves to its top-left corner on screen.
        /// </summary>
        void HostPopup_Loaded(object sender, RoutedEventArgs e)
        {
            Window owner = (Window)this.Owner;
            if (owner != null)
            {
                FrameworkElement ownerFrameworkElement = owner.Content as FrameworkElement;

                if (ownerFrameworkElement != null)
                {
                    this.Width = ownerFrameworkElement.ActualWidth;
                    this.Height = ownerFrameworkElement.ActualHeight;
                    System.Windows.Point p = ownerFrameworkElement.PointToScreen(new Point(0, 0));
                    this.Left = p.X;
                    this.Top = p.Y;
                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                    {
                        // PointToScreen gives device pixels, so each coordinate is scaled by
                        // 96/DPI to get WPF units. At 144 DPI, a screen point (300, 150) becomes
                        // Left 200, Top 100. The unscaled values set just above are overwritten
                        // here.
                        this.Left = p.X *= 96.0 / g.DpiX;
                        this.Top = p.Y *= 96.0 / g.DpiY;

                    }
                    // These values are the baseline that Window_LocationChanged subtracts from the
                    // new position.
                    oldLeft = this.Left;
                    oldTop = this.Top;
                }
            }
            // The fade-in runs even when there is no owner or its content is not a
            // FrameworkElement.
            FadeIn();
            isInited = true;
        }
        /// <summary>
        /// Clears the Tag of the first child, but only when that child is a Control. Then it
        /// removes all children and drops the owner reference.
        /// </summary>
        void HostPopup_Closed(object sender, EventArgs e)
        {
            if (grdChild.Children != null && grdChild.Children.Count != 0)
            {
                Control ctl = grdChild.Children[0] as Control;
                if (ctl != null)
                {
                    ctl.Tag = null;
                }
                grdChild.Children.Clear();
            }

            this.Owner = null;
        }

        /// <summary>
        /// The window goes into the child's Tag before the child is added. The Escape handler and
        /// the Closed handler only look at the first child in grdChild.
        /// </summary>
        public void InitChild(FrameworkElement ctrl)
        {
            ctrl.Tag = this;
            grdChild.Children.Add(ctrl);
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape calls CloseOwner on the first child. Nothing happens when the grid is empty.
            if (e.Key == System.Windows.Input.Key.Escape && grdChild.Children!=null && grdChild.Children.Count!=0)
            {
                (grdChild.Children[0] as FrameworkElement).CloseOwner();
            }
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove is skipped while IsFullScreen is set. A drag raises Window_LocationChanged.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && !IsFullScreen)
                this.DragMove();
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            if (isInited)
            {
                // Moves the main window by the same offset as this window. For example, if this
                // window goes from Left 200 to 250, the main window's Left gains 50. The new
                // position then becomes the baseline for the next move.
                Application.Current.MainWindow.Top = Application.Current.MainWindow.Top + (this.Top - oldTop);
                Application.Current.MainWindow.Left = Application.Current.MainWindow.Left + (this.Left - oldLeft);
                oldTop = this.Top;
                oldLeft = this.Left;
            }

        }
    }
}
