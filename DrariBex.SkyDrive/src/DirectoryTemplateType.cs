namespace DrariBex.SkyDrive
{
    /// <summary>
    /// Values are pinned explicitly, so reordering members keeps their numbers.
    /// </summary>
    public enum DirectoryTemplateType
    {
        NormalFile=0,//普通的文件
        SendFile=1,//发送的文件
        RecvFile=2//接收的文件
    }
}
