/*
 * Exposes to COM one bool-returning method taking a file name and the trenn string.
 */
using System;

namespace Dalnetia
{
    [System.Runtime.InteropServices.Guid("E171F6CE-B505-417F-9CBB-46FA26F67519")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IExcel
    {
        bool ImportFromCsv(string fName, string trenn);
    }
}
