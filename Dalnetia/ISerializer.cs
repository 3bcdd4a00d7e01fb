/*
 * COM contract that takes an XML string through LoadXML and queries it with XPath strings; Get and
 * GetObject return strings, and Count returns an Int32.
 */
using System;

namespace Dalnetia
{
    [System.Runtime.InteropServices.Guid("A351FD64-DA88-4F68-9DBC-109A49365C61")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface ISerializer
    {
        string Name { get; set; }
        string Schema { get; set; }
        string XMLObject { get; set; }
        void LoadXML(String XMLObject);
        String Get(String XPath);
        String GetObject(String XPath);
        Int32 Count(String XPath);
    }
}
