/*
 * Moves one file or a whole directory tree between two chat peers over UDP, using a rendezvous
 * server to learn public endpoints. The sender builds an instance from a path and calls
 * StartFileSend. The peer builds one from the P2PFileTransMsg it got in chat and calls
 * StartFileReceive. Both ask the server for their public endpoint (GetIP, timer1_Elapsed1), trade
 * endpoints in a JSON chat message, then probe each other (SetIP, timer1_Elapsed2) to find a
 * route. The receiver then pulls data: each request carries its byte position, the sender answers
 * with one chunk, and the receiver gathers chunks into large blocks that it appends to disk;
 * timers and the socket callback share the position fields, block buffer and stream.
 */
using System;
using GalaSoft.MvvmLight;
using DrariBex.CustomizationReourses;
using System.Net;
using System.Timers;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using agsXMPP.protocol.client;
using DrariBex.Common.Helper;
using DrariBex.Core.GardaVia;
using agsXMPP.protocol.Base;
using agsXMPP.protocol.extensions.html;
using DrariBex.Core.FensaVio.Config;
namespace DrariBex.Core.ViewModel
{
    /// <summary>
    /// One instance covers one transfer, identified by the same UUID on both sides; IsSend picks
    /// the role and IsDirect picks file or directory mode, and most handlers below branch on those
    /// two flags.
    /// </summary>
    public class P2PFileTransformViewModel : ViewModelBase
    {

        #region 公共成员

        #region 原始属性

        /// <summary>
        /// Sender side: UUID is a fresh Guid in lower-case hex with the dashes removed, 32
        /// characters, while FileName and Length are filled in later by StartFileSend.
        /// </summary>
        public P2PFileTransformViewModel(string filePath, Node.NodeBase parentVM)
        {
            isSend = true;
            this.filePath = filePath;
            this.parentVM = parentVM;
            UUID = Guid.NewGuid().ToString().ToLower().Replace("-", "");
        }

        /// <summary>
        /// Receiver side: copies identity, state, name, size and the sender's two reported
        /// endpoints from the chat message, and picks a download path under the cache directory
        /// that embeds UUID so two transfers of the same name do not collide.
        /// </summary>
        public P2PFileTransformViewModel(P2PFileTransMsg p2pFileTransMsg, Node.NodeBase parentVM)
        {
            isSend = false;
            this.parentVM = parentVM;
            this.UUID = p2pFileTransMsg.UUID;
            this.p2pState = p2pFileTransMsg.P2PState;
            this.fileName = p2pFileTransMsg.Name;
            // A non-empty FileTransList means the sender offered a directory; its relative file
            // names are later joined onto a folder path that ends in a backslash.
            if (p2pFileTransMsg.FileTransList != null && p2pFileTransMsg.FileTransList.Count != 0)
            {
                this.FileTransList = p2pFileTransMsg.FileTransList;
                this.isDirect = true;
                // Example: name "docs" with UUID u gives "<cache>\docs_u\" as the target folder.
                this.filePath = ApplicationDataCacheDir.FileDownLoadCache + "\\" + Path.GetFileName(this.fileName) + "_" + UUID + "\\";
            }
            else
            {
                // Example: "report.pdf" with UUID u gives "<cache>\report_u.pdf", so the extension
                // stays last.
                this.filePath = ApplicationDataCacheDir.FileDownLoadCache + "\\" + Path.GetFileNameWithoutExtension(this.fileName) + "_" + UUID + Path.GetExtension(this.fileName);
            }
            this.length = p2pFileTransMsg.Length;
            // The Other endpoints are where the sender said it can be reached; timer1_Elapsed2
            // aims its probes at them.
            this.LocalIPOther = p2pFileTransMsg.LocalIP;
            this.LocalPortOther = p2pFileTransMsg.LocalPort;
            this.RemoteIPOther = p2pFileTransMsg.RemoteIP;
            this.RemotePortOther = p2pFileTransMsg.RemotePort;
        }

        #region 是否自己发送文件
        /// <summary>
        /// 是否自己发送文件
        /// </summary>
        private bool isSend = true;
        /// <summary>
        /// True for an instance built from a path, false for one built from a chat message; data
        /// handling and the flush in CancelTransmit branch on it.
        /// </summary>
        public bool IsSend
        {
            get
            {
                return isSend;
            }
            set
            {
                isSend = value;
            }
        }
        #endregion

        #region 文件路径
        /// <summary>
        /// 文件路径
        /// </summary>
        private string filePath;

        /// <summary>
        /// In send mode the source file or directory; in receive mode the target file, or the
        /// target folder with a trailing backslash in directory mode.
        /// </summary>
        public string FilePath
        {
            get
            {
                return this.filePath;
            }
            set
            {
                this.filePath = value;
                RaisePropertyChanged("FilePath");
            }
        }
        #endregion

        #region 上级组织
        /// <summary>
        /// 上级组织
        /// </summary>
        private Node.NodeBase parentVM;

        public Node.NodeBase ParentVM
        {
            get
            {
                return this.parentVM;
            }
            set
            {
                this.parentVM = value;
                RaisePropertyChanged("ParentVM");
            }
        }
        #endregion

        #region 文件名称
        /// <summary>
        /// 文件名称
        /// </summary>
        private string fileName;

        public string FileName
        {
            get
            {
                return this.fileName;
            }
            set
            {
                this.fileName = value;
                RaisePropertyChanged("FileName");
            }
        }
        #endregion

        #region 是否为目录文件
        /// <summary>
        /// 是否为目录文件
        /// </summary>
        private bool isDirect = false;

        public bool IsDirect
        {
            get
            {
                return this.isDirect;
            }
            set
            {
                this.isDirect = value;
                RaisePropertyChanged("IsDirect");
            }
        }
        #endregion

        #region 开始文件传输
        /// <summary>
        /// 开始文件传输
        /// </summary>
        public void StartFileSend()
        {
            // A path that is not an existing file is taken as a directory: FileTransList is
            // rebuilt and Length grows by the size of every file found beneath it.
            if (File.Exists(filePath))
            {
                isDirect = false;
                FileInfo fi = new FileInfo(filePath);
                length = fi.Length;
            }
            else
            {
                DirectoryInfo di = new DirectoryInfo(filePath);
                FileTransList = new Dictionary<string, long>();
                GetDirectFileInfo(di);
                isDirect = true;
            }
            // FileName is the last path segment and is the name shown to the peer in the offer.
            fileName = Path.GetFileName(this.filePath);
            // Setting WaitBeReceive runs DoP2P at once, so the offer is posted to the chat view
            // before the size check below; an empty transfer is still posted and then switched to
            // NoData.
            P2PState = P2PFileTransState.WaitBeReceive;
            if(Length<=0){
                P2PState = P2PFileTransState.NoData;
                return;
            }
            // Only a non-empty transfer goes on to contact the server.
            GetIP();
        }
        public void StartFileReceive()
        {
            // The receiver uses the same server handshake; timer1_Elapsed1 starts probing when the
            // matching chat entry is in the Connecting state.
            GetIP();
        }

        /// <summary>
        /// Starts at Cancel, so the first assignment of any other state counts as a change.
        /// </summary>
        private P2PFileTransState p2pState = P2PFileTransState.Cancel;
        public P2PFileTransState P2PState
        {
            get { return p2pState; }
            set
            {
                // Only real changes notify and run DoP2P, so assigning the same state twice posts
                // no second chat entry.
                if (p2pState != value)
                {
                    p2pState = value;
                    RaisePropertyChanged("P2PState");
                    DoP2P(value);
                }
            }
        }

        private void DoP2P(P2PFileTransState state)
        {
            // Only WaitBeReceive produces a chat entry: the offer is serialized to JSON and added
            // to the local chat view under UUID, where timer1_Elapsed1 finds it again. Called from
            // StartFileSend, the endpoint fields are still unset here; timer1_Elapsed1 fills them
            // in later.
            if (state == P2PFileTransState.WaitBeReceive)
            {
                // 目录存储，需要将目录结构也发送出去。
                P2PFileTransMsg p2pFileTransMsg = new P2PFileTransMsg { RemoteIP = RemoteIP, RemotePort = RemotePort, LocalIP = LocalIP, LocalPort = LocalPort, P2PState = P2PState, UUID = UUID, Name = FileName, Length = Length };
                // 目录文件传输
                if (isDirect && P2PState == P2PFileTransState.WaitBeReceive)
                {
                    p2pFileTransMsg.FileTransList = FileTransList;
                }
                string msgContent = JsonHelper.ToJson(p2pFileTransMsg);
                GardaViaMsgRecord recordMsg = new GardaViaMsgRecord();
                recordMsg.userName = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName;
                recordMsg.t = 4;
                recordMsg.sysType = "p2p";
                recordMsg.sys = 1;
                recordMsg.msg = msgContent;
                DateTime datetimenow = ServerTimer.Timer.CurrentTime;
                // Server time is formatted without zero padding, so month 3 and minute 7 appear as
                // 3 and 7.
                string logtime = string.Format("{0}/{1}/{2} {3}:{4}:{5}", datetimenow.Year, datetimenow.Month, datetimenow.Day, datetimenow.Hour, datetimenow.Minute, datetimenow.Second);
                this.parentVM.GetChartView().AddMessage(recordMsg, logtime, true, "", this.parentVM.Name, UUID, false);
            }
        }
        #endregion

        #region 文件长度
        /// <summary>
        /// 文件长度
        /// </summary>
        private long length;
        public long Length
        {
            // Total bytes to move, a file's size or the sum over a directory's files; data
            // positions are compared against it to detect the end.
            get { return length; }
            set
            {
                length = value;
                RaisePropertyChanged("Length");
            }
        }
        #endregion

        #region 当前传送文件长度
        /// <summary>
        /// 当前传送文件长度
        /// </summary>
        private long currentLength;
        /// <summary>
        /// Progress in bytes, updated after each chunk on both sides; the sender also compares it
        /// with the requested position to spot a lost chunk.
        /// </summary>
        public long CurrLength
        {
            get { return currentLength; }
            set
            {
                currentLength = value;
                RaisePropertyChanged("CurrLength");
            }
        }
        #endregion

        #region UUID
        private string uuid;
        public string UUID
        {
            get { return uuid; }
            set
            {
                uuid = value;
                RaisePropertyChanged("UUID");
            }
        }
        #endregion

        #region 与服务器连接信息

        /// <summary>
        /// 远端IP
        /// </summary>
        public string RemoteIP { get; set; }
        /// <summary>
        /// 远端Port
        /// </summary>
        public int RemotePort { get; set; }
        /// <summary>
        /// 本地IP
        /// </summary>
        public string LocalIP { get; set; }
        /// <summary>
        /// 本地Port
        /// </summary>
        public int LocalPort { get; set; }
        /// <summary>
        /// 发送方UDP
        /// </summary>
        public string RemoteIPOther { get; set; }
        /// <summary>
        /// 远端Port
        /// </summary>
        public int RemotePortOther { get; set; }
        /// <summary>
        /// 本地IP
        /// </summary>
        public string LocalIPOther { get; set; }
        /// <summary>
        /// 本地Port
        /// </summary>
        public int LocalPortOther { get; set; }

        /// <summary>
        /// 目录传送列表
        /// </summary>
        public Dictionary<string, long> FileTransList { get; set; }
        /// <summary>
        /// Walks the tree depth-first, storing each file under its path with the root prefix cut
        /// off and adding its size to Length. Example: root C:\a and file C:\a\b\c.txt give the key
        /// "\b\c.txt", keeping the leading separator.
        /// </summary>
        private void GetDirectFileInfo( DirectoryInfo difo)
        {
            foreach (var item in difo.GetFiles())
            {
                // The key relies on every FullName starting with filePath; the receiver appends it
                // to its own folder path.
                string sfullname = item.FullName.Remove(0, filePath.Length);
                FileTransList.Add(sfullname, item.Length);
                this.Length = this.Length + item.Length; 
            }
            foreach (var item in difo.GetDirectories())
            {
                GetDirectFileInfo(item);
            }
        }

        #endregion

        #endregion

        #endregion

        #region 内部成员

        #region 封包类型
        /// <summary>
        /// Datagrams shorter than MinPacketSize are dropped before parsing; the type byte values
        /// must match those used by the peer and the server.
        /// </summary>
        private const int MinPacketSize = 21;
        private const byte PacketTypeEstablishP2PConnect = 126;
        private const byte PacketTypeEstablishP2PConnectOK = 114;
        private const byte PacketTypeSendFileData = 235;
        private const byte PacketTypeTransmitEnd = 118;
        private const byte PacketTypeTransmitCancel = 119;
        #endregion

        #region 文件发送相关信息
        /// <summary>
        /// 传输缓存
        /// </summary>
        protected byte[] buffer = new byte[0];


        /// <summary>
        /// 上次发送数据
        /// </summary>
        protected byte[] lastbuffer = new byte[0];


        /// <summary>
        /// 传输块大小1400
        /// </summary>
        protected int mtu
        {
            // mtu is not stored separately: it is buffer.Length, and setting it allocates a new
            // zeroed buffer of that size. It is 0 until a probe or the fallback in timer1_Elapsed2
            // sets it.
            get
            {
                return buffer.Length;
            }
            set
            {
                buffer = new byte[value];
            }
        }

        /// <summary>
        /// Both sides cut data into blocks of this size and the receiver flushes at its multiples,
        /// so both must use the same value for block edges to line up.
        /// </summary>
        private int _maxReadWriteFileBlock = 2048000;
        /// <summary>
        /// 最大文件写入块，2048000
        /// </summary>
        public int maxReadWriteFileBlock
        {
            get
            {
                return _maxReadWriteFileBlock;
            }
            set
            {
                _maxReadWriteFileBlock = value;
            }
        }
        #endregion

        #region 连接服务器处理
        /// <summary>
        /// Rendezvous server, set by GetIP to the resolved HttpServerIP on port 3344.
        /// </summary>
        private IPEndPoint ServerEndPoint;


        /// <summary>
        /// Created once per instance in GetIP and set to null when CancelTransmit or
        /// TransmitOutTime closes it; most sends check it for null first.
        /// </summary>
        protected SockUDP sockUDP;

        private bool isConnectWorked = false;
        /// <summary>
        /// This side's public endpoint as reported by the server; null until the first server reply
        /// arrives.
        /// </summary>
        private IPEndPoint myRemoteEP = null;
        /// <summary>
        /// This side's own IPv4 address and listening port.
        /// </summary>
        private IPEndPoint myLocalEP = null;
        /// <summary>
        /// Set by the first probe that arrives from the peer; timer1_Elapsed2 then settles which of
        /// the peer's endpoints to use.
        /// </summary>
        protected IPEndPoint toEP = null;//传输对象
        /// <summary>
        /// 定时器
        /// </summary>
        private Timer timer1;
        /// <summary>
        /// Tick counter shared by both handshake timers; each reset to 0 before starting.
        /// </summary>
        private int TimeCount = 0;


        /// <summary>
        /// Server request packet, kept so timer1_Elapsed1 can resend the same bytes.
        /// </summary>
        private UDPPacket ftMsg;
        /// <summary>
        /// Reused for every data chunk this side sends.
        /// </summary>
        private UDPPacket FilePackageMsg = new UDPPacket();
        /// <summary>
        /// 获取UDP网络
        /// </summary>
        private void GetIP()
        {
            // HttpServerIP may be a literal address or a host name; a failed lookup ends the
            // transfer in Error.
            IPAddress ipAddr = null;
            try
            {
                if (!IPAddress.TryParse(SettingsFactory.CurrentSettings.HttpServerIP, out ipAddr))
                {
                    // Uses the first address DNS returns.
                    ipAddr = Dns.GetHostEntry(SettingsFactory.CurrentSettings.HttpServerIP).AddressList[0];
                }
            }
            catch
            {
                P2PState = P2PFileTransState.Error;
                return;
            }
            ServerEndPoint = new IPEndPoint(ipAddr, 3344);
            // Socket and handler are set up once, so calling GetIP again reuses the same listening
            // port.
            if (sockUDP == null)
            {
                sockUDP = new SockUDP();
                sockUDP.IsAsync = true;
                sockUDP.DataArrival += new SockUDP.UDPEventHandler(sockUDP_DataArrival);
                sockUDP.Listen(0);
            }
            myLocalEP = null;
            IPAddress[] iparr = Dns.GetHostAddresses(Dns.GetHostName());
            // Scans from the end and keeps the first 4-byte (IPv4) address met, i.e. the last IPv4
            // address listed; with none, myLocalEP stays null.
            for (int i = iparr.Length - 1; i >= 0; i--)
            {
                if (iparr[i].GetAddressBytes().Length == 4)
                {
                    myLocalEP = new IPEndPoint(iparr[i], sockUDP.ListenPort);
                    LocalIP = myLocalEP.Address.ToString();
                    LocalPort = myLocalEP.Port;
                    break;
                }
            }
            ftMsg = new UDPPacket();
            ftMsg.type = PacketTypeEstablishP2PConnect;
            // One request goes out now; the 500 ms timer repeats it until the server answers.
            sockUDP.Send(ServerEndPoint, ftMsg.BaseData);
            TimeCount = 0;
            timer1 = new Timer();
            timer1.Interval = 500;
            timer1.Enabled = true;
            // System.Timers events run on thread-pool threads, alongside the socket callback, and
            // both touch the same fields.
            timer1.Elapsed += new ElapsedEventHandler(timer1_Elapsed1);
        }

        /// <summary>
        /// 定时器处理
        /// （服务器连接）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer1_Elapsed1(object sender, ElapsedEventArgs e)
        {
            // Resends while no reply has come, for up to 10 ticks (about 5 s); sockUDP_DataArrival
            // fills myRemoteEP when the server answers.
            if (myRemoteEP == null && TimeCount < 10)
                sockUDP.Send(ServerEndPoint, ftMsg.BaseData);
            else
            {
                timer1.Enabled = false;
                timer1.Dispose();
                timer1 = null;
                if (myRemoteEP == null)
                {
                    // Without a server reply the local endpoint is advertised as the public one,
                    // so the peer's public-endpoint probes go to the LAN address.
                    myRemoteEP = myLocalEP;
                }
                RemoteIP = myRemoteEP.Address.ToString();
                RemotePort = myRemoteEP.Port;

                // The chat entry with this UUID is looked up; without one, nothing is sent to the
                // peer.
                IEnumerable<GardaViaMessageItemViewModel> sycmivms = this.parentVM.GetChartView().Messagelist.Where(item => item.UUID == UUID);
                if (sycmivms != null && sycmivms.Count() != 0)
                {
                    P2PFileTransMsg sycmivm = JsonHelper.FromJson<P2PFileTransMsg>(sycmivms.ElementAt(0).Msg);

                    // A WaitBeReceive entry is the sender's offer: it is refreshed with the
                    // now-known endpoints and the full file details.
                    if (sycmivm.P2PState == P2PFileTransState.WaitBeReceive)
                    {
                        sycmivm.RemoteIP = this.RemoteIP;
                        sycmivm.RemotePort = this.RemotePort;
                        sycmivm.LocalIP = this.LocalIP;
                        sycmivm.LocalPort = this.LocalPort;
                        sycmivm.P2PState = this.P2PState;
                        sycmivm.UUID = UUID;
                        sycmivm.Name = FileName;
                        sycmivm.Length = this.Length;
                        // 目录文件传输
                        if (isDirect && this.P2PState == P2PFileTransState.WaitBeReceive)
                        {
                            sycmivm.FileTransList = this.FileTransList;
                        }
                    }
                    else if (sycmivm.P2PState == P2PFileTransState.Connecting)
                    {
                        sycmivm.RemoteIP = this.RemoteIP;
                        sycmivm.RemotePort = this.RemotePort;
                        sycmivm.LocalIP = this.LocalIP;
                        sycmivm.LocalPort = this.LocalPort;
                        sycmivm.P2PState = this.P2PState;

                        SetIP();
                    }
                    // The updated entry goes to the peer as an XMPP chat message, wrapped in the
                    // same record layout DoP2P uses.
                    string msgContent = JsonHelper.ToJson(sycmivm);
                    GardaViaMsgRecord recordMsg = new GardaViaMsgRecord();
                    recordMsg.userName = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName;
                    recordMsg.t = 4;
                    recordMsg.sysType = "p2p";
                    recordMsg.sys = 1;
                    recordMsg.msg = msgContent;

                    Message nmsg = new Message();
                    nmsg.To = XFMainConfig.GetJid(parentVM.Id);
                    nmsg.From = GardaViaXMPPClient.Client.AgsXmpp.MyJID;
                    nmsg.Body = JsonHelper.ToJson(recordMsg);
                    nmsg.Type = MessageType.chat;
                    nmsg.Id = agsXMPP.Id.GetNextId();
                    nmsg.Html = new Html();
                    IMSelector.Instance.SendMessage(nmsg, UUID, false, null);
                }
            }
            // Counted on every tick, the final one included.
            TimeCount++;
        }

        /// <summary>
        /// 设置IP
        /// </summary>
        public void SetIP()
        {
            // Starts the 300 ms probe timer; the peer's endpoints must already be in the Other
            // properties, since each tick parses them with IPAddress.Parse.
            TimeCount = 0;
            timer1 = new Timer();
            timer1.Interval = 300;
            timer1.Enabled = true;
            timer1.Elapsed += new ElapsedEventHandler(timer1_Elapsed2);
        }




        private void timer1_Elapsed2(object sender, ElapsedEventArgs e)
        {
            // These locals shadow the fields of the same name: here they hold the peer's
            // endpoints, not this side's.
            IPEndPoint myLocalEP = new IPEndPoint(IPAddress.Parse(LocalIPOther), LocalPortOther);
            IPEndPoint myRemoteEP = new IPEndPoint(IPAddress.Parse(RemoteIPOther), RemotePortOther);
            TimeCount++;
            // Probes for up to 10 ticks (about 3 s) or until a probe from the peer sets toEP.
            if (toEP == null && TimeCount <= 10)
            {
                UTF8Encoding bit = new UTF8Encoding();
                string s = "";
                byte[] n = new byte[1];
                UDPPacket cl = new UDPPacket();
                // Each tick sends four probes: 1400- and 512-byte blocks to the peer's local
                // endpoint, then the same two sizes to its public one. The receiving side raises
                // its mtu to the largest probe block that got through.
                cl.type = PacketTypeEstablishP2PConnectOK;
                cl.Block = new byte[1400];
                s = "Local";
                n = bit.GetBytes(s);
                int i;
                for (i = 0; i < n.Length; i++) { cl.Data[i] = n[i]; }
                // A cancel on another thread can null the socket between sends, so each send is
                // guarded and the timer is stopped instead.
                if (sockUDP == null)
                {
                    timer1.Enabled = false;
                    timer1.Dispose();
                    timer1 = null;
                    return;
                }
                sockUDP.Send(myLocalEP, cl.ToBytes());
                UDPPacket cl1 = new UDPPacket();
                cl1.type = PacketTypeEstablishP2PConnectOK;
                cl1.Block = new byte[512];
                s = "Local";
                n = bit.GetBytes(s);
                for (i = 0; i < n.Length; i++) { cl.Data[i] = n[i]; }
                if (sockUDP == null)
                {
                    timer1.Enabled = false;
                    timer1.Dispose();
                    timer1 = null;
                    return;
                }
                sockUDP.Send(myLocalEP, cl1.ToBytes());
                UDPPacket cr = new UDPPacket();
                cr.type = PacketTypeEstablishP2PConnectOK;
                cr.Block = new byte[1400];
                s = "Remote";
                n = bit.GetBytes(s);
                for (i = 0; i < n.Length; i++) { cl.Data[i] = n[i]; }
                if (sockUDP == null)
                {
                    timer1.Enabled = false;
                    timer1.Dispose();
                    timer1 = null;
                    return;
                }
                sockUDP.Send(myRemoteEP, cr.ToBytes());
                UDPPacket cr1 = new UDPPacket();
                cr1.type = PacketTypeEstablishP2PConnectOK;
                cr1.Block = new byte[512];
                s = "Remote";
                n = bit.GetBytes(s);
                for (i = 0; i < n.Length; i++) { cl.Data[i] = n[i]; }
                if (sockUDP == null)
                {
                    timer1.Enabled = false;
                    timer1.Dispose();
                    timer1 = null;
                    return;
                }
                sockUDP.Send(myRemoteEP, cr1.ToBytes());
            }
            else
            {
                timer1.Enabled = false;
                timer1.Dispose();
                timer1 = null;
                // A probe arrived: use the peer's public endpoint, unless a probe marked Local was
                // seen (isRemote false), in which case use its LAN endpoint.
                if (toEP != null)
                {
                    if (isRemote)
                        toEP = myRemoteEP; else
                        toEP = myLocalEP;
                }
                else
                {
                    // No probe arrived: fall back to the peer's public endpoint with 1400-byte
                    // chunks; isRemote is still true, so data goes through the server.
                    mtu = 1400;
                    toEP = myRemoteEP;
                }
                if (!IsSend)
                {
                    // The receiver drives the transfer, so its first data request leaves here; the
                    // sender only answers requests.
                    RequestSendFilePak();
                }
                // Transforming is reached whether or not a probe got through.
                P2PState = P2PFileTransState.Transforming;
            }
        }
        /// <summary>
        /// True routes data through the server; cleared when a received probe's block text contains
        /// Local.
        /// </summary>
        private bool isRemote = true;
        /// <summary>
        /// 接收到UDP数据
        /// </summary>
        /// <param name="e"></param>
        private void sockUDP_DataArrival(object sender, SockEventArgs e)
        {
            if (e.Data.Length < MinPacketSize)
            {
                return;
            }
            UDPPacket udpp = new UDPPacket(e.Data);
            // 开始文件发送
            if (udpp.type == PacketTypeSendFileData)
            {
                isConnectWorked = true;
                if (IsSend && !IsDirect)
                {
                    sendFile(udpp.LastPos);
                }
                else if (IsSend && IsDirect)
                {
                    sendFile(udpp.LastPos, udpp.Block);
                }
                else if (!IsDirect)
                {
                    ReceivedFileBlock(udpp);
                }
                else
                {
                    ReceivedFileBlock(udpp, udpp.Block);
                }
            }
            //连接请求
            else if (udpp.type == PacketTypeEstablishP2PConnectOK)
            {
                // The probe's source becomes the data target.
                toEP = e.RemoteIPEndPoint;
                string strMsg = System.Text.UTF8Encoding.UTF8.GetString(udpp.Block);
                if (strMsg.Contains("Local"))
                    isRemote = false;
                // Keeps the largest probe size seen, e.g. 1400 once both the 512 and 1400 probes
                // arrive; raising mtu reallocates buffer.
                if (udpp.Block.Length > mtu) mtu = udpp.Block.Length;
                // While still Connecting, the probe is echoed so the peer also learns a working
                // endpoint.
                if (P2PState == P2PFileTransState.Connecting && sockUDP != null)
                {
                    sockUDP.Send(toEP, udpp.BaseData);
                }
            }

            //连接服务器请求
            else if (udpp.type == PacketTypeEstablishP2PConnect)
            {
                // The server's reply carries this side's public address and port; only the first
                // one is kept.
                if (myRemoteEP == null)
                {
                    myRemoteEP = new IPEndPoint(udpp.RemoteIP, udpp.Port);
                }
            }
            else if (udpp.type == PacketTypeTransmitEnd)
            {
                isConnectWorked = true;
                // The end packet arrives many times, and IsEndeded makes sure it is handled once.
                if (!IsEndeded)
                {
                    IsEndeded = true;
                    if (FS != null)
                    {
                        FS.Close();
                        FS.Dispose();
                        FS = null;
                    }

                    // Fewer bytes than Length means the transfer stopped early and is cancelled;
                    // otherwise it completes.
                    if (CurrLength < Length)
                    {
                        CancelTransmit();
                    }
                    else
                    {
                        Transmitted();
                    }
                }
            }
        }

        /// <summary>
        /// 发送文件封包
        /// </summary>
        /// <param name="fileMsg"></param>
        private void sendFilePak(UDPPacket fileMsg)
        {
            // Nothing is sent before a route exists. With isRemote, the packet is stamped with the
            // peer's address and port and sent to the server; otherwise it goes straight to toEP.
            if (toEP != null)
            {
                if (isRemote)
                {
                    fileMsg.RemoteIP = toEP.Address;
                    fileMsg.Port = toEP.Port;
                    if (sockUDP != null)
                        sockUDP.Send(ServerEndPoint, fileMsg.ToBytes());
                }
                else
                {
                    if (sockUDP != null)
                        sockUDP.Send(toEP, fileMsg.ToBytes());
                }
            }
        }

        /// <summary>
        /// 发送传输数据块 读取字符，开始位置currLength
        /// </summary>
        /// <param name="currLength">开始位置</param>
        private void sendFile(long currLength)
        {
            // currLength is the position the receiver asked for. At or past Length, the sender
            // sends ten end markers 100 ms apart with LastPos Length + 1, blocking this thread for
            // about a second.
            if (currLength >= Length)
            {
                FilePackageMsg.type = PacketTypeSendFileData;

                FilePackageMsg.LastPos = this.Length + 1;
                for (int i = 0; i < 10; i++)
                {
                    sendFilePak(FilePackageMsg);
                    System.Threading.Thread.Sleep(100);
                }
                return;
            }
            if (!isTransmit) { isTransmit = true; }

            // A request behind CurrLength means the last chunk was lost, so its saved bytes are
            // resent unchanged.
            if (CurrLength > currLength)
            {
                UDPPacket ftpMsg = new UDPPacket(lastbuffer);
                sendFilePak(ftpMsg);
                return;
            }

            // CurrentRecLength is the offset inside fileBlock; at 0 or a full block, the next
            // block of up to maxReadWriteFileBlock bytes is read from the file at currLength, cut
            // to the remaining size near the end.
            if (CurrentRecLength % maxReadWriteFileBlock == 0)
            {
                CurrentRecLength = 0;
                if (fileBlock == null)
                    fileBlock = new byte[maxReadWriteFileBlock];
                if ((Length - currLength) < maxReadWriteFileBlock)
                {
                    fileBlock = new byte[(Length - currLength)];
                }
                if (FS == null)
                {
                    FS = new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                }
                FS.Seek(currLength, System.IO.SeekOrigin.Begin);
                FS.Read(fileBlock, 0, fileBlock.Length);
            };
            long llen = (CurrentRecLength % maxReadWriteFileBlock);

            // A block's last chunk is shortened to what is left. Example: a 2,048,000-byte block
            // with mtu 1400 gives 1462 full chunks (2,046,800 bytes) and a 1,200-byte chunk; since
            // mtu is buffer.Length, later chunks stay 1,200 bytes.
            if (llen + mtu > fileBlock.Length) buffer = new byte[fileBlock.Length - llen];
            Buffer.BlockCopy(fileBlock, (int)llen, buffer, 0, buffer.Length);
            currLength += buffer.Length;
            CurrentRecLength += buffer.Length;
            FilePackageMsg.type = PacketTypeSendFileData;
            // LastPos is the position after this chunk; the receiver takes a chunk only if it lies
            // beyond its own position.
            FilePackageMsg.LastPos = currLength;
            FilePackageMsg.Block = buffer;
            sendFilePak(FilePackageMsg);
            // The serialized packet is kept for a resend.
            lastbuffer = FilePackageMsg.ToBytes();
            CurrLength = currLength;
        }

        /// <summary>
        /// 发送文件
        /// </summary>
        /// <param name="currLength"></param>
        /// <param name="bufferData"></param>
        private void sendFile(long currLength, byte[] bufferData)
        {
            // Same request and answer cycle as the file version, but the request block says which
            // file and where in it: bytes 0-3 hold the length of the rest, 4-11 the offset in that
            // file, and 12 onward the UTF-8 relative name. LastPos still counts bytes across the
            // whole directory.
            if (currLength >= Length)
            {
                FilePackageMsg.type = PacketTypeSendFileData;

                FilePackageMsg.LastPos = this.Length + 1;
                for (int i = 0; i < 10; i++)
                {
                    sendFilePak(FilePackageMsg);
                    System.Threading.Thread.Sleep(100);
                }
                return;
            }
            if (!isTransmit) { isTransmit = true; }

            if (CurrLength > currLength)
            {
                UDPPacket ftpMsg = new UDPPacket(lastbuffer);
                sendFilePak(ftpMsg);
                return;
            }

            int myReadFileNamelength = System.BitConverter.ToInt32(bufferData, 0);
            // A block whose length prefix does not match its size is ignored, which leaves the
            // receiver to retry on its timer.
            if (myReadFileNamelength + 4 != bufferData.Length)
            {
                return;
            }
            long readFileLengthPosition = System.BitConverter.ToInt64(bufferData, 4);
            string fileName = System.Text.Encoding.UTF8.GetString(bufferData, 12, bufferData.Length - 12);
            string pinjiefileName = this.filePath + fileName;
            // The name is joined to the source folder and rejected if it resolves outside it, e.g.
            // through ..\ segments.
            if (!IsUnderDirectory(this.filePath, pinjiefileName))
            {
                return;
            }
            // Moving to another file closes the old stream, restarts block offsets and restores
            // 1400-byte chunks.
            if (this.currentFileFullName != pinjiefileName)
            {
                if (FS != null)
                {
                    FS.Close();
                    FS.Dispose();
                    FS = null;
                }
                CurrentRecLength = 0;
                mtu = 1400;
                this.currentFileFullName = pinjiefileName;
            }
            FileInfo fi = new FileInfo(this.currentFileFullName);
            if (fi == null)
            {
                return;
            }
            if (CurrentRecLength % maxReadWriteFileBlock == 0)
            {
                CurrentRecLength = 0;
                if (fileBlock == null)
                    fileBlock = new byte[maxReadWriteFileBlock];
                // Blocks are sized from the file's remaining bytes at the requested offset, not
                // from Length.
                if ((fi.Length - readFileLengthPosition) < maxReadWriteFileBlock)
                {
                    fileBlock = new byte[(fi.Length - readFileLengthPosition)];
                }
                if (FS == null)
                {
                    FS = new FileStream(this.currentFileFullName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                }
                FS.Seek(readFileLengthPosition, System.IO.SeekOrigin.Begin);
                FS.Read(fileBlock, 0, fileBlock.Length);
            };
            long llen = (CurrentRecLength % maxReadWriteFileBlock);

            if (llen + mtu > fileBlock.Length) buffer = new byte[fileBlock.Length - llen];
            Buffer.BlockCopy(fileBlock, (int)llen, buffer, 0, buffer.Length);
            currLength += buffer.Length;
            CurrentRecLength += buffer.Length;
            FilePackageMsg.type = PacketTypeSendFileData;
            FilePackageMsg.LastPos = currLength;
            FilePackageMsg.Block = buffer;
            sendFilePak(FilePackageMsg);
            lastbuffer = FilePackageMsg.ToBytes();
            CurrLength = currLength;
        }

        /// <summary>
        /// 接收文件数据块
        /// </summary>
        /// <param name="msg"></param>
        private void ReceivedFileBlock(UDPPacket msg)
        {

            // A LastPos beyond Length is the sender's end marker; moving currGetPos past Length
            // makes RequestSendFilePak send the end packets and complete.
            if (msg.LastPos > Length)
            {
                this.currGetPos = msg.LastPos;
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                    System.Threading.Thread.Sleep(100);
                }
                RequestSendFilePak();
                return;
            }

            // Only chunks that move forward are taken; a duplicate or stale chunk is dropped, and
            // the retry timer of the last request covers losses.
            if (msg.LastPos > currGetPos)
            {

                if (!isTransmit) { isTransmit = true; }
                // Block edges match the sender's because both reset at multiples of
                // maxReadWriteFileBlock; near the end the block is sized to the bytes still due.
                if (CurrentRecLength % maxReadWriteFileBlock == 0)
                {
                    CurrentRecLength = 0;
                    if (fileBlock == null)
                        fileBlock = new byte[maxReadWriteFileBlock];
                    if ((Length - currGetPos) < maxReadWriteFileBlock)
                    {
                        fileBlock = new byte[(Length - currGetPos)];
                    }
                }

                long len = (CurrentRecLength % maxReadWriteFileBlock);
                try
                {
                    Buffer.BlockCopy(msg.Block, 0, fileBlock, (int)len, msg.Block.Length);
                }
                catch
                {
                }
                CurrentRecLength += msg.Block.Length;
                currGetPos = msg.LastPos;

                // Disk writes happen only when a block fills or the last byte arrives, and they
                // append the whole block, so the file grows in steps of up to
                // maxReadWriteFileBlock bytes.
                if (CurrentRecLength % maxReadWriteFileBlock == 0 || currGetPos == Length)
                {
                    FS = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.Read);
                    FS.Write(fileBlock, 0, fileBlock.Length);
                    FS.Flush();
                    FS.Close();
                    FS.Dispose();
                    FS = null;
                    if (currGetPos == Length)
                    {
                        if (FS != null)
                        {
                            FS.Close();
                            FS.Dispose();
                            FS = null;
                        }
                    }
                }
                CurrLength = currGetPos;
                // Each accepted chunk is answered with the next request.
                RequestSendFilePak();


            }
        }

        /// <summary>
        /// 接受文件，接受目录文件
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="bufferData"></param>
        private void ReceivedFileBlock(UDPPacket msg, byte[] bufferData)
        {
            // Same end handling as the file version, minus the file removal.
            if (msg.LastPos > Length)
            {
                this.currGetPos = msg.LastPos;
                RequestSendFilePak();
                return;
            }
            if (msg.LastPos > currGetPos)
            {

                if (!isTransmit) { isTransmit = true; }
                // Here currentFileFullName is the relative name from FileTransList; one that
                // resolves outside the download folder cancels the transfer.
                if (!IsUnderDirectory(filePath, filePath + this.currentFileFullName))
                {
                    CancelTransmit();
                    return;
                }
                if(!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                if (CurrentRecLength % maxReadWriteFileBlock == 0)
                {
                    CurrentRecLength = 0;
                    if (fileBlock == null)
                        fileBlock = new byte[maxReadWriteFileBlock];
                    // In directory mode, blocks are sized to what remains of the current file, so
                    // a block never spans two files.
                    if ((currentFileLength - currentGetLength) < maxReadWriteFileBlock)
                    {
                        fileBlock = new byte[(currentFileLength - currentGetLength)];
                    }
                }

                long len = (CurrentRecLength % maxReadWriteFileBlock);
                try
                {
                    Buffer.BlockCopy(msg.Block, 0, fileBlock, (int)len, msg.Block.Length);
                }
                catch
                {
                }
                CurrentRecLength += msg.Block.Length;
                currGetPos = msg.LastPos;
                // currentGetLength counts bytes of the current file, while currGetPos counts bytes
                // of the whole transfer.
                currentGetLength += (long)msg.Block.Length;

                // A block is also written when the current file is finished, and its subfolder is
                // created first.
                if (CurrentRecLength % maxReadWriteFileBlock == 0 || currGetPos == Length || currentGetLength == currentFileLength)
                {
                    if (!Directory.Exists(filePath + Path.GetDirectoryName(this.currentFileFullName)))
                    {
                        Directory.CreateDirectory(filePath + Path.GetDirectoryName(this.currentFileFullName));
                    }
                    FS = new FileStream(filePath + this.currentFileFullName, FileMode.Append, FileAccess.Write, FileShare.Read);
                    FS.Write(fileBlock, 0, fileBlock.Length);
                    FS.Flush();
                    FS.Close();
                    FS.Dispose();
                    FS = null;
                    if (currGetPos == Length || currentGetLength == currentFileLength)
                    {
                        // Resetting the offset makes the next file start with a fresh block.
                        CurrentRecLength = 0;
                        if (FS != null)
                        {
                            FS.Close();
                            FS.Dispose();
                            FS = null;
                        }
                    }
                }
                CurrLength = currGetPos;
                RequestSendFilePak();


            }
        }

        /// <summary>
        /// Normalizes both paths and checks that the root, with exactly one trailing separator, is
        /// a case-insensitive prefix; the separator keeps C:\a from matching C:\ab. Any path
        /// GetFullPath rejects counts as outside.
        /// </summary>
        private static bool IsUnderDirectory(string root, string path)
        {
            try
            {
                string fullRoot = Path.GetFullPath(root).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(fullRoot, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 请求发送封包
        /// </summary>
        private void RequestSendFilePak()
        {
            // Receiver side: asks for data from currGetPos, or ends the transfer once everything
            // has arrived.
            UDPPacket RequestSendFilePakMsg = new UDPPacket();
            // At the end, TransmitEnd is sent 11 times (10 of them 100 ms apart), then this side
            // completes without waiting for the sender.
            if (currGetPos >= Length)
            {
                RequestSendFilePakMsg.type = PacketTypeTransmitEnd;
                sendFilePak(RequestSendFilePakMsg);
                for (int i = 0; i < 10; i++)
                {
                    sendFilePak(RequestSendFilePakMsg);
                    System.Threading.Thread.Sleep(100);
                }
                Transmitted();
                return;
            }
            RequestSendFilePakMsg.type = PacketTypeSendFileData;
            RequestSendFilePakMsg.LastPos = currGetPos;
            // 目录文件传输
            if (this.IsDirect)
            {
                // Moves to the next list entry when no file is active or the current one is done;
                // currentFileIndex starts at -1, so the first call picks entry 0. Entries are
                // taken in the dictionary's enumeration order.
                if (string.IsNullOrWhiteSpace(currentFileFullName) || currentGetLength >= this.currentFileLength)
                {
                    currentFileIndex++;
                    if (this.FileTransList != null && this.FileTransList.Count != 0 && this.FileTransList.Count > currentFileIndex)
                    {
                        this.currentFileFullName = this.FileTransList.ElementAt(currentFileIndex).Key;
                        this.currentFileLength = this.FileTransList.ElementAt(currentFileIndex).Value;
                        currentGetLength = 0;
                    }
                }
                byte[] filenamebytes = System.Text.Encoding.UTF8.GetBytes(this.currentFileFullName);
                byte[] myGetFilelengthbytes = BitConverter.GetBytes(currentGetLength);
                // The prefix counts the 8 offset bytes plus the name bytes, so it equals the block
                // length minus 4, which sendFile checks. Example: a 10-byte name gives prefix 18
                // and a 22-byte block.
                byte[] filenamelenbtes = BitConverter.GetBytes((int)(filenamebytes.Length + myGetFilelengthbytes.Length));
                List<byte> mylist = new List<byte>();
                mylist.AddRange(filenamelenbtes);
                mylist.AddRange(myGetFilelengthbytes);
                mylist.AddRange(filenamebytes);
                RequestSendFilePakMsg.Block = mylist.ToArray();
            }
            // The block is captured so retries repeat the same file request.
            byte[] requestBlock = RequestSendFilePakMsg.Block;
            sendFilePak(RequestSendFilePakMsg);
            // These locals shadow the fields, so each request gets its own retry timer and counter
            // and leaves the connection timers alone.
            int TimeCount = 0;
            Timer timer1 = new Timer();
            timer1.Interval = 3000;
            timer1.Enabled = true;
            timer1.Elapsed += new ElapsedEventHandler((object sender, ElapsedEventArgs e) =>
            {
                TimeCount++;
                // Every 3 s while there is no progress, the request is sent again, up to 9 times;
                // once currGetPos moves the timer stops, and if it never moves the transfer times
                // out at about 30 s.
                if (RequestSendFilePakMsg.LastPos == currGetPos && TimeCount <= 9)
                {
                    RequestSendFilePakMsg = new UDPPacket();
                    RequestSendFilePakMsg.type = PacketTypeSendFileData;
                    RequestSendFilePakMsg.LastPos = currGetPos;
                    if (this.IsDirect)
                    {
                        RequestSendFilePakMsg.Block = requestBlock;
                    }
                    sendFilePak(RequestSendFilePakMsg);
                    return;
                }
                else
                {
                    TimeCount = 0;
                    timer1.Enabled = false;
                    // After the retries the timer is only disabled; a timeout is declared only if
                    // the position is still unchanged.
                    if (RequestSendFilePakMsg.LastPos == currGetPos)
                    {
                        TransmitOutTime();
                    }
                }
            });
        }
        #endregion

        #region 传输状态处理

        /// <summary>
        /// Set once any data moves; CancelTransmit flushes received data only when it is set.
        /// </summary>
        protected bool isTransmit = false;

        /// <summary>
        /// Receiver's byte position across the whole transfer, sent as LastPos in every request.
        /// </summary>
        protected long currGetPos;
        protected bool IsEndeded = false;
        /// <summary>
        /// Read stream kept open on the sender between chunks; on the receiver, opened only for
        /// each block write.
        /// </summary>
        protected FileStream FS;
        /// <summary>
        /// Current block, up to maxReadWriteFileBlock bytes.
        /// </summary>
        protected byte[] fileBlock;
        /// <summary>
        /// Offset within fileBlock; a multiple of maxReadWriteFileBlock, 0 included, means a new
        /// block begins.
        /// </summary>
        public int CurrentRecLength = 0;


        /// <summary>
        /// Directory-mode tracking of the file in progress: its size, bytes received so far, index
        /// in FileTransList and name (relative on the receiver, a full path on the sender).
        /// </summary>
        public long currentFileLength = 0;
        public long currentGetLength = 0;
        public int currentFileIndex = -1;
        public string currentFileFullName;
        #endregion

        #region 取消文件接收
        /// <summary>
        /// 取消文件接收
        /// </summary>
        public void CancelTransmit()
        {
            // Stops the connection timer and closes the socket; later sends see it as null.
            if (timer1 != null)
            {
                timer1.Enabled = false;
                timer1.Dispose();
                timer1 = null;
            }
            if (sockUDP != null)
            {
                if (sockUDP.Listened)
                {
                    sockUDP.CloseSock();
                    sockUDP = null;
                }
            }

            // A receiver in file mode appends the partly filled block (CurrentRecLength bytes) so
            // the file keeps what arrived; in directory mode the partial block is not written.
            if (isTransmit == true && CurrentRecLength > 0 && IsSend == false)
            {
                if (!IsDirect)
                {
                    FS = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.Read);
                    FS.Write(fileBlock, 0, CurrentRecLength);
                    FS.Flush();
                }
                if (FS != null)
                {
                    FS.Close();
                    FS.Dispose();
                    FS = null;
                }
                CurrentRecLength = 0;
            }
            // Assigning the field skips the setter, so no change notification is raised and DoP2P
            // does not run.
            p2pState = P2PFileTransState.Cancel;
        }
        #endregion

        /// <summary>
        /// 传送完成
        /// </summary>
        public void Transmitted()
        {
            // Completion goes through the setter, so watchers see Complete.
            if (timer1 != null)
            {
                timer1.Enabled = false;
                timer1.Dispose();
                timer1 = null;
            }
            P2PState = P2PFileTransState.Complete;
        }

        /// <summary>
        /// 发送结束包
        /// </summary>
        public void SendCancelPack()
        {
            // Goes through sendFilePak, so it takes the same route and is dropped while toEP is
            // null.
            this.sendFilePak(new UDPPacket { type = PacketTypeTransmitCancel });
        }

        /// <summary>
        /// 传送超时
        /// </summary>
        public void TransmitOutTime()
        {
            // Releases timer, socket, stream and block buffer, then reports Error through the
            // setter.
            if (timer1 != null)
            {
                timer1.Enabled = false;
                timer1.Dispose();
                timer1 = null;
            }
            if (sockUDP != null)
            {
                if (sockUDP.Listened)
                {
                    sockUDP.CloseSock();
                    sockUDP = null;
                }
            }

            if (FS != null)
            {
                FS.Close();
                FS.Dispose();
                FS = null;
            }
            fileBlock = null;
            P2PState = P2PFileTransState.Error;
        }
        #endregion
    }

    /// <summary>
    /// JSON payload of the chat messages that offer a transfer and trade endpoints; FileTransList
    /// is set only for directory offers and maps relative paths to sizes.
    /// </summary>
    public class P2PFileTransMsg
    {
        /// <summary>
        /// Public address of the side that wrote the message.
        /// </summary>
        public string RemoteIP { get; set; }

        /// <summary>
        /// 远端Port
        /// </summary>
        public int RemotePort { get; set; }
        /// <summary>
        /// 本地IP
        /// </summary>
        public string LocalIP { get; set; }
        /// <summary>
        /// 本地Port
        /// </summary>
        public int LocalPort { get; set; }
        public string UUID { get; set; }

        public P2PFileTransState P2PState { set; get; }

        public string Name { set; get; }

        public Dictionary<string, long> FileTransList { set; get; }

        public bool IsSend { get; set; }
        public long Length { get; set; }
    }
}
