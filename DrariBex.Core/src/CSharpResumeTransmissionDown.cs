/*
 * Downloads one file from a server over a raw TCP socket and can resume a partial download kept as
 * a ".temp" file beside the target path. The download method sends the file id, the "downLoad" tag
 * and the logged-in user id as length-prefixed strings. It reads back the total size and an MD5
 * string, then sends the offset to resume from. It appends received chunks to the temp file,
 * updating FileObj progress and state, and renames the temp file once the offset reaches the size.
 * StopDownLoad sets a flag the loop checks between chunks, and results go out through the two
 * events.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.IO;
using DrariBex.Core.Config;
using DrariBex.Core.Data;
using DrariBex.Core.GardaVia;
using DrariBex.Common.Helper;

namespace DrariBex.Core
{
    public class CSharpResumeTransmissionDown
    {
        protected string filePath;
        protected string fileId;
        protected string fileType;
        protected FileInfo sourceFile;
        private string key;
        public event Action<CSharpResumeTransmissionDown> DownLoadComplate;
        public event Action<CSharpResumeTransmissionDown, Exception> DownLoadError;
        public FileInfoViewModel FileObj;
        /// <summary>
        /// Set by StopDownLoad and read at the top of each download-loop pass; every download
        /// starts by clearing it.
        /// </summary>
        private bool stopState;
        /// <summary>
        /// Sent to the server as the second handshake string, after the file id.
        /// </summary>
        protected string type = "downLoad";

        /// <summary>
        /// Only the directory of sourceFile is used by the download, as the folder that holds the
        /// temp file; FileObj stays null with this constructor.
        /// </summary>
        public CSharpResumeTransmissionDown(string fileId, string filePath, string fileType)
        {
            this.fileId = fileId;
            this.key = fileId;
            this.filePath = filePath;
            this.sourceFile = new FileInfo(filePath);
            this.fileType = fileType;
        }

        /// <summary>
        /// fileType comes from the extension of FilePath, e.g. "C:\docs\plan.docx" gives ".docx";
        /// FileObj must be set before downloading because the download writes its state and
        /// progress there.
        /// </summary>
        public CSharpResumeTransmissionDown(FileInfoViewModel file) : this(file.FileInfo.id, file.FilePath, new FileInfo(file.FilePath).Extension)
        {
            this.FileObj = file;
        }

        /// <summary>
        /// Runs synchronously and blocks the caller until done, stopped or failed; FileObj is used
        /// before the try block, so it must be non-null here.
        /// </summary>
        public void offLineFileTransferRecovery()
        {
            this.stopState = false;
            this.FileObj.OperationState = OperationState.Downloading;
            // Each socket read takes at most 1,048,576 bytes (1024 × 1024), which also caps each
            // write to the temp file.
            int len = 1048576;
            byte[] buff = new byte[len];
            NetworkStream stream = null;
            FileStream wf = null;
            TcpClient socket = null;
            BinaryWriter bw = null;
            long count = 0L;
            try
            {
                string userId = GardaViaUserManager.GardaViaMnger.LoginInfo.userId;
                string username = GardaViaUserManager.GardaViaMnger.LoginInfo.userName;
                string ip = MainConstantConfig.FileUpOrDownloadIP;
                int port = MainConstantConfig.DownloadFilePort;
                socket = new TcpClient(ip, port);
                stream = socket.GetStream();
                Stream streamIn = socket.GetStream();
                bw = new BinaryWriter(stream);
                BinaryReader br = new BinaryReader(stream);
                // Handshake order is fixed: file id, type tag, user id out; then total size and
                // checksum back; then the resume offset out.
                this.WriteUTF(bw, this.fileId);
                this.WriteUTF(bw, this.type);
                this.WriteUTF(bw, userId);
                string countString = this.ReadUTF(stream);
                // A non-numeric size makes long.Parse throw, which lands in the catch below and
                // raises DownLoadError.
                count = long.Parse(countString);
                string md = this.ReadUTF(stream);
                long offSet = 0L;
                string directoryName = this.sourceFile.DirectoryName;
                // The temp name is built from the file id, e.g. directory "D:\dl" and id "42" give
                // "D:\dl\42.temp".
                FileInfo file = new FileInfo(directoryName + @"\" + this.fileId + ".temp");
                if (file.Exists)
                {
                    string Source = FileMD5Checksum.getFileMD5Checksum(file);
                    // A temp file whose MD5 matches the server's value counts as finished; this
                    // path returns without renaming it or raising DownLoadComplate.
                    if (Source.Equals(md))
                    {
                        this.FileObj.OperationState = OperationState.DownloadComplated;
                        return;
                    }
                    // Otherwise the existing length becomes the resume point, e.g. a 300,000-byte
                    // temp file resumes at offset 300000.
                    offSet = file.Length;
                }
                else
                {
                    // The empty file is created now because the loop reopens it with
                    // FileMode.Open, which requires it to exist.
                    file.Create().Close();
                }
                this.WriteUTF(bw, offSet.ToString());
                while (!this.stopState)
                {
                    // The file is reopened for every chunk and closed after the write, so at most
                    // one handle is open between chunks.
                    wf = new FileStream(file.FullName, FileMode.Open, FileAccess.ReadWrite);
                    wf.Lock(0L, wf.Length);
                    if (wf.CanWrite)
                    {
                        wf.Seek(offSet, SeekOrigin.Begin);
                        // Read returns zero when the server closes the connection, and that ends
                        // the download as an error.
                        int length = stream.Read(buff, 0, len);
                        if (length <= 0)
                        {
                            this.FileObj.OperationState = OperationState.DownloadError;
                            if (this.DownLoadError != null)
                            {
                                this.DownLoadError(this, new Exception("下载失败, 获取数据为空!"));
                            }
                            break;
                        }
                        wf.Write(buff, 0, length);
                        offSet += length;
                        this.FileObj.ProcessSize = offSet;
                        if (wf != null)
                        {
                            wf.Close();
                            wf = null;
                        }
                    }
                    // With full 1 MiB reads and a size of 2,500,000, the offsets go 1,048,576,
                    // then 2,097,152, then 2,500,000, and the third pass completes.
                    if (offSet >= count)
                    {
                        if (this.stopState)
                        {
                            socket.Close();
                        }
                        this.FileObj.ProcessSize = offSet;
                        this.FileObj.OperationState = OperationState.DownloadComplated;
                        RenameFileHelper helper = new RenameFileHelper();
                        string str3 = null;
                        // RenameFile returns the path it actually used through str3, which
                        // replaces FileObj.FilePath.
                        helper.RenameFile(file.FullName, this.FileObj.FilePath, out str3);
                        this.FileObj.FilePath = str3;
                        if (this.DownLoadComplate != null)
                        {
                            this.DownLoadComplate(this);
                        }
                        break;
                    }
                }
                // When stopped before completion, the state stays Downloading and no event is
                // raised; the temp file remains for a later resume.
                if (this.stopState)
                {
                    socket.Close();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including connect and parse failures, is logged, raised as
                // DownLoadError and recorded as DownloadError.
                DrariBex_Core_Log.WriteLog("downloadfailed" + ex.ToString());
                if (this.DownLoadError != null)
                {
                    this.DownLoadError(this, ex);
                }
                this.FileObj.OperationState = OperationState.DownloadError;
            }
            finally
            {
                try
                {
                    // Also closes a file stream left open when a write threw between opening and
                    // closing it; errors during this cleanup also go to DownLoadError.
                    if (socket != null)
                    {
                        socket.Close();
                    }
                    if (wf != null)
                    {
                        wf.Close();
                        wf = null;
                    }
                }
                catch (Exception exception2)
                {
                    if (this.DownLoadError != null)
                    {
                        this.DownLoadError(this, exception2);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a 2-byte length prefix, then the characters. On a little-endian host, reversing
        /// the bytes gives big-endian order, e.g. "abc" has length 3 and is sent as 00 03 followed
        /// by the three bytes.
        /// </summary>
        private void WriteUTF(BinaryWriter writer, string s)
        {
            short length = (short)System.Text.Encoding.UTF8.GetByteCount(s);
            byte[] temp = BitConverter.GetBytes(length).Reverse().ToArray();
            writer.Write(temp);
            writer.Write(s.ToCharArray());
            writer.Flush();
            // With four strings written per download, these pauses add about 80 ms to the
            // handshake.
            System.Threading.Thread.Sleep(20);
        }

        /// <summary>
        /// Reads a 2-byte big-endian length, swaps it into the host order for BitConverter, then
        /// reads that many bytes, e.g. 00 05 gives a 5-byte string.
        /// </summary>
        private string ReadUTF(NetworkStream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            byte[] buffer = reader.ReadBytes(2);
            System.Collections.Generic.List<byte> list = new System.Collections.Generic.List<byte>();
            list.Add(buffer[1]);
            list.Add(buffer[0]);
            ushort num = BitConverter.ToUInt16(list.ToArray(), 0);
            return System.Text.Encoding.ASCII.GetString(reader.ReadBytes(num));
        }

        /// <summary>
        /// The flag is only checked between chunks, so a Read that is already blocked finishes
        /// before the stop takes effect.
        /// </summary>
        public void StopDownLoad()
        {
            this.stopState = true;
        }
    }
}
