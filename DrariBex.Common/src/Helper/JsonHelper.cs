/*
 * Wraps Newtonsoft.Json for turning objects into JSON text and back.
 */
using Newtonsoft.Json;

namespace DrariBex.Common.Helper
{
    /// <summary>
    /// JSON 与对象的互相转换
    /// </summary>
    public static class JsonHelper
    {
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// 没有 JSON 文本（null、空或不是 JSON 的文本，如下载文件后的保存路径）时为 null
        /// </summary>
        public static T FromJson<T>(this string json)
        {
            if (json == null)
            {
                return default(T);
            }
            // Only JsonReaderException becomes default(T); text that parses as JSON but does not
            // fit T still throws.
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonReaderException)
            {
                return default(T);
            }
        }
    }
}
