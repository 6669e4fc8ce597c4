namespace DrariBex.SkyDrive.ViewModel
{
    /// <summary>
    /// 剪切复制的状态
    /// </summary>
    public enum CopyCutPasteState
    {
        /// <summary>
        /// 可以复制粘贴剪切
        /// </summary>
        CanCopy,
        /// <summary>
        /// 可以粘贴
        /// </summary>
        CanPaste
    }
}
