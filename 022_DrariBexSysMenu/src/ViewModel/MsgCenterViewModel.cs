using GalaSoft.MvvmLight;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;
using static DrariBex.Core.GardaVia.GardaViaUserManager;

namespace DrariBex.SysMenu.ViewModel
{
    /// <summary>
    /// 消息中心：平台的消息分类（含各类未读数）
    /// </summary>
    public class MsgCenterViewModel : ViewModelBase
    {
        public static readonly MsgCenterViewModel MsgCenterVM = new MsgCenterViewModel();

        /// <summary>
        /// 消息分类（登录时清空，InitMsgcategory 取回）
        /// </summary>
        public static CategoryData[] MsgCategoryList;

        /// <summary>
        /// 取消息分类；未读总数由 GetMsgCenterCategorys 发出（AddMessageCenterCount）
        /// </summary>
        public void InitMsgcategory()
        {
            CategoryListData data;
            if (new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetMsgCenterCategorys(GardaViaMnger.GardaViaLoginInfo.userId, out data) && data != null)
            {
                MsgCategoryList = data.list;
            }
        }
    }
}
