/*
 * Bit flags for blob access rights; Read|List combines to 9.
 */
using System;

namespace AlleNia.Azure.Blob
{
    [Flags]
    public enum Access
    {
        None   = 0,
        Read   = 1,
        Write  = 2,
        Delete = 4,
        List   = 8
    }
}
