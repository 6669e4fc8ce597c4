// Stands in for the agsXMPP library (ag-software), which no registry serves.
namespace agsXMPP.net
{
    /// <summary>
    /// 套接字收发数据的回调
    /// </summary>
    public delegate void OnSocketDataHandler(object sender, byte[] data, int count);
}
