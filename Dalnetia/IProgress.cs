/*
 * Exposes to COM one Status call taking display text and a double percent.
 */
using System;

namespace Dalnetia
{
    [System.Runtime.InteropServices.Guid("AE309530-61FE-4E6E-BB0C-80CAA8C3D4CB")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IProgress
    {
        void Status(string Text, double Percent);
    }
}
