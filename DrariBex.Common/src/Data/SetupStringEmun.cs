/*
 * Names the setup options, the install folder and the startup, protocol and shortcut flags.
 */
namespace DrariBex.Common.Data
{
    public enum SetupStringEmun
    {
        InstallFolder,
        IsBootUp,
        IsProtocolUp,
        IsCreateDesktopShortCut,
        IsCreateStartMenuShortCut,
    }
}
