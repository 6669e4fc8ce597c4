/*
 * Adds a separate download URL and save path to a viewer image. When they are non-empty, the
 * inherited Download fetches from downloadUrl into savePath instead of using imagePath and a temp
 * file.
 */
namespace DrariBex.Contacts.GroupExt
{
    /// <summary>
    /// 看图窗口中的群相册、群公告图片：未下载时从下载地址取原图，存到群缓存目录
    /// </summary>
    public class GroupImageSearchModel : ImageSearchModel
    {
        /// <param name="isLocal">原图是否已在本地</param>
        /// <param name="imagePath">本地路径，或未下载时的缩略图</param>
        /// <param name="downloadUrl">原图下载地址</param>
        /// <param name="savePath">原图保存路径</param>
        public GroupImageSearchModel(bool isLocal, string imagePath, string downloadUrl, string savePath)
            : base(isLocal, imagePath)
        {
            DownloadUrl = downloadUrl;
            SavePath = savePath;
        }
    }
}
