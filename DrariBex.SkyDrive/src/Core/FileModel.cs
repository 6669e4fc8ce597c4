/*
 * A file entry: both constructors pass true as the file flag to ItemModel, one taking a date
 * string and one a ready millisecond timestamp.
 */
using System.Windows;
using DrariBex.SkyDrive.Hepler;


namespace DrariBex.SkyDrive.Core
{
    public class FileModel : ItemModel
    {
        public FileModel(string id, string name, double size,  string filetype, string scrq)
            : base(id, name, size, filetype, scrq, true)
        {

        }

        public FileModel(string id, string name, double size, string filetype, double time)
            : base(id, name, size, filetype, time, true)
        {

        }
       
    }
}
