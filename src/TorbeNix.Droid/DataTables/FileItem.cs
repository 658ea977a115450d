/*
 * Describes one file or folder as a row of the SQLite table FileItem, holding its name, path,
 * extension, size, times, parent and transfer status. Items sort by name followed by path.
 */
using TorbeNix.Droid.Adapters;
using SQLite;
using System;
using System.ComponentModel;

namespace TorbeNix.Droid
{
    [Table("FileItem")]
    public class FileItem : IComparable<FileItem>, INotifyPropertyChanged
    {

        public FileItem()
        {
            
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Ignore keeps CreatedTime out of the table, so a row read back from the database has the
        /// default DateTime here.
        /// </summary>
        [Ignore]
        public DateTime CreatedTime { get; set; }
        public DateTime LastModifiedTime { get; set; }
        public string Extension { get; set; }
        public string FilePath { get; set; }
        public long FileSize { get; set; }
        public Boolean IsDirectory { get; set; }
        public String Parent { get; set; }

        public FileStatus Status { get; set; }
        public long CacheSize { get; set; }

        /// <summary>
        /// Compares the concatenation of Name and FilePath with culture-sensitive string
        /// comparison. For example, "a" + "/x/a" sorts before "b" + "/x/b". A null other throws
        /// when its Name is read.
        /// </summary>
        public int CompareTo(FileItem other)
        {
            return (Name + FilePath).CompareTo(other.Name + other.FilePath);
        }
        public event PropertyChangedEventHandler PropertyChanged;
        void onPropertyChanged(object sender, string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }
    }
}
