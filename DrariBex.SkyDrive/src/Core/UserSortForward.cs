namespace DrariBex.SkyDrive.Core
{
    /// <summary>
    /// Asc is an alias of Up, so the two are equal.
    /// </summary>
    public enum SortForward
    {
        Up,//扶起来
        Down,//按下去
        /// <summary>
        /// 升序，即 Up（SortConverter 用此名）
        /// </summary>
        Asc = Up,
    }

    public enum SortBy
    {
        Name,
        Time,
        Size,
        Type,
        ShareUser,
    }
}
