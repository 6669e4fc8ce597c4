// Stand-in for the old zxing C# port (com.google.zxing.common.ByteMatrix), which no registry serves.
// Does the real work: it holds the matrix that ZXing.Net encoded and draws it as a bitmap.
using System.Drawing;

namespace com.google.zxing.common
{
    /// <summary>
    /// 条码矩阵：黑模块为黑色，其余为白色
    /// </summary>
    public sealed class ByteMatrix
    {
        private readonly ZXing.Common.BitMatrix matrix;

        internal ByteMatrix(ZXing.Common.BitMatrix matrix)
        {
            this.matrix = matrix;
        }

        /// <summary>
        /// 画成同样大小的位图
        /// </summary>
        public Bitmap ToBitmap()
        {
            Bitmap bitmap = new Bitmap(matrix.Width, matrix.Height);
            for (int y = 0; y < matrix.Height; y++)
            {
                for (int x = 0; x < matrix.Width; x++)
                {
                    bitmap.SetPixel(x, y, matrix[x, y] ? Color.Black : Color.White);
                }
            }
            return bitmap;
        }
    }
}
