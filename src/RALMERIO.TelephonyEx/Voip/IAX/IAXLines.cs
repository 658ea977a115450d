/*
 * Holds a fixed number of IAXLine objects, one for each call number from 0 to count−1, each
 * created with a reference back to this collection. It also carries the IAXHost credentials and
 * the selected line index, both written by IAXClient.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RALMERIO.TelephonyEx.Voip.IAX
{
    public class IAXHost
    {
        #region Properties
        public string User { get; set; } = string.Empty;

        public string Password { get; set; } = string.Empty;

        public string Server { get; set; } = string.Empty;
        #endregion
    }

    public class IAXLines : ReadOnlyCollection<IAXLine>
    {

        private int FSelectedLine;

        private readonly IAXHost FHost = new IAXHost();


        #region Public and internal

        /// <summary>
        /// Lines go into the inner Items list, which stays writable here although the collection is
        /// read-only to callers; a count of 0 gives an empty collection.
        /// </summary>
        public IAXLines(int count)
            : base(new List<IAXLine>())
        {
            for (int i = 0; i < count; i++)
            {
                Items.Add(new IAXLine(this, i));
            }
        }

        #endregion

        #region Properties
        public int SelectedLine
        {
            get
            {
                return FSelectedLine;
            }
            internal set
            {
                FSelectedLine = value;
            }
        }

        public IAXHost Host
        {
            get
            {
                return FHost;
            }
        }
        #endregion

    }
}
