/*
 * Exposes to COM a Name string property and MyFunc, which takes one string named XMLObject.
 */
using System;

namespace Dalnetia
{
    [System.Runtime.InteropServices.Guid("9871b796-5091-4504-b340-722176e218c0")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IOLETest
    {
        String Name { get; set; }
        void MyFunc(String XMLObject);
    }
}
