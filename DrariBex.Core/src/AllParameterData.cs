/*
 * Flattens a four-level tree of parsed message pieces back into one string: each AllParameterData
 * holds AltParameterData items, each of those holds EmojiParameterData, then UrlParameterData,
 * then FaceParameterData at the bottom. Every GetAllStr first concatenates its children's output
 * in list order and then appends its own MatchedStr, so text comes out depth-first with a parent's
 * match after all of its children. When isEditMsg is true, the same walk also appends typed
 * segments to the shared listEditMsgType in that output order. That list must then be non-null
 * wherever a non-empty string is reached.
 */
using System;
using System.Collections.Generic;
using DrariBex.CustomizationReourses;

namespace DrariBex.Core
{
    public class AllParameterData
    {
        //所有消息数据
        public List<AltParameterData> AltParameterDataList = new List<AltParameterData>();
        /// <summary>
        /// Concatenates each AltParameterData's output in list order and adds nothing of its own;
        /// an empty list gives an empty string and leaves listEditMsgType untouched.
        /// </summary>
        public string GetAllStr(bool isEditMsg = false, List<EditMsgType> listEditMsgType = null)
        {
            string strRet = "";
            foreach (AltParameterData item in AltParameterDataList)
            {
                strRet += item.GetAllStr(isEditMsg, listEditMsgType);
            }
            return strRet;
        }
    }

    /// <summary>
    /// 表情消息数据
    /// </summary>
    public class EmojiParameterData
    {
        /// <summary>
        /// GetAllStr in this class, AltParameterData and UrlParameterData never reads NomatchedStr;
        /// only FaceParameterData outputs it.
        /// </summary>
        public string NomatchedStr = "";
        public string MatchedStr = "";
        public List<UrlParameterData> UrlParameterDataList = new List<UrlParameterData>();
        public string GetAllStr(bool isEditMsg = false, List<EditMsgType> listEditMsgType = null)
        {
            string strRet = "";
            foreach (UrlParameterData item in UrlParameterDataList)
            {
                strRet += item.GetAllStr(isEditMsg, listEditMsgType);
            }
            strRet += (MatchedStr);
            // Segments are recorded only when editing and only for a non-empty match, so empty
            // strings never reach the list; Type 1 here is the same tag FaceParameterData gives
            // its matched text, while AltParameterData and UrlParameterData use Type 0.
            if (isEditMsg && !string.IsNullOrEmpty(MatchedStr))
            {
                listEditMsgType.Add(new EditMsgType()
                {
                    Type = 1,
                    Msg = this.MatchedStr
                });
            }
            return strRet;
        }
    }

    /// <summary>
    /// emoji类型消息数据
    /// </summary>
    public class AltParameterData
    {
        public string NomatchedStr = "";
        public string MatchedStr = "";
        public List<EmojiParameterData> EmojiParameterDataList = new List<EmojiParameterData>();
        public string GetAllStr(bool isEditMsg = false, List<EditMsgType> listEditMsgType = null)
        {
            string strRet = "";
            foreach (EmojiParameterData item in EmojiParameterDataList)
            {
                strRet += item.GetAllStr(isEditMsg, listEditMsgType);
            }
            strRet += (MatchedStr);
            if (isEditMsg && !string.IsNullOrEmpty(MatchedStr))
            {
                listEditMsgType.Add(new EditMsgType()
                {
                    Type = 0,
                    Msg = this.MatchedStr
                });
            }
            return strRet;
        }
    }

    /// <summary>
    /// url消息数据
    /// </summary>
    public class UrlParameterData
    {
        public string NomatchedStr = "";
        public string MatchedStr = "";
        public List<FaceParameterData> FaceParameterDataList = new List<FaceParameterData>();
        public string GetAllStr(bool isEditMsg = false, List<EditMsgType> listEditMsgType = null)
        {
            string strRet = "";
            foreach (FaceParameterData item in FaceParameterDataList)
            {
                strRet += item.GetAllStr(isEditMsg, listEditMsgType);
            }
            strRet += (MatchedStr);
            if (isEditMsg && !string.IsNullOrEmpty(MatchedStr))
            {
                listEditMsgType.Add(new EditMsgType()
                {
                    Type = 0,
                    Msg = this.MatchedStr
                });
            }
            return strRet;
        }
    }

    /// <summary>
    /// 表情类型消息数据
    /// </summary>
    public class FaceParameterData
    {
        public string NomatchedStr = "";
        public string MatchedStr = "";

        public string GetAllStr(bool isEditMsg = false, List<EditMsgType> listEditMsgType = null)
        {
            string strRet = "";
            // Leaf level: unmatched text comes before matched text in both the string and the
            // segment list. Example: NomatchedStr "ab" and MatchedStr "[x]" under a
            // UrlParameterData whose MatchedStr is "u" yields "ab[x]u" and segments (0,"ab"),
            // (1,"[x]"), (0,"u").
            strRet += (NomatchedStr + MatchedStr);
            if (isEditMsg)
            {
                if (!string.IsNullOrEmpty(NomatchedStr))
                {
                    listEditMsgType.Add(new EditMsgType()
                    {
                        Type = 0,
                        Msg = this.NomatchedStr
                    });
                }
                if (!string.IsNullOrEmpty(MatchedStr))
                {
                    listEditMsgType.Add(new EditMsgType()
                    {
                        Type = 1,
                        Msg = this.MatchedStr
                    });
                }
            }
            return strRet;
        }
    }
}
