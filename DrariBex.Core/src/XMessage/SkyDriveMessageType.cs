namespace DrariBex.Core.XMessage
{
	/// <summary>
	/// 云盘消息
	/// </summary>
	public enum SkyDriveMessageType
	{
		//设置当前选择的文件夹/取消选择
		SetCurrentSelectedItem,
		//设置云盘忙
		SetSkydirveBusy,
		//子项全部被选择
		FileItemCheckedAllMsg,
		//刷新当前页，通过id
		RefreshSkyDriveCurrentPage,
		//添加item到页面中
		AddItemToSkyDriveCurrentPage,
        //上传成功后弹出分享窗口
        ShowShareAfterUpload,
        //目录树界面按当前选择的文件夹更新（与SetCurrentSelectedItem同一消息）
        UpdateOptionTreeUI = SetCurrentSelectedItem,
	}
}
