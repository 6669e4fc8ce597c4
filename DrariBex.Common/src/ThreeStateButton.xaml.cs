/*
 * Image button control that shows one of three stacked images by ThreeState value, with an
 * optional radio-button mode. Each State*Source setter loads its image from a URI, and the State
 * setter makes exactly one image visible for Normal, MouseEnter or MouseClick. Mouse handlers move
 * the control between hover, pressed and left states. With IsRadioButton set, a control in
 * MouseClick ignores enter, leave and release, so it stays pressed until outside code assigns
 * State.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace DrariBex.Common
{
    /// <summary>
    /// ThreeStateButton.xaml 的交互逻辑
    /// </summary>
    public partial class ThreeStateButton : UserControl
    {

        /// <summary>
        /// Keeps the assigned string even when it is blank and no image is loaded.
        /// </summary>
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
                // Blank strings leave img1's picture unchanged; an invalid URI string makes the
                // Uri constructor throw. BeginInit/EndInit let UriSource be set before loading
                // starts.
                if (!string.IsNullOrWhiteSpace(strState1Source))
                {
                    BitmapImage backgroundimage = new BitmapImage();
                    backgroundimage.BeginInit();
                    backgroundimage.UriSource = new Uri(State1Source, UriKind.RelativeOrAbsolute);
                    backgroundimage.EndInit();
                    img1.Source = backgroundimage;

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
                // Same loading rule, for the hover image.
                if (!string.IsNullOrWhiteSpace(strState2Source))
                {
                    BitmapImage backgroundimage = new BitmapImage();
                    backgroundimage.BeginInit();
                    backgroundimage.UriSource = new Uri(strState2Source, UriKind.RelativeOrAbsolute);
                    backgroundimage.EndInit();
                    img2.Source = backgroundimage;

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
                // Same loading rule, for the pressed image.
                if (!string.IsNullOrWhiteSpace(strState3Source))
                {
                    BitmapImage backgroundimage = new BitmapImage();
                    backgroundimage.BeginInit();
                    backgroundimage.UriSource = new Uri(strState3Source, UriKind.RelativeOrAbsolute);
                    backgroundimage.EndInit();
                    img3.Source = backgroundimage;

                }
            }
        }
        /// <summary>
        /// Radio mode: makes MouseClick sticky against enter, leave and release.
        /// </summary>
        bool isRadioButton = false;
        public bool IsRadioButton
        {
            get { return isRadioButton; }
            set { isRadioButton = value; }
        }


        ThreeState state;


        public ThreeState State
        {
            get { return state; }
            set
            {
                state = value;
                // Only these three values are matched; each shows one image and collapses the
                // other two.
                if (state == ThreeState.Normal)
                {
                    img1.Visibility = Visibility.Visible;
                    img2.Visibility = Visibility.Collapsed;
                    img3.Visibility = Visibility.Collapsed;
                }
                else if (state == ThreeState.MouseEnter)
                {
                    img1.Visibility = Visibility.Collapsed;
                    img2.Visibility = Visibility.Visible;
                    img3.Visibility = Visibility.Collapsed;

                }
                else if (state == ThreeState.MouseClick)
                {
                    img1.Visibility = Visibility.Collapsed;
                    img2.Visibility = Visibility.Collapsed;
                    img3.Visibility = Visibility.Visible;

                }
            }
        }

        public ThreeStateButton()
        {
            this.InitializeComponent();
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            // A pressed radio button keeps its pressed look when the pointer leaves; a plain
            // button always drops to MouseLeave.
            if (isRadioButton)
            {
                if (State != ThreeState.MouseClick)
                {
                    State = ThreeState.MouseLeave;
                }
            }
            else
            {
                State = ThreeState.MouseLeave;
            }
            
        }

        private void treebtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only a radio button already in MouseClick ignores the release; a radio button in any
            // other state follows the hover rule below.
            if (isRadioButton && State == ThreeState.MouseClick)
            {
                return;
            }
            // Release over the control gives MouseEnter, elsewhere MouseLeave: press and release
            // in place goes MouseClick then MouseEnter.
            if (this.IsMouseOver)
            {
                State = ThreeState.MouseEnter;
            }
            else
            {
                State = ThreeState.MouseLeave;
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing sets MouseClick in either mode.
            State = ThreeState.MouseClick;
        }

        private void UserControl_MouseEnter(object sender,MouseEventArgs e)
        {
            // Entering does not override a pressed radio button.
            if (isRadioButton)
            {
                if (State != ThreeState.MouseClick)
                {
                    State = ThreeState.MouseEnter;
                }
            }
            else
            {
                State = ThreeState.MouseEnter;
            }
        }
    }
}
