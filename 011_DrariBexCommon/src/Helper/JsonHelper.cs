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

        public static T FromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
