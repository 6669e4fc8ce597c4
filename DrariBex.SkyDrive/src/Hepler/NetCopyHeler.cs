/*
 * Static, process-wide holding area for the ids of drive files and folders picked for copy or cut,
 * each paired with its mode, until a paste uses them.
 */
using System.Collections.Generic;
using DrariBex.SkyDrive.Core;
using DrariBex.Common.Helper;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Common;
namespace DrariBex.SkyDrive.Hepler
{
    public class NetCopyName
    {
        ///网盘复制(粘贴)
        ///strFileIds,strFolderIds 为粘贴所依赖的id，operateType为true是复制，false是剪切
        public static List<NetCopyCutOpe> strFileIds = new List<NetCopyCutOpe>();
        /// <summary>
        /// Folder ids are kept in a separate list from file ids.
        /// </summary>
        public static List<NetCopyCutOpe> strFolderIds = new List<NetCopyCutOpe>();
    }
    public class NetCopyCutOpe
    {
        public string strId;
        public bool operateType;
    }
   
}
