/*
 * Supplies the face panel with one collection at a time: built-in faces, custom faces whose image
 * path ends in .gif, or all custom faces. Each Set method records the kind in FaceType and
 * rebuilds FaceList from the matching dictionary, replacing the collection instead of editing it.
 * DelDiyFace and ClearData change only what is displayed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using DrariBex.Common;

namespace DrariBex.Contacts.ViewModel
{
    /// <summary>
    /// 表情面板：系统表情、gif表情、自定义表情
    /// </summary>
    public class GardaViaFaceListViewModel : ViewModelBase
    {
        public static readonly GardaViaFaceListViewModel _gardaViaFaceListViewModel = new GardaViaFaceListViewModel();

        private FaceT faceType = FaceT.SysFace;
        private ObservableCollection<GardaViaFaceItemModel> faceList = new ObservableCollection<GardaViaFaceItemModel>();

        /// <summary>
        /// 当前显示的表情种类
        /// </summary>
        public FaceT FaceType
        {
            get { return faceType; }
            set
            {
                faceType = value;
                RaisePropertyChanged("FaceType");
            }
        }

        /// <summary>
        /// 当前显示的表情
        /// </summary>
        public ObservableCollection<GardaViaFaceItemModel> FaceList
        {
            get { return faceList; }
            set
            {
                faceList = value;
                RaisePropertyChanged("FaceList");
            }
        }

        /// <summary>
        /// 显示系统表情
        /// </summary>
        public void SetSysFace()
        {
            FaceType = FaceT.SysFace;
            SetFaces(GardaViaNewFaceDictionary.DicFace1);
        }

        /// <summary>
        /// 显示gif表情（自定义表情中的gif图片）
        /// </summary>
        public void SetGifFace()
        {
            FaceType = FaceT.GifFace;
            // The filter tests the lower-cased image path (Value), so .GIF matches too; names are
            // not checked.
            SetFaces(DiyFaceDictionary.DicDiyFace.Where(p => p.Value.ToLower().EndsWith(".gif")));
        }

        /// <summary>
        /// 显示自定义表情
        /// </summary>
        public void SetDiyFace()
        {
            FaceType = FaceT.DiyFace;
            SetFaces(DiyFaceDictionary.DicDiyFace);
        }

        /// <summary>
        /// 从面板中移除一个自定义表情
        /// </summary>
        public void DelDiyFace(string name)
        {
            // Removes only the first displayed item with that name. The custom-face dictionary
            // itself is not touched here.
            GardaViaFaceItemModel item = FaceList.FirstOrDefault(p => p.Name == name);
            if (item != null)
            {
                FaceList.Remove(item);
            }
        }

        /// <summary>
        /// 清空（切换用户时）
        /// </summary>
        public void ClearData()
        {
            // Leaves an empty collection with the built-in kind selected. The panel stays empty
            // until a Set method runs.
            FaceList = new ObservableCollection<GardaViaFaceItemModel>();
            FaceType = FaceT.SysFace;
        }

        private void SetFaces(IEnumerable<KeyValuePair<string, string>> faces)
        {
            // The custom-face dictionary's lock is held while the source is copied to a list, so
            // code locking that object cannot change it mid-copy. Built-in faces are copied under
            // the same lock.
            lock (DiyFaceDictionary.DicDiyFace)
            {
                // Key becomes Name and Value becomes Src; the stream properties stay null.
                FaceList = new ObservableCollection<GardaViaFaceItemModel>(faces.ToList().Select(p => new GardaViaFaceItemModel { Name = p.Key, Src = p.Value }));
            }
        }
    }
}
