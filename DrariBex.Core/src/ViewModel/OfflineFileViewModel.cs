/*
 * Builds an in-memory tree of view models that mirrors a file or folder on disk, with
 * property-change notifications for data binding. Init recurses through a folder, giving each
 * child the same Platuserid and a ParentVM link, and sets each node's DataSize only after its
 * children exist, so folder sizes add up from the leaves. CheckHasEmpty then walks that built
 * tree, while CheckFileCount walks the disk itself against the configured file limit.
 * ConnectCallback and ConnectDone let a thread wait on an asynchronous TcpClient connect.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using System.Windows;

using GalaSoft.MvvmLight.Messaging;

using agsXMPP.protocol;





using System.IO;
using System.Threading;
using System.Net.Sockets;



using LoggerHelper;
using DrariBex.CustomizationReourses;






namespace DrariBex.Core.ViewModel
{
   public class OfflineFileViewModel : GalaSoft.MvvmLight.ViewModelBase
   {


       #region   private  propertys
       /// <summary>
       /// Created unsignaled; as an AutoResetEvent it releases one waiting thread per Set and then
       /// resets on its own.
       /// </summary>
       public AutoResetEvent ConnectDone = new AutoResetEvent(false);
       private OfflineFileViewModel parentVM;
       private string id = "document";
       private bool isFile = true;
       private List<OfflineFileViewModel> children = new List<OfflineFileViewModel>();
       private string name = "";
       private string fullPath;
       private string thumb = "";

       public int FileCount = 0;

       public string Platuserid = "";
       #endregion

       #region  action

       /// <summary>
       /// Expects the TcpClient as the async state, as passed to BeginConnect; it ends the connect
       /// when the client reports connected, then sets ConnectDone, and any exception is swallowed.
       /// </summary>
       public void ConnectCallback(IAsyncResult ar)
       {
           try
           {
               TcpClient handler = (TcpClient)ar.AsyncState;

               if (handler.Connected)
               {
                   handler.EndConnect(ar);
               }

               ConnectDone.Set();
           }
           catch
           { }
       }
       #endregion

       #region  public propertys
       public OfflineFileViewModel ParentVM
        {
            get { return parentVM; }
            set { parentVM = value; RaisePropertyChanged("ParentVM"); }
        }
       public string ID
       {
           get { return id; }
           set { id = value; RaisePropertyChanged("ID"); }
       }

       public bool IsFile
       {
           get { return isFile; }
           set { isFile = value; RaisePropertyChanged("IsFile"); }
       }
       public string FullPath
       {
           get { return fullPath; }
           set { fullPath = value; RaisePropertyChanged("FullPath"); }
       }

       public List<OfflineFileViewModel> Children
       {
           get { return children; }
           set { children = value; RaisePropertyChanged("Children"); }
       }

       private long dataSize = 0;
       public long DataSize
       {
           get { return dataSize; }
           set { dataSize = value; RaisePropertyChanged("DataSize"); }
       }

       private long currentSize = 0;
       public long CurrentSize
       {
           get { return currentSize; }
           set { currentSize = value; RaisePropertyChanged("CurrentSize"); }
       }


       public String Name
       {
           get { return name; }
           set { name = value; RaisePropertyChanged("Name"); }
       }
       public String Thumb
       {
           get { return thumb; }
           set { thumb = value; RaisePropertyChanged("Thumb"); }
       }
       #endregion

       #region  propertys method

       /// <summary>
       /// Adds to count by reference across the whole recursion, so the caller should start it at
       /// zero; a folder's own files are counted before its subfolders, and the first time the
       /// total passes MaxFileCountInFolder, false is returned straight up the chain. Example with
       /// a limit of 100: 60 files at the top, then a subfolder of 50 files gives 110, so false.
       /// </summary>
       public bool CheckFileCount(string path, ref int count)
       {
           if (File.Exists(path))
           {
               count = count + 1;
               if (count > SettingsFactory.CurrentSettings.MaxFileCountInFolder)
               {
                   return false;
               }
           }
           else
           {
               DirectoryInfo disInfo = new DirectoryInfo(path);
               FileInfo[] files = disInfo.GetFiles();
               if (files != null)
               {
                   count = count + files.Length;

                   if (count > SettingsFactory.CurrentSettings.MaxFileCountInFolder)
                   {
                       return false;
                   }
               }

               DirectoryInfo[] disArr = disInfo.GetDirectories();
               if (disArr != null)
               {
                   foreach (DirectoryInfo sub in disArr)
                   {
                       if (!CheckFileCount(sub.FullName, ref count))
                       {
                           return false;
                       }
                   }
               }

           }
           return true;
       }

       /// <summary>
       /// The isFile argument, not the disk, decides which branch runs.
       /// </summary>
       public void Init(string path, OfflineFileViewModel parent, string platuserid, bool isFile)
       {
           this.ParentVM = parent;
           this.FullPath = path;
           this.Platuserid = platuserid;
           this.IsFile = isFile;


           if (IsFile)
           {
               FileInfo des = new FileInfo(this.FullPath);
               this.Name = des.Name;
               this.DataSize = getDataSize();

           }
           else
           {
               DirectoryInfo direct = new DirectoryInfo(path);

               this.Name = direct.Name;

               // Subfolders are added before files, so Children lists folders first; each child's
               // Init runs fully, recursing, before that child is added.
               DirectoryInfo[] subdis = direct.GetDirectories();

               if (subdis != null)
               {
                   foreach (DirectoryInfo subdi in subdis)
                   {
                       OfflineFileViewModel offvm = new OfflineFileViewModel();
                       offvm.Init(subdi.FullName, this, Platuserid, false);
                       Children.Add(offvm);
                   }
               }

               FileInfo[] fileinfos = direct.GetFiles();
               if (fileinfos != null)
               {
                   foreach (FileInfo info in fileinfos)
                   {
                       OfflineFileViewModel offvm = new OfflineFileViewModel();
                       offvm.Init(info.FullName, this, Platuserid, true);
                       Children.Add(offvm);
                   }
               }

               // Must come after all children are built, since a folder's size is the sum of its
               // children's stored DataSize.
               this.DataSize = getDataSize();
           }

       }


       /// <summary>
       /// A file's size is read from disk on each call; a folder sums its children's DataSize, so
       /// files of 10 and 20 bytes plus a subfolder totaling 5 give 35. An empty folder gives 0.
       /// </summary>
       private long getDataSize()
       {
           if (IsFile)
           {
               FileInfo des = new FileInfo(this.FullPath);
               return des.Length;
           }
           else
           {
               long size = 0;
               if (Children.Count != 0)
               {
                   foreach (OfflineFileViewModel offvm in Children)
                   {
                       size = size + offvm.DataSize;
                   }
               }
               return size;
           }
       }


       /// <summary>
       /// 检查是否有空文件
       /// </summary>
       /// <returns></returns>
       public bool CheckHasEmpty()
       {
           // Searches depth-first and stops at the first hit: a zero-length file, or a folder with
           // no children, counts as empty, so a folder holding only empty subfolders also returns
           // true.
           if (IsFile)
           {
               FileInfo des = new FileInfo(this.FullPath);
               if (des.Length <= 0)
               {
                   return true;
               }
           }
           else
           {
               if (Children.Count != 0)
               {
                   foreach (OfflineFileViewModel offvm in Children)
                   {
                       if(offvm.CheckHasEmpty())
                       {
                           return true;
                       }
                   }
               }
               else
               {
                   return true;
               }
           }
           return false;
       }
       #endregion




   }
}
