// Stand-in for the old zxing C# port (namespaces com.google.zxing, com.google.zxing.common), which no
// registry serves. Does the real work: the encoding is handed on to the served ZXing.Net package.
namespace com.google.zxing
{
    /// <summary>
    /// 条码格式
    /// </summary>
    public sealed class BarcodeFormat
    {
        public static readonly BarcodeFormat QR_CODE = new BarcodeFormat(ZXing.BarcodeFormat.QR_CODE);

        internal readonly ZXing.BarcodeFormat Format;

        private BarcodeFormat(ZXing.BarcodeFormat format)
        {
            Format = format;
        }
    }

    /// <summary>
    /// 按格式把文字编码成条码矩阵
    /// </summary>
    public sealed class MultiFormatWriter
    {
        public common.ByteMatrix encode(string contents, BarcodeFormat format, int width, int height)
        {
            return new common.ByteMatrix(new ZXing.MultiFormatWriter().encode(contents, format.Format, width, height));
        }
    }
}
