/*
 * Uploads a local file to Aliyun OSS and reports where it landed. OssUploadFile first makes sure a
 * cached storage configuration is present and unexpired. Depending on the active passway, it
 * fetches that configuration from the IM service, with a stored database copy as fallback, or from
 * the proxy's OSS endpoint. It then initializes the shared AliyunOSS client, uploads under a key
 * from GetOSSKey and returns the object URL. PostFileReturnJson wraps that call and turns the
 * result plus file metadata into a JSON string, while the configuration and its expiry live in
 * static fields shared by all calls.
 */
using System;
using DrariBex.Common.Helper;
using System.IO;
using Aliyun_OSS_SDK;
using Aliyun.OSS;
using DrariBex.Core.ViewModel;
using DrariBex.Core.Helpers;
using DrariBex.Core.FensaVio.Proxy;

namespace DrariBex.Core.GardaVia
{
    public class OssServiceUtil
    {
        public static OssServiceUtil ossServiceUtil = new OssServiceUtil();
        static IMServer_SDK.IMApiClass.GetConfigResponse getConfigResponse = null;
        /// <summary>
        /// Expiry in milliseconds since 1970 for configs from the proxy path; zero means none has
        /// been fetched yet.
        /// </summary>
        static double expireTimeStamp = 0;
        private OssServiceUtil() { } 

        //1: 把文件传到OSS,
        public string PostFileReturnJson(string filePath, EventHandler<StreamTransferProgressArgs> process)
        {
            string result = "";
            GardaViaFileRecordJsonTop normalUploadReturn;
            // Success needs a true return and a non-null first resource entry; on any failure the
            // method returns an empty string.
            if (OssUploadFile(filePath, out normalUploadReturn, process) && normalUploadReturn != null && normalUploadReturn.resourceList != null && normalUploadReturn.resourceList.Length > 0 && normalUploadReturn.resourceList[0] != null)
            {
                //改为返回的 url
                FileInfo fileInfo = new FileInfo(filePath);
                OssGardaVia ossGardaVia = new OssGardaVia();
                ossGardaVia.md5 = FileMD5Checksum.getFileMD5ChecksumEx(fileInfo);
                ossGardaVia.filepath = normalUploadReturn.resourceList[0].source;
                // Size is the byte count as text, suffix is the extension without its dot (for
                // "a.mp4", "mp4"), and duration is always "0".
                ossGardaVia.size = fileInfo.Length.ToString();
                ossGardaVia.suffix = Path.GetExtension(filePath)?.TrimStart('.');
                ossGardaVia.filename = Path.GetFileNameWithoutExtension(filePath);
                ossGardaVia.duration = "0";
                result = JsonHelper.ToJson(ossGardaVia);
            }
            return result;
        }
        public bool OssUploadFile(string filePath, out GardaViaFileRecordJsonTop normalUploadReturn, EventHandler<StreamTransferProgressArgs> process)
        {
            // The out value is assigned up front, so callers get a non-null object even on
            // failure, but with resourceList left null.
            normalUploadReturn=new GardaViaFileRecordJsonTop();
            try
            {
                if (IMSelector.Instance.isIM == IMPassway.IM)
                {
                    //先取得 IM的配置
                    if (getConfigResponse == null || Convert.ToDateTime(getConfigResponse.data.aliOssConfig.expirationDate) <= DateTime.Now)
                    {
                        try
                        {
                            //可能是有 网络，也可能没有 网络，先尝试从网络中进行请求，请求不到的话，则从自己的数据库中进行获取
                            if (!IMServer_SDK.IMService.GetConfigs(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId, out getConfigResponse))
                            {
                                string imConfig = DataBaseManager.GetSettingByKey("IMCONFIG");
                                if (!string.IsNullOrWhiteSpace(imConfig))
                                {
                                    getConfigResponse = JsonHelper.FromJson<IMServer_SDK.IMApiClass.GetConfigResponse>(imConfig);
                                }
                            }
                        }
                        catch (Exception curEx)
                        {
                            DrariBex_Core_Log.WriteLog(curEx, "GetConfigs 失败：" ,"" , true);
                        }
                    }
                }
                else
                {
                    TimeSpan ts = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                    double checkTimeStamp = ts.TotalMilliseconds;
                    // Worked case: at now = 1,000,000 ms, a durationMillisecond of 3,600,000
                    // stores an expiry of 4,600,000, and the proxy is called again once the clock
                    // reaches that value.
                    if (getConfigResponse == null || checkTimeStamp >= expireTimeStamp || expireTimeStamp == 0)
                    {
                        //到四野朝的接口去获取
                        FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);

                        HttpResult hr;
                        OssBean ossBean;
                        proxy.GetOssConfig(out hr, out ossBean);
                        // Only the fields needed to upload are copied into the IM-shaped config;
                        // if the request fails, any earlier config stays in place and is still
                        // used below.
                        if (ossBean != null && ossBean.success)
                        {
                            expireTimeStamp = ossBean.data.durationMillisecond + checkTimeStamp;
                            getConfigResponse = new IMServer_SDK.IMApiClass.GetConfigResponse();
                            getConfigResponse.data = new IMServer_SDK.IMApiClass.GetConfigsBody();
                            getConfigResponse.data.aliOssConfig = new IMServer_SDK.IMApiClass.AliOssConfig();


                            getConfigResponse.data.aliOssConfig.accessKeyId = ossBean.data.AccessKeyId;
                            getConfigResponse.data.aliOssConfig.accessKeySecret = ossBean.data.AccessKeySecret;
                            getConfigResponse.data.aliOssConfig.endpoint  = ossBean.data.endpoint;
                            getConfigResponse.data.aliOssConfig.securityToken= ossBean.data.SecurityToken;
                            getConfigResponse.data.aliOssConfig.bucket = ossBean.data.bucket;
                        }
                    }
                }
                if (getConfigResponse != null)
                {
                    string ossKey = GetOSSKey(filePath);
                    // The client is re-initialized with the current credentials before every
                    // upload, because they may have been refreshed above.
                    AliyunOSS.Instance.Init(getConfigResponse.data.aliOssConfig.endpoint, getConfigResponse.data.aliOssConfig.accessKeyId, getConfigResponse.data.aliOssConfig.accessKeySecret, getConfigResponse.data.aliOssConfig.securityToken);
                    AliyunOSS.Instance.PutObjectFromFile(getConfigResponse.data.aliOssConfig.bucket, ossKey,
                   filePath, process);
                    GardaViaFileRecord record = new GardaViaFileRecord();
                    record.name = Path.GetFileName(filePath);
                    record.source = AliyunOSS.Instance.GetUrl(getConfigResponse.data.aliOssConfig.bucket, ossKey);
                    // The result holds one record with the file name and the URL of the stored
                    // object.
                    normalUploadReturn.resourceList = new GardaViaFileRecord[1] { record };
                    return true;
                }
            }
            catch (Exception curEx)
            {
                // Any exception from fetching, initializing or uploading is logged and becomes a
                // false return.
                DrariBex_Core_Log.WriteLog(curEx, "OssUploadFile 群组失败：" ,"" , true);               
            }
            return false;

        }

        /// <summary>
        /// Builds a content-based key, so identical files map to the same object. For example, an
        /// MD5 of "ab...ef" for photo.png gives fl_file/ab/ef/ab...ef.png. A missing file or an
        /// unusable hash gets a random 32-hex-digit name with the original extension instead.
        /// </summary>
        private string GetOSSKey(string path)
        {
            FileInfo fileInfo = new FileInfo(path);
            if (fileInfo.Exists)
            { 
                string md5 = FileMD5Checksum.getFileMD5ChecksumEx(fileInfo);
                if (!string.IsNullOrWhiteSpace(md5) && md5.Length >= 2)
                {
                    return "fl_file/" + md5.Substring(0, 2) + "/" + md5.Substring(md5.Length - 2, 2) + "/" + md5 + Path.GetExtension(path);
                }
                else
                {
                    return Guid.NewGuid().ToString("N") + Path.GetExtension(path);
                }
            }
            else
            {
                return Guid.NewGuid().ToString("N") + Path.GetExtension(path);
            }
        }
    }
}
