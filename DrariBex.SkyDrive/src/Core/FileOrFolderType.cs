/*
 * Classifies an entry as a file, a folder, or neither.
 */
namespace DrariBex.SkyDrive.Core
{
    public enum FileOrFolderType
    {
        File,
        Folder,
        None
    }
}
