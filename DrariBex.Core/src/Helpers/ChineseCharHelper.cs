/*
 * Converts Chinese text to pinyin by delegating to Hz2Py.Convert. Null, empty or whitespace-only
 * input returns an empty string.
 */
using System;
using System.Drawing.Drawing2D;
using System.Text;

namespace DrariBex.Core.Helpers
{
    public class ChineseCharHelper
    {
        /// <summary>
        /// 获取汉字的拼音
        /// </summary>
        /// <param name="strHanzi">待转换的汉字</param>
        /// <returns></returns>
        public static string GetPinyin(string strHanzi)
        {
            if (string.IsNullOrWhiteSpace(strHanzi))
            {
                return "";
            }
            return Hz2Py.Convert(strHanzi);
        }


    
    }
}
