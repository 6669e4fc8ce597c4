/*
 * Code-behind for a screenshot editing toolbar. Tool radio buttons choose the current element
 * type, and the color, width, slider and font-size pickers change the settings held in the etype,
 * color, ishapesize, op and fontsie fields. After each change, DrawShapes reports the current type
 * and settings to the host through DrawShape or DrawMasic. The host must subscribe to these events
 * and to the forwarded button events (RollBack, btnOKClick, btnSaveClick, btnRestoreClick,
 * btnCancelClick) to react to the toolbar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DrariBex.ScreenShot
{
    public partial class CapEditUserCtrl
    {
        /// <summary>
        /// Selects which event DrawShapes raises and which size value it sends; None means no
        /// drawing tool is active.
        /// </summary>
        private ElementType etype = ElementType.None;

        /// <summary>
        /// 颜色
        /// </summary>
        private Color color = Colors.Red;
        /// <summary>
        /// Starts at 1, but the width buttons only ever set it to 2, 4 or 8. It is sent as the
        /// stroke width for shapes and as the int argument of DrawMasic.
        /// </summary>
        private int ishapesize = 1;
        /// <summary>
        /// Holds the slider value and is sent only through DrawMasic; it stays 12 until the slider
        /// first changes.
        /// </summary>
        private double op = 12;
        /// <summary>
        /// Sent in place of the width when etype is Text.
        /// </summary>
        private int fontsie = 12;

        public CapEditUserCtrl()
        {
            InitializeComponent();
            // The toolbar opens with the mouse (no-tool) button selected.
            this.rbtnMouse.IsChecked = true;
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Carries type, a size (stroke width, or font size for Text) and color. It is raised for
        /// every type except Masic, None included.
        /// </summary>
        public event Action<ElementType, int, Color> DrawShape;
        /// <summary>
        /// Carries type, the width from ishapesize and the slider value; no color is sent.
        /// </summary>
        public event Action<ElementType, int, double> DrawMasic;
        public event Action RollBack;
        /// <summary>
        /// 回退
        /// </summary>
        private void btnRollBack_Click(object sender, RoutedEventArgs e)
        {
            if (RollBack != null)
            {
                RollBack();
            }
        }

        #region  颜色
        private void rbtnBlack_Click(object sender, RoutedEventArgs e)
        {
            // Expects the sender to be a RadButton whose Content is a Rectangle; any other sender
            // or content would fail on the next lines.
            var btn = sender as Telerik.Windows.Controls.RadButton;
            var ret = btn.Content as System.Windows.Shapes.Rectangle;
            // Copies the swatch fill to rbtnDefault as a preview, then turns the brush back into a
            // Color with Telerik's ColorToBrushConverter.ConvertBack.
            this.rbtnDefault.Background = ret.Fill;
            var cv = new Telerik.Windows.Controls.ColorToBrushConverter();
            this.color = (Color)cv.ConvertBack(ret.Fill, typeof(Color), null, null);
            DrawShapes();
        }


        /// <summary>
        /// 宽度
        /// </summary>
        private void rbtnShapeSize_Checked(object sender, RoutedEventArgs e)
        {
            var rtb = sender as Telerik.Windows.Controls.RadRadioButton;
            // Compares the ToolTip text exactly with the three labels small, medium and large. An
            // unmatched tooltip leaves the width unchanged but still calls DrawShapes.
            if (rtb.ToolTip.ToString() == "小")
            {
                this.ishapesize = 2;
            }
            else if (rtb.ToolTip.ToString() == "中")
            {
                this.ishapesize = 4;
            }
            else if (rtb.ToolTip.ToString() == "大")
            {
                this.ishapesize = 8;
            }

            DrawShapes();
        }

        private void radsilder_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.op = e.NewValue;
            DrawShapes();
        }

        private void cmbFontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first added item is read. Its content must be integer text, for example
            // "16" gives 16, because int.Parse throws on anything else.
            if (e.AddedItems != null)
            {
                var cmb = e.AddedItems[0] as System.Windows.Controls.ComboBoxItem;
                this.fontsie = int.Parse(cmb.Content.ToString());
                DrawShapes();
            }
        }

        #endregion



        /// <summary>
        /// Example: etype Text with fontsie 16 raises DrawShape(Text, 16, color). Masic with
        /// ishapesize 4 and op 12 raises DrawMasic(Masic, 4, 12). Rectangle with ishapesize 8
        /// raises DrawShape(Rectangle, 8, color). Nothing happens if the matching event has no
        /// subscribers.
        /// </summary>
        private void DrawShapes()
        {
            if (this.etype == ElementType.Masic)
            {
                if (DrawMasic != null)
                {
                    DrawMasic(this.etype, this.ishapesize, this.op);
                }
            }
            else if (this.etype == ElementType.Text)
            {
                if (DrawShape != null)
                {
                    DrawShape(this.etype, this.fontsie, this.color);
                }
            }
            else
            {
                if (DrawShape != null)
                {
                    DrawShape(this.etype, this.ishapesize, this.color);
                }
            }
        }

        #region 保存

        public event RoutedEventHandler btnOKClick;
        /// <summary>
        /// Passes the original sender and arguments on unchanged; btnSave_Click and btnCancel_Click
        /// do the same.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (btnOKClick != null)
            {
                btnOKClick(sender, e);
            }
        }
        #endregion

        public event RoutedEventHandler btnSaveClick;
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (btnSaveClick != null)
            {
                btnSaveClick(sender, e);
            }
        }
        #region 恢复

        public event RoutedEventHandler btnRestoreClick;
        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            // Unchecks every tool button, mouse included, before telling the host. etype is not
            // reset here, so it keeps the last tool's value.
            this.rbtnArrow.IsChecked = false;
            this.rbtnRect.IsChecked = false;
            this.rbtnClli.IsChecked = false;
            this.rbtnBrush.IsChecked = false;
            this.rbtnText.IsChecked = false;
            this.rbtnMasic.IsChecked = false;
            this.rbtnMouse.IsChecked = false;

            if (btnRestoreClick != null)
            {
                btnRestoreClick(sender, e);
            }
        }
        #endregion

        #region 取消

        public event RoutedEventHandler btnCancelClick;
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (btnCancelClick != null)
            {
                btnCancelClick(sender, e);
            }
        }
        #endregion


        /// <summary>
        /// Each tool handler shows the detail panel and only the sub-panels that tool uses. It sets
        /// etype before DrawShapes so the raised event already reports the new tool.
        /// </summary>
        private void rbtnRect_Checked(object sender, RoutedEventArgs e)
        {
            this.grdDetail.Visibility = Visibility.Visible;
            this.grdColor.Visibility = Visibility.Visible; ;
            this.grdShapeSize.Visibility = Visibility.Visible;
            this.grdFontSize.Visibility = Visibility.Collapsed;
            this.grdOpacityMask.Visibility = Visibility.Collapsed;
            this.etype = ElementType.Rectangle;
            DrawShapes();
        }

        private void rbtnClli_Checked(object sender, RoutedEventArgs e)
        {
            this.grdDetail.Visibility = Visibility.Visible;
            this.grdColor.Visibility = Visibility.Visible; ;
            this.grdShapeSize.Visibility = Visibility.Visible;
            this.grdFontSize.Visibility = Visibility.Collapsed;
            this.grdOpacityMask.Visibility = Visibility.Collapsed;
            this.etype = ElementType.Ellipse;
            DrawShapes();
        }

        private void rbtnArrow_Checked(object sender, RoutedEventArgs e)
        {
            this.grdDetail.Visibility = Visibility.Visible;
            this.grdColor.Visibility = Visibility.Visible; ;
            this.grdShapeSize.Visibility = Visibility.Visible;
            this.grdFontSize.Visibility = Visibility.Collapsed;
            this.grdOpacityMask.Visibility = Visibility.Collapsed;
            this.etype = ElementType.Arrow;
            DrawShapes();
        }

        private void rbtnBrush_Checked(object sender, RoutedEventArgs e)
        {
            this.grdDetail.Visibility = Visibility.Visible;
            this.grdColor.Visibility = Visibility.Visible; ;
            this.grdShapeSize.Visibility = Visibility.Visible;
            this.grdFontSize.Visibility = Visibility.Collapsed;
            this.grdOpacityMask.Visibility = Visibility.Collapsed;
            this.etype = ElementType.Brush;
            DrawShapes();
        }

        private void rbtnText_Checked(object sender, RoutedEventArgs e)
        {
            this.grdDetail.Visibility = Visibility.Visible;
            this.grdColor.Visibility = Visibility.Visible;
            // Text swaps the width panel for the font-size panel, so DrawShapes sends fontsie.
            this.grdShapeSize.Visibility = Visibility.Collapsed;
            this.grdFontSize.Visibility = Visibility.Visible;
            this.grdOpacityMask.Visibility = Visibility.Collapsed;
            this.etype = ElementType.Text;
            DrawShapes();
        }

        private void rbtnMasic_Checked(object sender, RoutedEventArgs e)
        {
            this.grdDetail.Visibility = Visibility.Visible;
            // Masic hides the color panel and shows the slider panel, matching DrawMasic, which
            // takes op instead of a color.
            this.grdColor.Visibility = Visibility.Collapsed; ;
            this.grdShapeSize.Visibility = System.Windows.Visibility.Visible;
            this.grdFontSize.Visibility = Visibility.Collapsed;
            this.grdOpacityMask.Visibility = Visibility.Visible;
            this.etype = ElementType.Masic;
            DrawShapes();
        }

        private void rbtnMouse_Checked(object sender, RoutedEventArgs e)
        {
            // Raises DrawShape directly, which is the same call DrawShapes would make for None.
            // The option panels keep whatever visibility the previous tool left.
            this.etype = ElementType.None;
            if (DrawShape != null)
            {
                DrawShape(this.etype, ishapesize, this.color);
            }
        }
    }
}
