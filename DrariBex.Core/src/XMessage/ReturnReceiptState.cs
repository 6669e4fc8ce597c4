/*
 * Explicit values: default(ReturnReceiptState) is Readed (0), not UnSend (-1).
 */
using DrariBex.Core.GardaVia;

namespace DrariBex.Core.XMessage
{
	/// <summary>
	/// 消息是否已被回执
	/// </summary>
	public enum ReturnReceiptState
	{
		UnSend = -1,
		Readed = 0,
		Sended = 1,
		Timeout = 2
	}
}
