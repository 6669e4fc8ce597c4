/*
 * Image button control with an optional text label, three state images (img1 to img3) and four
 * separately drawn edges, bdLeft, bdTop, bdRight and bdBottom. Mouse handlers map enter, leave,
 * left-button press and release straight to MouseEnter, MouseLeave, MouseClick and MouseUp, with
 * no radio mode. The State setter picks the visible image and shows or hides the edges. When
 * UseOpacity is on, it also gives the edges unequal opacities whose pattern flips between hover
 * and press. ImageWidth and ImageHeight are read only inside the State*Source setters, so they
 * must be assigned before the sources for the sizes to take effect.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Input;
namespace DrariBex.Common
{
    /// <summary>
    /// ThreeStateBorderButton.xaml 的交互逻辑
    /// </summary>
    public partial class ThreeStateBorderButton : UserControl
    {
        /// <summary>
        /// Explicit image width; 0 or less, the default, makes the source setters copy the
        /// control's Width instead.
        /// </summary>
        double imageWidth;

        /// <summary>
        /// Plain property: changing it later does not resize images that were already loaded.
        /// </summary>
        public double ImageWidth
        {
            get { return imageWidth; }
            set { imageWidth = value; }
        }
        /// <summary>
        /// Explicit image height; 0 or less falls back to the control's Height in the source
        /// setters.
        /// </summary>
        double imageHeight;

        public double ImageHeight
        {
            get { return imageHeight; }
            set { imageHeight = value; }
        }

        /// <summary>
        /// This default margin is not pushed to griImage until the setter runs.
        /// </summary>
        Thickness imageMargin = new Thickness(0);

        public Thickness ImageMargin
        {
            get { return imageMargin; }
            set { imageMargin = value;
            griImage.Margin = imageMargin;
            }
        }
        /// <summary>
        /// Brush for all four edges; the transparent default reaches the edges only through the
        /// setter.
        /// </summary>
        Brush borderColor = new SolidColorBrush(Colors.Transparent);
        public Brush BorderColor
        {
            get { return borderColor; }
            set { borderColor = value;
            bdLeft.BorderBrush = borderColor;
            bdTop.BorderBrush = borderColor;
            bdRight.BorderBrush = borderColor;
            bdBottom.BorderBrush = borderColor;
            }
        }

        /// <summary>
        /// Read each time State is set; when false the edge opacities are not touched, so the last
        /// values applied stay in effect.
        /// </summary>
        bool useOpacity = false;
        public bool UseOpacity
        {
            get { return useOpacity; }
            set { useOpacity = value; }
        }

        string buttonName = "";
        public string ButtonName
        {
            get { return buttonName; }
            set
            {
                buttonName = value;
                // A non-blank name is shown with an 8-unit gap from the image. A blank one only
                // zeroes the margin and leaves Text as it was.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    txbButtonName.Text = buttonName;
                    txbButtonName.Margin = new Thickness(8, 0, 0, 0);
                }
                else
                {
                    txbButtonName.Margin = new Thickness(0);
                }
            }
        }

        Brush buttonNameColor = new SolidColorBrush(Colors.Black);
        public Brush ButtonNameColor
        {
            get { return buttonNameColor; }
            set
            {
                // Applied to the text block immediately; the black default is applied only when
                // this setter runs.
                buttonNameColor = value; txbButtonName.Foreground = buttonNameColor;
            }
        }

        string strState1Source;
        public string State1Source
        {
            get
            {
                return strState1Source;
            }
            set
            {
                strState1Source = value;
                // Blank values store the string but load nothing and leave img1's size unchanged.
                if (!string.IsNullOrWhiteSpace(strState1Source))
                {
                    BitmapImage backgroundimage = new BitmapImage();
                    backgroundimage.BeginInit();
                    backgroundimage.UriSource = new Uri(State1Source, UriKind.RelativeOrAbsolute);
                    backgroundimage.EndInit();
                    img1.Source = backgroundimage;
                    // Size rule shared by all three source setters: a positive ImageHeight or
                    // ImageWidth wins, otherwise the control's own Height or Width is copied. If
                    // the control has no explicit size that value is NaN, which leaves the image
                    // sizing itself.
                    if (imageHeight > 0)
                    {
                        img1.Height = imageHeight;
                    }
                    else
                    {
                        img1.Height = this.Height;
                    }
                    if (imageWidth > 0)
                    {
                        img1.Width = imageWidth;
                    }
                    else
                    {
                        img1.Width = this.Width;
                    }

                }
            }
        }

        string strState2Source;
        public string State2Source
        {
            get
            {
                return strState2Source;
            }
            set
            {
                strState2Source = value;
                // Same load-and-size rule as State1Source, for the MouseEnter image.
                if (!string.IsNullOrWhiteSpace(strState2Source))
                {
                    BitmapImage backgroundimage = new BitmapImage();
                    backgroundimage.BeginInit();
                    backgroundimage.UriSource = new Uri(strState2Source, UriKind.RelativeOrAbsolute);
                    backgroundimage.EndInit();
                    img2.Source = backgroundimage;
                    if (imageHeight > 0)
                    {
                        img2.Height = imageHeight;
                    }
                    else
                    {
                        img2.Height = this.Height;
                    }
                    if (imageWidth > 0)
                    {
                        img2.Width = imageWidth;
                    }
                    else
                    {
                        img2.Width = this.Width;
                    }


                }
            }
        }


        string strState3Source;
        public string State3Source
        {
            get
            {
                return strState3Source;
            }
            set
            {
                strState3Source = value;
                // Same load-and-size rule, for the image used by both MouseClick and MouseUp.
                if (!string.IsNullOrWhiteSpace(strState3Source))
                {
                    BitmapImage backgroundimage = new BitmapImage();

                    backgroundimage.BeginInit();
                    backgroundimage.UriSource = new Uri(strState3Source, UriKind.RelativeOrAbsolute);
                    backgroundimage.EndInit();
                    img3.Source = backgroundimage;
                    if (imageHeight > 0)
                    {
                        img3.Height = imageHeight;
                    }
                    else
                    {
                        img3.Height = this.Height;
                    }
                    if (imageWidth > 0)
                    {
                        img3.Width = imageWidth;
                    }
                    else
                    {
                        img3.Width = this.Width;
                    }

                }
            }
        }

        ThreeState state;


        public ThreeState State
        {
            get { return state; }
            set
            {
                state = value;
                // Normal shows img1 and hides the edges with Hidden rather than Collapsed, so they
                // keep their layout space and showing them again does not change the layout.
                if (state == ThreeState.Normal)
                {
                    img1.Visibility = Visibility.Visible;
                    img2.Visibility = Visibility.Collapsed;
                    img3.Visibility = Visibility.Collapsed;
                    bdLeft.Visibility = Visibility.Hidden;
                    bdTop.Visibility = Visibility.Hidden;
                    bdRight.Visibility = Visibility.Hidden;
                    bdBottom.Visibility = Visibility.Hidden;
                }
                else if (state == ThreeState.MouseEnter)
                {
                    img1.Visibility = Visibility.Collapsed;
                    img2.Visibility = Visibility.Visible;
                    img3.Visibility = Visibility.Collapsed;
                    bdLeft.Visibility = Visibility.Visible;
                    bdTop.Visibility = Visibility.Visible;
                    bdRight.Visibility = Visibility.Visible;
                    bdBottom.Visibility = Visibility.Visible;
                    // Hover opacities: bottom 1, left 0.6, right 0.45, top 0.3.
                    if (UseOpacity)
                    {
                        bdTop.Opacity = 0.3;
                        bdLeft.Opacity = 0.6;
                        bdRight.Opacity = 0.45;
                        bdBottom.Opacity = 1;
                    }
                }
                else if (state == ThreeState.MouseClick)
                {
                    img1.Visibility = Visibility.Collapsed;
                    img2.Visibility = Visibility.Collapsed;
                    img3.Visibility = Visibility.Visible;
                    bdLeft.Visibility = Visibility.Visible;
                    bdTop.Visibility = Visibility.Visible;
                    bdRight.Visibility = Visibility.Visible;
                    bdBottom.Visibility = Visibility.Visible;
                    // Pressing reverses that pattern: top 1, right 0.6, left 0.45, bottom 0.3.
                    if (UseOpacity)
                    {
                        bdTop.Opacity = 1;
                        bdLeft.Opacity = 0.45;
                        bdRight.Opacity = 0.6;
                        bdBottom.Opacity = 0.3;
                    }
                }
                else if (state == ThreeState.MouseUp)
                {
                    // After release the control keeps the pressed image img3 but returns the edges
                    // to the hover opacities.
                    img1.Visibility = Visibility.Collapsed;
                    img2.Visibility = Visibility.Collapsed;
                    img3.Visibility = Visibility.Visible;
                    bdLeft.Visibility = Visibility.Visible;
                    bdTop.Visibility = Visibility.Visible;
                    bdRight.Visibility = Visibility.Visible;
                    bdBottom.Visibility = Visibility.Visible;
                    if (UseOpacity)
                    {
                        bdTop.Opacity = 0.3;
                        bdLeft.Opacity = 0.6;
                        bdRight.Opacity = 0.45;
                        bdBottom.Opacity = 1;
                    }
                }
            }

        }
        public ThreeStateBorderButton()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Enter, leave, press and release each set their state without conditions, so the latest
        /// of these mouse events decides the look.
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            State = ThreeState.MouseEnter;
        }
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            State = ThreeState.MouseLeave;
        }
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            State = ThreeState.MouseClick;
        }

        private void treebtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            State = ThreeState.MouseUp;
        }
    }


}
