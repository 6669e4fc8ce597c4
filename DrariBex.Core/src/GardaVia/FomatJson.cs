/*
 * Declares field-only types with no behaviour, holding a success flag, isShowDeptHeadCount, a
 * string-to-int map, a withDrawLimit string and a passagewayType string.
 */
using System.Collections.Generic;

namespace DrariBex.Core.GardaVia
{
    /// <summary>
    /// 广告栏和群组管理员
    /// </summary>
    class AdvertAndGroupData
    {
        public bool success;
        /// <summary>
        /// 是否显示部门关系图上的人数
        /// </summary>
        public bool isShowDeptHeadCount;
    }
    class SpaceAndFriendSet
    {
        public bool success;
        public Dictionary<string, int> spaceUidAndSetMap;
        public bool isShowDeptHeadCount;
        public string withDrawLimit;       
    }
    class PassageWayType
    {
        public string passagewayType;
    }
}
