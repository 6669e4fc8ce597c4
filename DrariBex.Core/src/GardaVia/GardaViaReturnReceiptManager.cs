using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using DrariBex.CustomizationReourses;

namespace DrariBex.Core.GardaVia
{
    /// <summary>
    /// Tracks outgoing messages by receipt uuid in ReceiptList and moves their R state forward.
    /// From the code, -1 is pending, 1 means the server acknowledged, 0 means read and 2 means
    /// timed out.
    /// </summary>
    public class GardaViaReturnReceiptManager
    {
        #region 单例
        public static readonly GardaViaReturnReceiptManager Mnger = new GardaViaReturnReceiptManager();
        #endregion

        #region 定义
        private DispatcherTimer dttime;
        public Dictionary<String, GardaViaReturnReceiptViewModel> ReceiptList = new Dictionary<string, GardaViaReturnReceiptViewModel>();
        #endregion


        #region 构造
        private GardaViaReturnReceiptManager()
        {
            ReceiptList = new Dictionary<string, GardaViaReturnReceiptViewModel>();
            // The timer is created through the application dispatcher, so its ticks run on that
            // dispatcher's thread. Application.Current must exist when Mnger is first touched, and
            // dttime stays null until the posted work runs.
            Application.Current.Dispatcher.BeginInvoke((Action)delegate
            {
                dttime = new DispatcherTimer();
                dttime.Interval = TimeSpan.FromMilliseconds(2000);
                dttime.Tick += new EventHandler(dttime_Tick);
                dttime.IsEnabled = true;
                dttime.Start();
            });
        }
        #endregion

        #region 回执
        #region 发送端
        /// <summary>
        /// 发送回执消息并且通知本地用户已经发送
        /// </summary>
        public void SendRecepitRecord(bool isGroupRecepit, string msgBody, string strToMySelf, string groupBody, string toUserBare, string toGroupBare)
        {
            if(IMSelector.Instance.isIM == IMPassway.IM)
            {
                return;
            }

            //发送回执以及消息
            agsXMPP.protocol.client.Message msg = new agsXMPP.protocol.client.Message();
            // Sends two chat messages, each with its own fresh receipt uuid. The first goes to
            // toUserBare with msgBody and groupBody joined; the second is a copy of strToMySelf
            // sent to the logged-in user's own bare JID.
            msg.To = new agsXMPP.Jid(toUserBare);
            msg.From = GardaViaXMPPClient.Client.AgsXmpp.MyJID;
            msg.Body = msgBody + groupBody;
            msg.Type = agsXMPP.protocol.client.MessageType.chat;
            msg.Html = new agsXMPP.protocol.extensions.html.Html();
            msg.Id = agsXMPP.Id.GetNextId();
            string uuid = null;
            msg.AddChild(Mnger.AddReturnReceipt(out uuid));
            IMSelector.Instance.SendMessage(msg, uuid);

            //我的消息
            if(IMSelector.Instance.isIM == IMPassway.IM)
            {
                return;
            }

            agsXMPP.protocol.client.Message msgMySelf = new agsXMPP.protocol.client.Message();
            msgMySelf.To = new agsXMPP.Jid(FensaVio.Config.XFMainConfig.GetJid(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId).Bare);
            msgMySelf.From = GardaViaXMPPClient.Client.AgsXmpp.MyJID;
            msgMySelf.Body = strToMySelf;
            msgMySelf.Type = agsXMPP.protocol.client.MessageType.chat;
            msgMySelf.Html = new agsXMPP.protocol.extensions.html.Html();
            msgMySelf.Id = agsXMPP.Id.GetNextId();
            string uuidMe = null;
            msgMySelf.AddChild(Mnger.AddReturnReceipt(out uuidMe));
            IMSelector.Instance.SendMessage(msgMySelf, uuidMe);
        }



        /// <summary>
        /// 发送消息时添加回执订阅
        /// </summary>
        /// <returns></returns>
        public Element AddReturnReceipt(out string uuid)
        {
            uuid = null;
            // Builds a Jive properties extension with three entries: id (a string), name (the
            // login user name) and type (the integer 0).
            Element root = new Element()
            {
                TagName = "properties"
            };
            root.Namespace = "http://www.jivesoftware.com/xmlns/xmpp/properties";

            Element property = new Element("property");
            Element name = new Element("name", "id");
            Element value = new Element("value");
            value.SetAttribute("type", "string");
            string guid = "";
            guid = Guid.NewGuid().ToString().ToLower();

            // The id is the GUID with dashes removed, for example
            // 3f2504e0-4f89-11d3-9a0c-0305e82c3301 becomes 3f2504e04f8911d39a0c0305e82c3301. The
            // same text is returned through uuid so a later receipt can be matched.
            value.Value = guid.Replace("-", "");
            uuid = value.Value;
            property.AddChild(name);
            property.AddChild(value);//需要添加原来的id

            Element property2 = new Element("property");
            Element name2 = new Element("name", "name");
            Element value2 = new Element("value");
            value2.SetAttribute("type", "string");
            value2.Value = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName;
            property2.AddChild(name2);
            property2.AddChild(value2);

            Element property3 = new Element("property");
            Element name3 = new Element("name", "type");
            Element value3 = new Element("value");
            value3.SetAttribute("type", "integer");
            value3.Value = "0";
            property3.AddChild(name3);
            property3.AddChild(value3);


            root.AddChild(property);
            root.AddChild(property2);
            root.AddChild(property3);
            return root;
        }

        /// <summary>
        /// Same layout as AddReturnReceipt but reuses the caller's uuid. The two builders must stay
        /// in step.
        /// </summary>
        public Element AddReturnReceiptWithId(string uuid)
        {
            Element root = new Element()
            {
                TagName = "properties"
            };
            root.Namespace = "http://www.jivesoftware.com/xmlns/xmpp/properties";

            Element property = new Element("property");
            Element name = new Element("name", "id");
            Element value = new Element("value");
            value.SetAttribute("type", "string");

            value.Value = uuid;

            property.AddChild(name);
            property.AddChild(value);//需要添加原来的id

            Element property2 = new Element("property");
            Element name2 = new Element("name", "name");
            Element value2 = new Element("value");
            value2.SetAttribute("type", "string");
            value2.Value = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName;
            property2.AddChild(name2);
            property2.AddChild(value2);

            Element property3 = new Element("property");
            Element name3 = new Element("name", "type");
            Element value3 = new Element("value");
            value3.SetAttribute("type", "integer");
            value3.Value = "0";
            property3.AddChild(name3);
            property3.AddChild(value3);


            root.AddChild(property);
            root.AddChild(property2);
            root.AddChild(property3);
            return root;
        }

        /// <summary>
        /// 处理回执返回消息
        /// </summary>
        /// <param name="msg"></param>
        public void DealWithSendReturnReceipt(Message msg)
        {
            // Server acknowledgements are handled only when the client resource name contains
            // "-feedback".
            if(!SettingsFactory.CurrentSettings.ClientResourceName.Contains("-feedback"))
            {
                return;
            }

            if(msg == null || !msg.HasTag("cb"))
            {
                return;
            }

            // The acknowledged uuid is carried in the namespace of the cb element, not in its
            // text.
            string uuid = msg.SelectSingleElement("cb").Namespace;
            GardaViaReturnReceiptViewModel rr = null;
            if(ReceiptList.ContainsKey(uuid))
            {
                rr = ReceiptList[uuid];
            }

            if(rr == null)
            {
                return;
            }

            // A message already marked read (R 0) must not be moved back to Sended by a late
            // acknowledgement. A timed-out message (R 2) can still become 1 here.
            if(rr.ShowMessage.R == 0)
            {
                return;
            }

            XMessage.SendMsgReturnReceiptState newRet = new XMessage.SendMsgReturnReceiptState();
            newRet.uuid = rr.ID;
            newRet.state = XMessage.ReturnReceiptState.Sended;
            newRet.isgroup = rr.ShowMessage.IsGroupMsg;
            newRet.userid = rr.SendMessage.To.User;

            if(!rr.IsOrgMsg)
            {
                XMessage.XMessageManager.MessageMnger.SendMsg_GetReceipt(rr);
            }
            XMessage.XMessageManager.MessageMnger.SendMsg_ReturnReceiptState(newRet);
            rr.ShowMessage.R = 1;

            if(msg.HasTag("st"))
            {
                // The timestamp is read by fixed offsets 0, 5, 8, 11, 14, 17 and 20, so it needs
                // at least 23 characters. Shorter text makes Substring throw, and non-digits make
                // int.Parse throw.
                var strtime = msg.SelectSingleElement("st").Namespace;

                int year = int.Parse(strtime.Substring(0, 4));
                int month = int.Parse(strtime.Substring(5, 2));
                int day = int.Parse(strtime.Substring(8, 2));
                int hour = int.Parse(strtime.Substring(11, 2));
                int minute = int.Parse(strtime.Substring(14, 2));
                int second = int.Parse(strtime.Substring(17, 2));
                int ms = int.Parse(strtime.Substring(20, 3));

                DateTime d1 = new DateTime(year, month, day, hour, minute, second, ms);
                // The parsed time is shifted by 8 hours; for example 20:00:00.000 becomes
                // 04:00:00.000 on the next day. The output fields are not zero-padded, so hour 9
                // and minute 5 print as "9:5".
                DateTime d2 = d1.AddHours(8);

                string strDateTime = String.Format("{0}/{1}/{2} {3}:{4}:{5}.{6}", d2.Year, d2.Month, d2.Day, d2.Hour, d2.Minute, d2.Second, d2.Millisecond);
                rr.ShowMessage.DateTime = strDateTime;
            }

            if(rr.ShowMessage.Type == "100")
            {
                rr.ShowMessage.ShareResult = "success";
            }

            XMessage.XMessageManager.MessageMnger.SendMsg_SaveGardaViaHistory(rr.ShowMessage);

        }

        /// <summary>
        /// Same flow as the Message overload, except there is no resource-name check and the time
        /// from msg.GetTime is used without the 8 hour shift.
        /// </summary>
        public void DealWithSendReturnReceipt(IM.RawMessage msg)
        {
            string uuid = msg.UUID;
            GardaViaReturnReceiptViewModel rr = null;
            if(ReceiptList.ContainsKey(uuid))
            {
                rr = ReceiptList[uuid];
            }

            if(rr == null)
            {
                return;
            }

            if(rr.ShowMessage.R == 0)
            {
                return;
            }

            XMessage.SendMsgReturnReceiptState newRet = new XMessage.SendMsgReturnReceiptState();
            newRet.uuid = rr.ID;
            newRet.state = XMessage.ReturnReceiptState.Sended;
            newRet.isgroup = rr.ShowMessage.IsGroupMsg;
            newRet.userid = rr.SendMessage.To.User;

            if(!rr.IsOrgMsg)
            {
                XMessage.XMessageManager.MessageMnger.SendMsg_GetReceipt(rr);
            }
            XMessage.XMessageManager.MessageMnger.SendMsg_ReturnReceiptState(newRet);
            rr.ShowMessage.R = 1;

            DateTime d1 = msg.GetTime;

            string strDateTime = String.Format("{0}/{1}/{2} {3}:{4}:{5}.{6}", d1.Year, d1.Month, d1.Day, d1.Hour, d1.Minute, d1.Second, d1.Millisecond);
            rr.ShowMessage.DateTime = strDateTime;

            if(rr.ShowMessage.Type == "100")
            {
                rr.ShowMessage.ShareResult = "success";
            }

            XMessage.XMessageManager.MessageMnger.SendMsg_SaveGardaViaHistory(rr.ShowMessage);

        }



        #endregion

        #region 默认端
        /// <param name="readerId">回执的发送人（已读的人），群回执时记入群回执</param>
        public void DealWithSendReturnReceipt(string userid, bool isgroup, GardaViaMsgRecord msg, string uuid, bool isSync, DateTime receiveTime, bool isSend, string strJson, string readerId = null)
        {
            // Only receipt records (sys 2) with a non-blank uuid list are handled; anything else
            // returns with no effect.
            if(msg.sys != 2)
            {
                return;
            }

            if(string.IsNullOrWhiteSpace(msg.msg))
            {
                return;
            }

            string[] orgUuids = msg.msg.Split(',');
            if(orgUuids != null && !isSend)
            {
                // A read state is sent for every listed uuid, even one not in ReceiptList. An
                // empty item, as in "a,,b", is notified too.
                foreach(string item in orgUuids)
                {
                    XMessage.SendMsgReturnReceiptState newRet = new XMessage.SendMsgReturnReceiptState();
                    newRet.uuid = item;
                    newRet.state = XMessage.ReturnReceiptState.Readed;
                    newRet.isgroup = isgroup;
                    newRet.userid = userid;
                    if(ReceiptList.ContainsKey(item))
                    {
                        GardaViaReturnReceiptViewModel rr = ReceiptList[item];
                        if(rr != null)
                        {
                            // A tracked message is saved as read, then dropped from ReceiptList so
                            // the timer never times it out.
                            rr.ShowMessage.R = 0;
                            XMessage.XMessageManager.MessageMnger.SendMsg_SaveGardaViaHistory(rr.ShowMessage);
                            rr.SendMessage = null;
                            rr.ShowMessage = null;
                            this.ReceiptList.Remove(item);
                        }
                    }

                    XMessage.XMessageManager.MessageMnger.SendMsg_ReturnReceiptState(newRet);
                }
                if(isgroup && !isSync)
                {
                    Data.DT_MessageHistoryRecord groupReceipt = new Data.DT_MessageHistoryRecord();
                    // For group receipts, userid is the group id and readerId is the member who
                    // read it.
                    groupReceipt.GroupId = userid;
                    groupReceipt.UserBare = readerId;
                    groupReceipt.Extral = msg.msg;
                    DataBaseManager.AddHistoryRecordToQueue(DataType.AddToGroupReceipt, groupReceipt);
                }
            }

            // Synced records only send notifications; all database writes are skipped for them.
            if(!isSync)
            {
                if(isSend)
                {
                    Data.DT_MessageHistoryRecord dt = new Data.DT_MessageHistoryRecord();
                    dt.Extral = msg.msg;
                    dt.IsSend = isSend;
                    DataBaseManager.AddHistoryRecordToQueue(DataType.UpdateRecepit, dt);
                }

                Data.DT_MessageHistoryRecord record = Helpers.RecordConvertHelper.RecepitToDTRecord(userid, isgroup,msg, uuid,  isSync, receiveTime, strJson);
                // The receipt itself is stored as a normal history message, whichever side sent
                // it.
                DataBaseManager.AddHistoryRecordToQueue(DataType.AddToNormalMessage, record);
            }
        }
        #endregion

        #region 定时器

        public void dttime_Tick(object sender, EventArgs e)
        {
            // In IM mode the timer stops itself for good; nothing shown restarts it.
            if(IMSelector.Instance.isIM == IMPassway.IM)
            {
                if(dttime != null)
                {
                    dttime.IsEnabled = false;
                    dttime.Stop();
                }

                return;
            }

            DateTime serverTime = ServerTimer.Timer.CurrentTime;

            IEnumerable<GardaViaReturnReceiptViewModel> rrList = null;
            if(IMSelector.Instance.isIM == IMPassway.IM)
            {
                rrList = ReceiptList.Values.ToList().Where(item => item.SendTime.AddSeconds(10) <= serverTime
                      && !item.IsTimeOut
                      &&item.ShowMessage != null
                      && item.ShowMessage.R == -1);
            }
            else
            {
                // Selects messages still pending (R -1) at least 10 seconds after SendTime by
                // server time. With a 2 second tick, a message sent at 10:00:00 is flagged on the
                // first tick from 10:00:10 on.
                rrList = ReceiptList.Values.ToList().Where(item => item.SendTime.AddSeconds(10) <= serverTime
                    && !item.IsTimeOut
                    && item.ShowMessage != null
                    && item.ShowMessage.R == -1);
            }

            if(rrList != null && rrList.Count() != 0)
            {
                // The matches are copied to a list first, because the loop changes R, which the
                // lazy filter reads.
                List<GardaViaReturnReceiptViewModel> rrList2 = new List<GardaViaReturnReceiptViewModel>(rrList);
                foreach(GardaViaReturnReceiptViewModel item in rrList2)
                {
                  
                    if(item.ShowMessage.R == 0)
                    {
                        return;
                    }

                    XMessage.SendMsgReturnReceiptState ret = new XMessage.SendMsgReturnReceiptState();
                    ret.uuid = item.ID;
                    ret.state = XMessage.ReturnReceiptState.Timeout;
                    ret.isgroup = item.ShowMessage.IsGroupMsg;
                    ret.userid = item.SendMessage.To.User;

                    //回执状态时间，通知本地通知发送超时
                    XMessage.XMessageManager.MessageMnger.SendMsg_ReturnReceiptState(ret);
                    // Setting IsTimeOut and R 2 keeps the next tick from notifying the same
                    // message again.
                    item.IsTimeOut = true;
                    item.ShowMessage.R = 2;
                }
            }
        }
        #endregion
        #endregion
    }

}
