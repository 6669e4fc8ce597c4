/*
 * A share window that passes true to the base window's SetMode when it is constructed.
 */
namespace DrariBex.SkyDrive.View
{
    /// <summary>
    /// 上传后分享：只有校内分享（选择人员）的分享窗口
    /// </summary>
    public class InsideShareForwardWindow : ShareForwardWindow
    {
        public InsideShareForwardWindow()
        {
            SetMode(true);
        }
    }
}
