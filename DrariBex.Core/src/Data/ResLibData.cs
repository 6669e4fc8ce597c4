namespace DrariBex.Core.Data
{
    /// <summary>
    /// 资源库文件夹
    /// </summary>
    public class ResLibFolderRecord
    {
        public bool success;
        public ResLibFolderItem[] data;
    }

    /// <summary>
    /// 资源库目录项
    /// </summary>
    public class ResLibFolderItem
    {
        public string id;
        public string name;
    }

    /// <summary>
    /// 创建资源库文件夹返回
    /// </summary>
    public class ResLibCreateFolderResult
    {
        public bool success;
    }

    /// <summary>
    /// 资源库上传验证返回
    /// </summary>
    public class ResLibValidateResult
    {
        public bool success;
        public string message;
    }

    /// <summary>
    /// 资源库禁止上传的文件类型
    /// </summary>
    public class ResLibFilterType
    {
        public string[] forbiddenTypes;
    }

    /// <summary>
    /// 扫码登录状态（status：0 未扫描，2 已扫描，data 为确认结果）
    /// </summary>
    public class GardaViaQrCodeToken
    {
        public string success;
        public string status;
        public GardaViaQrCodeTokenData data;
    }

    /// <summary>
    /// 扫码确认结果（status：1 等待确认，2 已确认，带登录用的加密串或 ftoken）
    /// </summary>
    public class GardaViaQrCodeTokenData
    {
        public string status;
        public string encryptedstring;
        public string ftoken;
    }

    /// <summary>
    /// 扫码登录的二维码key
    /// </summary>
    public class ShortkeyData
    {
        public string codeKey;
    }
}
