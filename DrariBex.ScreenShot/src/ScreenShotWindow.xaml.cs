/*
 * Runs a full-virtual-screen overlay for picking, annotating and exporting one region of a
 * screenshot. InitImage must run first: it collects visible top-level window rectangles into dic
 * through EnumWindows and paints the supplied bitmap as the canvas background. Until the first
 * left press, moving the mouse highlights the stored window under the cursor, with UpdateLayout
 * darkening everything else. After that, dragging sizes centerBorder, and releasing turns it into
 * the movable thumb with the bdEditor toolbar beside it. Drawing tools switch cavState to Edit so
 * the canvas handlers stand aside, while OK and Save crop localScreenImage, overlay the thumb's
 * drawings and pass the result to ClickAction with code 0 or 1; Restore raises 2, and Cancel,
 * Escape, right click or a tiny selection raise 3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DrariBex.Common.Helper;
using DrariBex.DrariBexRemoteControl.Models;
using Microsoft.Win32;
using System.IO;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Drawing;
using Telerik.Windows.Controls;
using DrariBex.DrariBexRemoteControl;
using DrariBex.Common;
using System.Windows.Forms;
using DrariBex.CustomizationReourses;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;

namespace DrariBex.ScreenShot
{
    /// <summary>
    /// 截图窗口的交互逻辑
    /// </summary>
    public partial class ScreenShotWindow : Window
    {
        
        #region 变量

        /// <summary>
        /// 截图结束时向外调用
        /// int:0：点击确定    1：点击保存
        /// </summary>
        public event Action<int, System.Drawing.Bitmap, Window> ClickAction;
        /// <summary>
        /// 窗口枚举回调
        /// </summary>
        private Win32API.CallBack myCallBack;

        /// <summary>
        /// GetWindowLong index for the window style; the three flag values below are the standard
        /// WS_ bits that winCallBack tests against the returned style.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const long WS_VISIBLE = 0x10000000L;
        private const long WS_POPUP = 0x80000000L;
        private const long WS_CAPTION = 0x00C00000L;

        #region 背景矩形
        /// <summary>
        /// 左侧背景
        /// </summary>
        private System.Windows.Shapes.Rectangle rectl = new System.Windows.Shapes.Rectangle();
        /// <summary>
        /// 左上侧背景
        /// </summary>
        private System.Windows.Shapes.Rectangle rectlt = new System.Windows.Shapes.Rectangle();
        /// <summary>
        /// 上侧背景
        /// </summary>
        private System.Windows.Shapes.Rectangle rectt = new System.Windows.Shapes.Rectangle();
        /// <summary>
        /// 上右侧背景
        /// </summary>
        private System.Windows.Shapes.Rectangle recttr = new System.Windows.Shapes.Rectangle();
        /// <summary>
        /// 右侧背景
        /// </summary>
        private System.Windows.Shapes.Rectangle rectr = new System.Windows.Shapes.Rectangle();
        /// <summary>
        /// 右下侧背景
        /// </summary>
        private System.Windows.Shapes.Rectangle rectrb = new System.Windows.Shapes.Rectangle();
        /// <summary>
        /// 下侧背景
        /// </summary>
        private System.Windows.Shapes.Rectangle rectb = new System.Windows.Shapes.Rectangle();
        /// <summary>
        /// 左下侧背景
        /// </summary>
        private System.Windows.Shapes.Rectangle rectbl = new System.Windows.Shapes.Rectangle();
        /// <summary>
        /// 中间轮廓
        /// </summary>
        private System.Windows.Shapes.Rectangle centerBorder = new System.Windows.Shapes.Rectangle() { StrokeThickness = 2 };
        #endregion
        /// <summary>
        /// 初始化截图的拖拽编辑功能
        /// </summary>
        private CapEditUserCtrl bdEditor = new CapEditUserCtrl();

        /// <summary>
        /// Canvas-relative anchor of the current selection drag; this corner stays fixed while
        /// cavs_MouseMove stretches centerBorder toward the pointer.
        /// </summary>
        private System.Windows.Point startpoint = new System.Windows.Point(0, 0);
        /// <summary>
        /// 画板累加模式，选中画板进行绘图
        /// </summary>
        private CanvasState cavState = CanvasState.Drag;
        /// <summary>
        /// Movable, resizable frame holding the committed selection; its subcanvas carries the
        /// annotations that SaveScreenshot composites onto the crop.
        /// </summary>
        private ThumbEx thumb = new ThumbEx();

        /// <summary>
        /// 窗口所有矩形字典表
        /// </summary>
        private Dictionary<int, RECT> dic = new Dictionary<int, RECT>();

        /// <summary>
        /// 截屏的所有图片
        /// </summary>
        private System.Drawing.Bitmap localScreenImage = null;

        /// <summary>
        /// True while hovering picks whole windows; the first left press clears it and nothing sets
        /// it again, so window snapping happens only once per window instance.
        /// </summary>
        private bool bCustomCapturing = true;
        #endregion 变量

        #region 函数

        /// <summary>
        /// ScreenShot初始化函数
        /// </summary>
        public ScreenShotWindow()
        {
            this.InitializeComponent();
            ContentRendered += ScreenShotWindow_ContentRendered;
            Unloaded += ScreenShotWindow_Unloaded;
            #region 设置total
            //处理多屏问题,起始位置及宽高均为所有屏幕的大小
            if (SystemParameters.VirtualScreenLeft ==0) //总屏幕左顶点
            {
                // Both branches make the window span the full virtual screen in device-independent
                // units, so canvas coordinates match window coordinates and the mask rectangles
                // can be laid out from 0,0.
                Left = 0;
                // 当总屏幕左顶点为0是，虽然总屏幕上顶点为负值，但当禁用主屏时，总屏幕上顶点为非负值
                //与其他屏幕监测单位不一致，为此处理此情况
                Top = SystemParameters.VirtualScreenTop;
                Width = SystemParameters.VirtualScreenWidth;
                Height = SystemParameters.VirtualScreenHeight;
            }
            else
            {
                Left = SystemParameters.VirtualScreenLeft;
                Top = SystemParameters.VirtualScreenTop;
                Width = SystemParameters.VirtualScreenWidth;
                Height = SystemParameters.VirtualScreenHeight;
            }
            #endregion

            // Crosshair cursor for the whole overlay while a region is chosen.
            Cursor = System.Windows.Input.Cursors.Cross;

            // One brush instance is shared by all eight mask rectangles, so changing its colour
            // later would recolour the whole mask at once.
            System.Windows.Media.Color solidcolor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#67000000");
            System.Windows.Media.SolidColorBrush solidbackground = new System.Windows.Media.SolidColorBrush(solidcolor);

            #region 设置绘制图层
            rectl.Fill = solidbackground;
            rectlt.Fill = solidbackground;
            rectt.Fill = solidbackground;
            recttr.Fill = solidbackground;
            rectr.Fill = solidbackground;
            rectrb.Fill = solidbackground;
            rectb.Fill = solidbackground;
            rectbl.Fill = solidbackground;

            //添加背景蒙版
            cavs.Children.Add(rectl);
            // Mask rectangles are added first; Canvas draws later children on top, so
            // centerBorder, the thumb and the toolbar added below all render above the mask, with
            // the toolbar topmost.
            cavs.Children.Add(rectlt);
            cavs.Children.Add(rectt);
            cavs.Children.Add(recttr);
            cavs.Children.Add(rectr);
            cavs.Children.Add(rectrb);
            cavs.Children.Add(rectb);
            cavs.Children.Add(rectbl);

            // Outline colour of centerBorder, the live selection rectangle drawn with a 2-unit
            // stroke.
            System.Windows.Media.Color solidcolor1 = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00AEFF");
            System.Windows.Media.SolidColorBrush solidbackground1 = new System.Windows.Media.SolidColorBrush(solidcolor1);
            centerBorder.Stroke = solidbackground1;
            cavs.Children.Add(centerBorder);

            //添加大矩形
            cavs.Children.Add(thumb);
            //添加操作界面
            cavs.Children.Add(bdEditor);

            //初始化矩形
            Canvas.SetLeft(thumb, SystemParameters.VirtualScreenLeft);
            // The thumb starts at the virtual-screen origin and stays collapsed, together with the
            // toolbar, until cavs_MouseLeftButtonUp commits a first selection.
            Canvas.SetTop(thumb, SystemParameters.VirtualScreenTop);
            thumb.Visibility = Visibility.Collapsed;
            bdEditor.Visibility = Visibility.Collapsed;

            thumb.ThumbDragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(thumb_ThumbDragDelta);
            thumb.ThumbDragComplate += new System.Windows.Controls.Primitives.DragCompletedEventHandler(thumb_ThumbDragComplate);

            ///添加各个按钮的响应事件
            bdEditor.DrawMasic += new Action<ElementType, int, double>(bdEditor_DrawMasic);
            // Drawing tools and rollback toggle between Drag and Edit states; OK, Save, Cancel and
            // Restore end or reset the session through ClickAction.
            bdEditor.DrawShape += new Action<ElementType, int, System.Windows.Media.Color>(bdEditor_DrawShape);
            bdEditor.RollBack += new Action(bdEditor_RollBack);
            bdEditor.btnOKClick += new RoutedEventHandler(bdEditor_btnOKClick);
            bdEditor.btnCancelClick += new RoutedEventHandler(bdEditor_btnCancelClick);
            bdEditor.btnSaveClick += new RoutedEventHandler(bdEditor_btnSaveClick);
            bdEditor.btnRestoreClick += new RoutedEventHandler(bdEditor_btnRestoreClick);
            #endregion

            ToolTip = SettingsFactory.CurrentSettings.AppName + "截图";

            // Keeps the overlay above the windows being captured.
            Topmost = true;

        }

        private void ScreenShotWindow_ContentRendered(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 工具条的恢复按钮事件
        /// </summary>
        private void bdEditor_btnRestoreClick(object sender, RoutedEventArgs e)
        {
            // Restore drops every annotation and reports code 2 with no bitmap; the window stays
            // open and the selection keeps its place.
            thumb.subcanvas.Children.Clear();

            if (ClickAction != null)
            {
                ClickAction(2, null, this);
            }

            // Back to Drag so canvas presses can start a new selection and the thumb can be moved
            // again.
            cavState = CanvasState.Drag;
            thumb.UnEnableDrag(false);
            //设置当前鼠标样式
            thumb.SetCursor(ElementType.None, 4);
        }
        /// <summary>
        /// 工具条的另存按钮
        /// </summary>
        private void bdEditor_btnSaveClick(object sender, RoutedEventArgs e)
        {

            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Title = "保存";
            dlg.Filter = "png|*.png";
            // The default name uses the current tick count, so repeated saves into one folder get
            // distinct names.
            dlg.FileName = string.Format("{0}.png", DateTime.Now.Ticks);

            // If the dialog is cancelled nothing happens and the overlay stays open for another
            // action.
            if (dlg.ShowDialog(this) == true)
            {
                thumb.HiddenRect();
                var fileName = dlg.FileName;

                // Point 2 units in from the thumb's top-left corner, in canvas units;
                // PointToScreen then turns it into screen pixels.
                System.Windows.Point pos = new System.Windows.Point(Canvas.GetLeft(thumb)+2, Canvas.GetTop(thumb)+2);
                System.Windows.Point absolute = cavs.PointToScreen(pos);

                // A selection under 5 units wide or high counts as no selection: the window closes
                // and code 3 is raised with no bitmap, as for Cancel.
                if (thumb.Width < 5 || thumb.Height < 5)
                {
                    this.Close();
                    if (ClickAction != null)
                    {
                        ClickAction(3, null, this);
                    }
                }
                else
                {
                    //设置分辨率匹配逻辑坐标系
                    float fdpiPointX = 96, fdpiPointY = 96;
                    // Graphics on the desktop handle reports the system DPI; dividing by 96 gives
                    // the pixels-per-unit scale used to turn WPF units into bitmap pixels.
                    using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                    {
                        fdpiPointX = g.DpiX;
                        fdpiPointY = g.DpiY;
                    }

                    //保存图片
                    System.Drawing.Bitmap len = SaveScreenshot(absolute.X - SystemParameters.VirtualScreenLeft * fdpiPointX / 96, absolute.Y - SystemParameters.VirtualScreenTop * fdpiPointY / 96, thumb.Width * fdpiPointX / 96 - 4, thumb.Height * fdpiPointY / 96 - 4, fileName);
                    // Code 1 carries the annotated bitmap; SaveScreenshot has already written it
                    // to the chosen file.
                    if (ClickAction != null)
                    {
                        ClickAction(1, len, this);
                    }
                   this.Close();
                }
            }
        }
        /// <summary>
        /// 工具条的取消按钮
        /// </summary>
        private void bdEditor_btnCancelClick(object sender, RoutedEventArgs e)
        {
            // Cancel closes first and only then raises code 3, so subscribers receive a window
            // that is already closed.
            this.Close();

            if (ClickAction != null)
            {
                ClickAction(3, null, this);
            }
        }
        /// <summary>
        /// 工具条的确认按钮
        /// </summary>
        private void bdEditor_btnOKClick(object sender, RoutedEventArgs e)
        {
            thumb.HiddenRect();
            System.Windows.Point pos = new System.Windows.Point(Canvas.GetLeft(thumb)+2, Canvas.GetTop(thumb)+2);
            System.Windows.Point absolute = cavs.PointToScreen(pos);

            // Same 5-unit minimum as the save path.
            if (thumb.Width < 5 || thumb.Height < 5)
            {
                this.Close();
                if (ClickAction != null)
                {
                    ClickAction(3, null, this);
                }
            }
            else
            {
                //分辨率匹配逻辑坐标系
                float fdpiPointX = 96, fdpiPointY = 96;
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    fdpiPointX = g.DpiX;
                    fdpiPointY = g.DpiY;
                }
                // The virtual-screen origin, converted to pixels, is subtracted because pixel 0,0
                // of the captured bitmap is that origin. For example, at 144 DPI with
                // VirtualScreenLeft -1280, the origin is -1920 pixels, so absolute.X -1500 becomes
                // 420. A 200-unit-wide thumb then gives 200 * 1.5 - 4 = 296 pixels.
                System.Drawing.Bitmap screenImage = SaveScreenshot(absolute.X - SystemParameters.VirtualScreenLeft * fdpiPointX / 96, absolute.Y - SystemParameters.VirtualScreenTop * fdpiPointY / 96, thumb.Width * fdpiPointX / 96 - 4, thumb.Height * fdpiPointY / 96 - 4, null);
                if (ClickAction != null)
                {
                    // Code 0 returns the annotated crop without writing any file, because
                    // SaveScreenshot received a null file name.
                    ClickAction(0, screenImage, this);
                }
                this.Close();
            }
        }

        /// <summary>
        /// 截图初始化
        /// </summary>
        public bool InitImage(System.Drawing.Bitmap screenImage)
        {
            // Window rectangles are snapshotted here; GetWinRect searches only this list, so
            // windows opened later are not offered for hover selection unless this runs again.
            InitDesktopWindowsList();

            // The bitmap is kept even when conversion fails. Later crops read from it rather than
            // the live screen, so the result matches what was frozen at capture time.
            localScreenImage = screenImage;
            System.Windows.Media.ImageSource imageSouce = ImageHelper.ChangeBitmapToImageSource(screenImage);

            if (imageSouce != null)
            {
                //设置背景画刷
                cavs.Background = new System.Windows.Media.ImageBrush(imageSouce);
                // false tells the caller the image could not be shown as the background.
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 撤销处理
        /// </summary>
        void bdEditor_RollBack()
        {
            // Rollback enters Edit state and locks the thumb before popping the last annotation.
            cavState = CanvasState.Edit;
            thumb.UnEnableDrag(true);//禁止矩形拖拽
            thumb.subcanvas.pop_RollBack();

            //判断子画板列表中列表数量为0时，切换到drag状态
            if (thumb.subcanvas.Children == null || thumb.subcanvas.Children.Count == 0)
            {
                //按键弹起
                bdEditor.rbtnArrow.IsChecked = false;
                // With nothing left to undo, every tool button is released and the thumb becomes
                // draggable again.
                bdEditor.rbtnRect.IsChecked = false;
                bdEditor.rbtnClli.IsChecked = false;
                bdEditor.rbtnBrush.IsChecked = false;
                bdEditor.rbtnText.IsChecked = false;
                bdEditor.rbtnMasic.IsChecked = false;
                bdEditor.rbtnMouse.IsChecked = false;

                cavState = CanvasState.Drag;
                thumb.UnEnableDrag(false);
            }

            //设置当前鼠标样式
            thumb.SetCursor(ElementType.None, 4);
        }

        /// <summary>
        /// 绘图
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <param name="color"></param>
        void bdEditor_DrawShape(ElementType arg1, int arg2, System.Windows.Media.Color color)
        {
            // Choosing a drawing tool puts the canvas in Edit state and locks the thumb, so
            // presses draw on the subcanvas instead of moving the frame or starting a new
            // selection.
            cavState = CanvasState.Edit;
            thumb.UnEnableDrag(true);
            //设置当前鼠标样式
            thumb.SetCursor(arg1, 4);
            //绘制形状
            thumb.subcanvas.pop_DrawShape(arg1, arg2, color);
        }
        /// <summary>
        /// 绘制马赛克
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <param name="masicValue"></param>
        void bdEditor_DrawMasic(ElementType arg1, int arg2, double masicValue)
        {
            // Mosaic follows the same Edit switch; here arg2 also sets the cursor, while DrawShape
            // always passes 4.
            cavState = CanvasState.Edit;
            thumb.UnEnableDrag(true);
            thumb.SetCursor(arg1, arg2);

            thumb.subcanvas.pop_DrawMasic(arg1, arg2, masicValue);
        }

        void thumb_ThumbDragComplate(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Dragging or resizing the thumb re-runs UpdateLayout so the mask and toolbar follow its
        /// current bounds.
        /// </summary>
        void thumb_ThumbDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            UpdateLayout(Canvas.GetLeft(thumb), Canvas.GetTop(thumb), thumb.Width, thumb.Height);
        }


        /// <summary>
        /// 第一次载入的时候设置操作界面
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //设置最大值
            thumb.SetMaxWidthAndHeight(cavs.ActualWidth, cavs.ActualHeight);
            //更新ui
            UpdateLayout(Canvas.GetLeft(thumb), Canvas.GetTop(thumb), thumb.Width, thumb.Height);
        }

        /// <summary>
        /// 判断鼠标是否在窗体中
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool IsMouseOnThis(RoutedEventArgs e)
        {
            // Only presses on the bare canvas or a mask rectangle count; the thumb, centerBorder
            // and toolbar are excluded, so clicks on them do not restart the selection.
            if (e.Source.Equals(cavs) ||
                e.Source.Equals(rectl) ||
                e.Source.Equals(rectlt) ||
                e.Source.Equals(rectt) ||
                e.Source.Equals(recttr) ||
                e.Source.Equals(rectr) ||
                e.Source.Equals(rectrb) ||
                e.Source.Equals(rectb) ||
                e.Source.Equals(rectbl))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Cavs画布进入事件
        /// </summary> 
        private void cavs_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {

        }

        /// <summary>
        /// Cavs鼠标单击按下
        /// </summary>
        private void cavs_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The first press only ends window hovering and records the anchor. centerBorder still
            // holds the hovered window's bounds from cavs_MouseMove, so releasing without dragging
            // selects that window.
            if (bCustomCapturing)//第一次按下时结束窗口选择
            {
                bCustomCapturing = false;
                startpoint = e.GetPosition(cavs);
                return;
            }

            if (cavState == CanvasState.Edit)//编辑时不截图
                return;

            if (IsMouseOnThis(e))
            {
                //捕捉当前鼠标位置开始更新

                startpoint = e.GetPosition(cavs);
                // The outline jumps to the press point but keeps its old size until the next move
                // resizes it.
                Canvas.SetLeft(centerBorder, startpoint.X);
                Canvas.SetTop(centerBorder, startpoint.Y);

                UpdateLayout(Canvas.GetLeft(centerBorder), Canvas.GetTop(centerBorder), centerBorder.Width, centerBorder.Height);
            }
        }

        /// <summary>
        /// Cavs鼠标移动事件
        /// </summary>
        private void cavs_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (bCustomCapturing)//选定屏幕时
            {
                // The pointer is converted to screen pixels because dic holds GetWindowRect values
                // in that space; PointFromScreen turns the matched corners back into window units.
                var s = e.GetPosition(this);

                s = this.PointToScreen(s); // 获取鼠标某个点下的可选择区域
                RECT winRect = GetWinRect((int)(s.X), (int)(s.Y));

                System.Windows.Point l = this.PointFromScreen(new System.Windows.Point(winRect.Left, winRect.Top));//获取相对的左上位置
                System.Windows.Point r = this.PointFromScreen(new System.Windows.Point(winRect.Right, winRect.Bottom));//获取相对的右下位置

                // Without a stored match GetWinRect returns the desktop window's rectangle, so the
                // highlight falls back to those bounds.
                UpdateLayout(l.X, l.Y, r.X - l.X, r.Y - l.Y);//更新界面
            }
            else//鼠标在屏幕截图时
            {
                if (cavState == CanvasState.Edit)
                    return;

                if (IsMouseOnThis(e))
                {
                    if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                    {
                        // While dragging, centerBorder is shown and the committed frame and
                        // toolbar are hidden until the button is released.
                        this.centerBorder.Visibility = Visibility.Visible;
                        thumb.Visibility = Visibility.Collapsed;
                        bdEditor.Visibility = Visibility.Collapsed;

                        System.Windows.Point vpoint = e.GetPosition(cavs);
                        // Each axis is normalized so dragging up or left still gives positive
                        // sizes. With startpoint 300,200 and the pointer at 100,250, the outline
                        // lands at left 100, top 200, 200 wide by 50 high.
                        if (vpoint.X >= startpoint.X)
                        {
                            centerBorder.Width = vpoint.X - startpoint.X;
                            Canvas.SetLeft(centerBorder, startpoint.X);
                        }
                        else
                        {
                            centerBorder.Width = startpoint.X - vpoint.X;
                            Canvas.SetLeft(centerBorder, vpoint.X);
                        }

                        if (vpoint.Y >= startpoint.Y)
                        {
                            centerBorder.Height = vpoint.Y - startpoint.Y;
                            Canvas.SetTop(centerBorder, startpoint.Y);
                        }
                        else
                        {
                            centerBorder.Height = startpoint.Y - vpoint.Y;
                            Canvas.SetTop(centerBorder, vpoint.Y);
                        }

                        UpdateLayout(Canvas.GetLeft(centerBorder), Canvas.GetTop(centerBorder), centerBorder.Width, centerBorder.Height);
                    }
                }
            }
        }

        /// <summary>
        /// Cavs鼠标左键抬起
        /// </summary>
        private void cavs_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (cavState == CanvasState.Edit)//编辑时
                return;

            // Only a visible centerBorder is committed. After a commit it is collapsed, so a
            // release with no new drag leaves the current thumb as it is.
            if (centerBorder.Visibility == System.Windows.Visibility.Visible)
            {
                // The thumb takes the outline's exact bounds; then the outline is hidden and the
                // frame and toolbar are shown.
                thumb.Width = centerBorder.Width;
                thumb.Height = centerBorder.Height;
                Canvas.SetLeft(thumb, Canvas.GetLeft(centerBorder));
                Canvas.SetTop(thumb, Canvas.GetTop(centerBorder));

                centerBorder.Visibility = Visibility.Collapsed;
                thumb.Visibility = Visibility.Visible;
                bdEditor.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 界面更新
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="thwidth">选区的宽度</param>
        /// <param name="thheight">选区的高度</param>
        public void UpdateLayout(double left, double top, double thwidth, double thheight)
        {
            // The eight mask rectangles tile the canvas around the selection, with Math.Max
            // clamping sizes to zero when the selection reaches past an edge. For left 100, top 50
            // and a 200 by 100 selection on a 1000 by 800 canvas, rectr sits at 300,50 and is 700
            // by 100. rectrb sits at 300,150 and is 700 by 650.
            Canvas.SetLeft(this.centerBorder, left);
            Canvas.SetTop(this.centerBorder, top);
            //添加判定条件,当更新界面坐标为负数时。
            this.centerBorder.Width = Math.Max(0, thwidth);
            this.centerBorder.Height = Math.Max(0, thheight);

            #region 处理背景
            //An: Left 背景
            Canvas.SetLeft(this.rectl, 0);
            // Side strips span only the selection's height or width, and the corner pieces fill
            // the remainder, so the rectangles never overlap.
            Canvas.SetTop(this.rectl, top);
            rectl.Width = Math.Max(0, left - 0);
            rectl.Height = Math.Max(0, (thheight));

            //A1: LeftTop 背景
            Canvas.SetLeft(this.rectlt, 0);
            Canvas.SetTop(this.rectlt, 0);
            rectlt.Width = Math.Max(0, left);
            rectlt.Height = Math.Max(0, top);

            //A2: Top 背景
            Canvas.SetLeft(this.rectt, (left));
            Canvas.SetTop(this.rectt, 0);
            rectt.Width = Math.Max(0, (thwidth));
            rectt.Height = Math.Max(0, top);

            //A3: RgihtTop 背景
            Canvas.SetLeft(this.recttr, (thwidth + left));
            Canvas.SetTop(this.recttr, 0);
            recttr.Width = Math.Max(0, this.cavs.ActualWidth - (thwidth + left));
            recttr.Height = Math.Max(0, top);

            //A4: Right 背景
            Canvas.SetLeft(this.rectr, (thwidth + left));
            Canvas.SetTop(this.rectr, top);
            rectr.Width = Math.Max(0, this.cavs.ActualWidth - (thwidth + left));
            rectr.Height = Math.Max(0, (thheight));

            //A5: RgihtBottom 背景
            Canvas.SetLeft(this.rectrb, (thwidth + left));
            Canvas.SetTop(this.rectrb, (thheight + top));
            rectrb.Width = Math.Max(0, this.cavs.ActualWidth - (thwidth + left));
            rectrb.Height = Math.Max(0, this.cavs.ActualHeight - (thheight + top));

            //A6: Bottom 背景
            Canvas.SetLeft(this.rectb, (left));
            Canvas.SetTop(this.rectb, (thheight + top));
            rectb.Width = Math.Max(0, (thwidth));
            rectb.Height = Math.Max(0, this.cavs.ActualHeight - (thheight + top));

            //处理操作界面显示
            double vtop = top + thheight + 5;
            // The toolbar goes 5 units below the selection, with its right edge 5 units inside the
            // selection's right edge. A toolbar that has not been measured yet is assumed to be 32
            // high.
            double vleft = left + thwidth - bdEditor.Width - 5;
            //固定高度
            if (bdEditor.ActualHeight == 0)
            {
                // If it would run past the bottom it is pinned 5 units above it; for a height of
                // 1080 its top becomes 1043.
                if (vtop + 32 > SystemParameters.VirtualScreenHeight)
                {
                    Canvas.SetTop(this.bdEditor, SystemParameters.VirtualScreenHeight - 32 - 5);
                }
                else
                {
                    Canvas.SetTop(this.bdEditor, vtop);
                }
            }
            else
            {
                if (vtop + bdEditor.ActualHeight > SystemParameters.VirtualScreenHeight)
                {
                    Canvas.SetTop(this.bdEditor, SystemParameters.VirtualScreenHeight - bdEditor.ActualHeight - 5);
                }
                else
                {
                    Canvas.SetTop(this.bdEditor, vtop);
                }
            }
            // The toolbar's left edge is never placed closer than 5 units to VirtualScreenLeft.
            if (vleft <= SystemParameters.VirtualScreenLeft + 5)
            {
                Canvas.SetLeft(this.bdEditor, SystemParameters.VirtualScreenLeft + 5);
            }
            else
            {
                Canvas.SetLeft(this.bdEditor, vleft);
            }

            //A7: LefBttm 背景
            Canvas.SetLeft(this.rectbl, 0);
            Canvas.SetTop(this.rectbl, (thheight + top));
            rectbl.Width = Math.Max(0, left);
            rectbl.Height = Math.Max(0, this.cavs.ActualHeight - (thheight + top));
            #endregion
        }

        /// <summary>
        /// 保存选定区域图片
        /// </summary>
        private System.Drawing.Bitmap SaveScreenshot(double x, double y, double width, double height, string strSaverFileName)
        {
            // Takes pixel coordinates into localScreenImage and returns a new bitmap that the
            // caller owns; the file is written only for a non-blank name.
            System.Drawing.Bitmap bitmap = null;
            //保存图片
            if (localScreenImage == null)
            {
                //获取屏幕分辨率
                System.Drawing.Rectangle rect = System.Windows.Forms.SystemInformation.VirtualScreen;

                this.localScreenImage = new System.Drawing.Bitmap(rect.Width, rect.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                // With no frozen image, the live virtual screen is captured now.
                localScreenImage = DrariBex.DrariBexRemoteControl.Models.ScreenCapture.GetVirtualScreenImage();
            }
            // Convert.ToInt32 rounds to the nearest integer, with halves going to even, so 2.5
            // becomes 2 and 3.5 becomes 4.
            System.Drawing.Rectangle cropRect = new System.Drawing.Rectangle(Convert.ToInt32(x),
               Convert.ToInt32(y), Convert.ToInt32(width), Convert.ToInt32(height));

            System.Drawing.Rectangle rect0 = new System.Drawing.Rectangle(0, 0, Convert.ToInt32(width), Convert.ToInt32(height));

            bitmap = new System.Drawing.Bitmap(Convert.ToInt32(width), Convert.ToInt32(height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
            {
                // Copies the cropRect region of the full screenshot to 0,0 of the new bitmap at
                // unchanged pixel size.
                g.DrawImage(localScreenImage, rect0, cropRect, System.Drawing.GraphicsUnit.Pixel);
            }

            DrawingVisual subvisual = new DrawingVisual();

            using (DrawingContext dc = subvisual.RenderOpen()) { 
                // The annotation subcanvas is rendered through a VisualBrush without stretching,
                // so drawings keep their positions relative to the thumb.
                VisualBrush brush = new VisualBrush(this.thumb.subcanvas) { Stretch = Stretch.None };
                dc.DrawRectangle(brush, null, new System.Windows.Rect(0, 0, this.thumb.subcanvas.ActualWidth, this.thumb.subcanvas.ActualHeight));
                dc.Close();
            }

            // The overlay is rendered at 96 DPI, one pixel per unit, sized from the subcanvas's
            // ActualWidth and ActualHeight truncated to whole pixels.
            RenderTargetBitmap subbmp = new RenderTargetBitmap(
            (int)this.thumb.subcanvas.ActualWidth, (int)this.thumb.subcanvas.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            subbmp.Render(subvisual);

            MemoryStream strm = null;
            PngBitmapEncoder encoder = new PngBitmapEncoder();

            encoder.Frames.Add(BitmapFrame.Create(subbmp));
            strm = new MemoryStream();
            // A PNG round trip through memory turns the WPF bitmap into a System.Drawing.Bitmap
            // that keeps its alpha, so only drawn strokes cover the crop.
            encoder.Save(strm);

            System.Drawing.Bitmap submyii = new System.Drawing.Bitmap(strm);

            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
            {
                // Annotations are drawn from the crop's top-left corner.
                g.DrawImage(submyii, 0, 0);
            }
            // The temporary bitmap is disposed before its source stream is closed, since a GDI+
            // bitmap loaded from a stream needs that stream for its lifetime.
            submyii.Dispose();
            strm.Close();
            //假如规则目录存在，则保存到目录下
            if (!string.IsNullOrWhiteSpace(strSaverFileName))
            {
                bitmap.Save(strSaverFileName);
            }

            return bitmap;
        }

        /// <summary>
        /// 设置鼠标光标
        /// </summary>
        private void cavs_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right press only resets the cursor; the matching release closes the overlay.
            thumb.SetCursor(ElementType.None, 4);
        }

        #endregion 函数

        /// <summary>
        /// 隐藏确认按钮
        /// </summary>
        public void HiddenOK()
        {
            // Shrinking the toolbar by the OK button's share keeps UpdateLayout's right-aligned
            // placement, which subtracts bdEditor.Width, lined up once the button is hidden.
            bdEditor.Width -= 60;
            bdEditor.btnOK.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// 按下Esc键时，截屏管理工具消失
        /// </summary>
        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape closes the window and reports code 3, the same outcome as Cancel.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                this.Close();
                if (ClickAction != null)
                {
                    ClickAction(3, null, this);
                }
            }
        }

        /// <summary>
        /// 右键抬起时关闭截屏
        /// </summary>
        void cavs_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Any right-button release on the canvas ends the session with code 3, even while
            // editing.
            this.Close();
            if (ClickAction != null)
            {
                ClickAction(3, null, this);
            }
        }
        private void ScreenShotWindow_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        public void InitDesktopWindowsList()
        {
            // The delegate is stored in a field so it stays reachable while native EnumWindows
            // calls back into it.
            myCallBack = new Win32API.CallBack(winCallBack);
            Win32API.EnumWindows(myCallBack, 0);
           
        }

        /// <summary>
        /// Called once per top-level window. Returning true on every path continues the
        /// enumeration, so filtered windows are skipped rather than ending it.
        /// </summary>
        private bool winCallBack(int hwnd, int lParam)
        {
            var canCapturWinRect = new RECT();

            Win32API.GetWindowRect(new IntPtr(hwnd), ref canCapturWinRect);//此API可获取某个窗口句柄下的最大坐标值

            // Keeps only rectangles with positive width and height and every edge within 10000
            // pixels of the origin.
            if (canCapturWinRect.Bottom - canCapturWinRect.Top > 0 && canCapturWinRect.Right - canCapturWinRect.Left > 0 && Math.Abs(canCapturWinRect.Left) < 10000//去除所值的过大的
                 && Math.Abs(canCapturWinRect.Right) < 10000 && Math.Abs(canCapturWinRect.Bottom) < 10000
                 && Math.Abs(canCapturWinRect.Top) < 10000)
            {
                long lngStyle = Win32API.GetWindowLong(new IntPtr(hwnd), GWL_STYLE); //由句柄获取实例的样式与状态
                // Visible-bit test on the style; windows without it are not added.
                long intC = (int)lngStyle & WS_VISIBLE;
                if (intC == WS_VISIBLE)
                {
                    // Popup windows without a full caption are left out of hover selection, while
                    // captioned popups and ordinary windows are kept.
                    if ((lngStyle & WS_POPUP) == WS_POPUP && (lngStyle & WS_CAPTION) != WS_CAPTION)
                    {
                        return true;
                    }
                    // Keyed by handle; Dictionary.Add throws if the same handle is added a second
                    // time.
                    dic.Add(hwnd, canCapturWinRect);
                }
            }
            return true;
        }

        //鼠标移动
        private void mouseHook_OnMouseMove(Object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }

        /// <summary>
        /// Returns the first stored rectangle containing the point, edges included, in the
        /// dictionary's enumeration order; otherwise returns the desktop window's rectangle.
        /// </summary>
        RECT GetWinRect(int x, int y)
        {
            if (dic != null)
            {
                //在窗口列表中 查找匹配的窗口
                var items = dic.Where(item => item.Value.Left <= x && item.Value.Top <= y && item.Value.Right >= x && item.Value.Bottom >= y);
                if (items != null && items.Count() != 0)
                {
                    return items.ElementAt(0).Value;
                }
            }

            IntPtr hwnd = Win32API.GetDesktopWindow(); // 获取窗口句柄 通常是桌面窗口
            RECT rect = new RECT();
            Win32API.GetWindowRect(hwnd, ref rect);
            return rect;
        }
    }
}
