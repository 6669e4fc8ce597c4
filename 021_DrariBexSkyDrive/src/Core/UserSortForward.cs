namespace DrariBex.SkyDrive.Core
{
    public enum SortForward
    {
        Up,//扶起来
        Down,//按下去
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
