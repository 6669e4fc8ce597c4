/*
 * Lists the actions a chat message's context menu can offer, such as copy, forward, withdraw,
 * quote and save.
 */
namespace DrariBex.Contacts.ChatMessageHandle
{
    public enum MenuItemType
    {
        Copy,
        Save,
        Forward,
        FileLinkForward,
        Withdraw,
        Delete,
        Quote,
        PacketForward,
        SaveToSkyDrive,
        //我的表情--"保存到我的表情"按钮,和个人版处理逻辑一样，保存图片到我的表情
        FaceSave,
        OpenByLocal,//打开本地文件
        At,//@
        SendMessage//发消息
    }
}
