namespace DrariBex.Contacts.ViewModel
{
    /// <summary>
    /// 表情种类
    /// </summary>
    public enum FaceT
    {
        //系统表情
        SysFace = 1,
        //自定义表情
        DiyFace = 2,
        //gif表情包
        GifFace = 3
    }
}
