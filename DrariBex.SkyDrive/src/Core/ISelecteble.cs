/*
 * Item contents implement this so drag selection can select them.
 */
namespace DrariBex.SkyDrive.Core
{
    public interface ISelecteble
    {
        void Selected();
    }
}
