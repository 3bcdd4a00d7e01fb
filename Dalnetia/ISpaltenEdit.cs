/*
 * Exposes to COM one Open call taking par and grdname strings and returning a bool.
 */
using System;

namespace Dalnetia
{
    [System.Runtime.InteropServices.Guid("01521C84-0D6E-469E-9235-E980F0D88ADF")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface ISpaltenEdit
    {
        bool Open(String par, String grdname);
    }
}
