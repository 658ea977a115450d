/*
 * Records one upload or download as a row of the TransferHistory table, linked to a FileItem row
 * through FileId. It also holds the status, the start and end times, the average speed and the
 * current size.
 */
using GalaSoft.MvvmLight.Threading;
using TorbeNix.Droid.Adapters;
using SQLite;
using System;

namespace TorbeNix.Droid
{
    [Table("TransferHistory")]
    public class TransferHistory : GalaSoft.MvvmLight.ObservableObject
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Holds the Id of the FileItem row; File below is not stored, so after a load it stays
        /// null until set.
        /// </summary>
        public int FileId { get; set; }

        [Ignore]
        public FileItem File { get; set; }
        public bool IsDownload { get; set; }
        private TransferStatus _status;

        /// <summary>
        /// The setter writes the field only when the value differs and raises no property-change
        /// event.
        /// </summary>
        public TransferStatus Status
        {
            get
            {
                return this._status;
            }

            set
            {
                if (this._status != value)
                {
                    this._status = value;
                }
            }
        }
        public DateTime StartedOn { get; set; }
        public DateTime CompletedOn { get; set; }

        public float AverageSpeed { get; set; }
        private long _currentSize;
        /// <summary>
        /// Uses the same pattern as Status: the value is written only when it changes, and no
        /// change event is raised.
        /// </summary>
        public long CurrentSize
        {
            get
            {
                return this._currentSize;
            }

            set
            {
                if (this._currentSize != value)
                {
                    this._currentSize = value;
                }
            }

        }

    }
}
