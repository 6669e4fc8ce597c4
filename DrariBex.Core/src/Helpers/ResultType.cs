using System;

namespace DrariBex.Core.Helpers
{
    public enum ResultType
    {
        String,//结果按照字符串形式返回
        Byte//结果按照字节形式返回
    }
    /// <summary>
    /// By the member notes, String, FilePath, Table and PostData carry data only when the request
    /// is a POST.
    /// </summary>
    public enum PostDataType
    {
        String,//发送数据为标准字符串（仅POST方式提交有数据） 
        Byte,//发送数据为字符串byte[]形式
        FilePath,//发送数据为文件路径（仅POST方式提交有数据）
        Table,//发送数据为表单类型 （仅POST方式提交有数据）
        PostData,//发送数据为表单类型 （仅POST方式提交有数据）
        application_x_www_form_urlencoded
    }
    public enum ResultCookieType
    {
         String,//结果以字符串返回;
         CookieCollection//结果以CookieCollection返回
    }
}
