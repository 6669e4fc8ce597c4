/*
 * Shared constants for mouse interaction states, log entries made of a file name and content, and
 * log categories.
 */
namespace DrariBex.Common
{
    public enum ThreeState
    {
        MouseLeave,
        MouseEnter,
        MouseClick,
        MouseUp,
        Normal = MouseLeave
    }
    public struct LogInfo
    {
        public string LogFileName;
        public string LogContent;
    }
    public enum LogType 
    {
        Draribex_Info,
        DataBaseManager_Log,
        DrariBex_Core_Log,
        DrariBex_Contacts_Log,
        Common_Log
    }
}
