namespace DrariBex.Core.Data
{
    public enum FileOrFolderType
    {
        File,
        Folder,
        None
    }
}
