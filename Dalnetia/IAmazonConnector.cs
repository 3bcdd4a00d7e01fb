/*
 * Exposes to COM one call that takes a JSON string and returns a bool.
 */
using System;

namespace Dalnetia
{
    [System.Runtime.InteropServices.Guid("0766D00F-3290-4CE2-BCB4-68E647370171")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IAmazonConnector
    {
        bool UpdateQuantity(string sJson);
    }
}
