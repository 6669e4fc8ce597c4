/*
 * Flag sets for image-list drawing (ILD_ draw styles, ILS_ draw states) and for shell icon states.
 * [Flags] lets values combine bitwise: ILD_TRANSPARENT | ILD_SELECTED is 0x5, and
 * ShellIconStateLinkOverlay | ShellIconStateOpen is 0x8002. Each zero member means no flag is set.
 */
using System;

namespace vbAccelerator.Components.ImageList
{
	#region IMAGELIST ENUMERATIONS

	[Flags]
	public enum ImageListDrawItemConstants
	{
		ILD_NORMAL					= 0x0,
		ILD_TRANSPARENT				= 0x1,
		ILD_BLEND25					= 0x2,
		ILD_SELECTED				= 0x4,
		ILD_MASK					= 0x10,
		ILD_IMAGE					= 0x20,
		ILD_ROP						= 0x40,
		ILD_PRESERVEALPHA			= 0x1000,
		ILD_SCALE					= 0x2000,
		ILD_DPISCALE				= 0x4000
	}
	[Flags]
	public enum ImageListDrawStateConstants
	{
		ILS_NORMAL = 0x0,
		ILS_GLOW = 0x1,
		ILS_SHADOW = 0x2,
		ILS_SATURATE = 0x4,
		ILS_ALPHA = 0x8
	}

	#endregion

	#region SHELL ENUMERATIONS
	[Flags]
	public enum ShellIconStateConstants
	{
		ShellIconStateNormal = 0x0,
		ShellIconStateLinkOverlay = 0x8000,
		ShellIconStateSelected = 0x10000,
		ShellIconStateOpen = 0x2,
		ShellIconAddOverlays = 0x20
	}
	#endregion

	
}
