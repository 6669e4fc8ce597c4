/*
 * Marks a paste as going into one's own drive or another's.
 */
namespace DrariBex.SkyDrive.ViewModel
{
    public enum PasteOperateType
    {
        InSide,//在自己的网盘中
        OutSide//在别人的网盘
    }
}
