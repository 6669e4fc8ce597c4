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
        /// 没有 JSON 文本（null 或空）时为 null
        /// </summary>
        public static T FromJson<T>(this string json)
        {
            if (json == null)
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
