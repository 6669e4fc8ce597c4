/*
 * Tells the two group pages apart: File and Notice.
 */
namespace DrariBex.Contacts.GroupEx
{
    public enum GroupPageType
    {
        File,
        Notice
    }
}
