/*
 * A view model for one entry in a message list, built either from message data or as a fixed entry
 * by the parameterless constructor. URI, Text, UnReadMsgCount and MsgContent raise change
 * notifications for bindings. The remaining properties store values silently. For system messages,
 * the first constructor replaces Text with a menu name that getSystemMessageName derives from
 * markers in the body.
 */
using System;
using GalaSoft.MvvmLight;
using DrariBex.Core;

namespace DrariBex.SysMenu.ViewModel
{
    public class MessageItemViewModel : ViewModelBase
    {
        private string struserId;

        /// <summary>
        /// The setter is private, so the first constructor writes the backing field directly and
        /// the second uses this setter.
        /// </summary>
        public string UserId
        {
            get
            {
                return struserId;
            }
            private set{
                struserId = value;}
        }

        private string strURI;

        public string URI
        {
            get { return strURI; }
            set { 
                strURI = value;
                this.RaisePropertyChanged("URI");
            }
        }

        private string _strText;
        public string Text
        {
            get { return this._strText; }
            set
            {
                this._strText = value;
                this.RaisePropertyChanged("Text");
            }
        }

        private int iunReadMsgCount;
        public int UnReadMsgCount
        {
            get { return this.iunReadMsgCount; }
            set 
            { 
                this.iunReadMsgCount = value;
                this.RaisePropertyChanged("UnReadMsgCount");
            }
        }

        private CusMessageType iMsgType;

        /// <summary>
        /// MsgType, SysMsgURL, SysMsgMenuId, MsgBody, MenuUrl and MenuName raise no change
        /// notification, so bound views do not refresh when these change after construction.
        /// </summary>
        public CusMessageType MsgType
        {
          get { return iMsgType; }
          set { iMsgType = value; }
        }

        private string strSysMsgURL;

        public string SysMsgURL
        {
          get { return strSysMsgURL; }
          set { strSysMsgURL = value; }
        }

        private string strSysMsgMenuId;

        public string SysMsgMenuId
        {
          get { return strSysMsgMenuId; }
          set { strSysMsgMenuId = value; }
        }
        
        private string strMsgBody;

        public string MsgBody
        {
          get { return strMsgBody; }
          set { strMsgBody = value; }
        }

        private string strMsgContent;

        public string MsgContent
        {
          get { return strMsgContent; }
          set { 
              strMsgContent = value;
              this.RaisePropertyChanged("MsgContent");
          }
        }

        private string menuUrl;

        public string MenuUrl
        {
            get { return menuUrl; }
            set { menuUrl = value; }
        }

        private string menuName;

        public string MenuName
        {
            get { return menuName; }
            set { menuName = value; }
        }

        /// <summary>
        /// iReadMsgCount is stored as the unread count.
        /// </summary>
        public MessageItemViewModel(string strURI, string strBody, string strUserId, int iReadMsgCount, CusMessageType iMsgType, string strRectMsgContent)
            : base()
        {
            this.struserId = strUserId;
            this.URI = strURI;
            this.Text = strBody;
            this.UnReadMsgCount = iReadMsgCount;
            this.MsgType = iMsgType;
            // A system message with a null body takes the else branch, so MsgBody stays null and
            // MsgContent comes from strRectMsgContent.
            if (iMsgType == CusMessageType.SystemMsg && strBody != null)
            {
                // MsgBody must be set before getSystemMessageName runs, because that method parses
                // MsgBody rather than its argument.
                this.MsgBody = strBody;
                this.MsgContent = strBody;
                // This replaces the Text assigned from strBody above with a display name.
                this.Text = this.getSystemMessageName(strBody);
            }
            else
            {
                this.MsgContent = strRectMsgContent;
            }
        }

        /// <summary>
        /// Builds a fixed entry with a preset icon, text and user id, and only the message type is
        /// configurable.
        /// </summary>
        public MessageItemViewModel(CusMessageType iMsgType = CusMessageType.FriendCheckMsg)
          : base()
        {
          this.URI = "/DrariBex.Common;component/CustomResources/SystemMenu/验证消息36-36.png";
          this.Text = "验证消息";
          this.UserId = "7CF6731E-9F1B-4EFC-94CF-EDA002391F1C";
          this.MsgType = iMsgType;
        }

        public string getSystemMessageName(string content)
        {
            //云盘ID
            string strYunPanMenuId = "44ebc2c78f6f4d2f9cfa7dc09624dbd4";
            //信件中心ID
            string strMessageCenterMenuId = "defb6e7f908749bd97162ea3058c7b81";
            //通知公告ID
            string strMsgBoxMenuId = "92d216aec74647b6bf9ee54d51e42e24";
            //获取菜单ID
            string strMenuId = null;
            // The text between "$#[" and the last character is used as a menu ID. For example,
            // "a#$b$#[id]" has "$#[" at index 4, so the start is 7 and the length is 10 - 1 - 7 =
            // 2, which gives "id".
            if (content!=null && content.IndexOf("#$") >= 0
                && content.IndexOf("$#") > content.IndexOf("#$"))
            {
                int iStartIndex = this.MsgBody.IndexOf("$#[") + 3;
                int iEndIndex = this.MsgBody.Length - 1 - iStartIndex;
                strMenuId = this.MsgBody.Substring(iStartIndex, iEndIndex);
                if(strYunPanMenuId == strMenuId && strMenuId != null)
                {
                    return "云盘";
                }
                else if (strMessageCenterMenuId == strMenuId && strMenuId != null)
                {
                    return "信件中心";
                }
                else if (strMsgBoxMenuId == strMenuId && strMenuId != null)
                {
                    return "通知公告";
                }
            }
            // This is returned when the markers are absent or the extracted ID matches none of the
            // three known IDs.
            return "系统消息";
        }
    }
}
