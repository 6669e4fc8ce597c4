/*
 * Picks the system image list size; values match shell SHIL constants.
 */
namespace vbAccelerator.Components.ImageList
{
	public enum SysImageListSize
	{
		largeIcons = 0x0,
		smallIcons = 0x1,
		extraLargeIcons = 0x2,
		jumbo = 0x4
	}

}
