/*
 * Declares the COM interface for a single Export call taking a JSON string and an xPath string,
 * plus an empty IDispatch event interface with its own GUID.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalnetia.xRechnung
{
    [System.Runtime.InteropServices.Guid("EA54F392-B8C3-4475-AEB7-4402E4D7C6C6")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IXRechnungExport
    {
        /// <summary>
        /// The result is only a bool, and no error text is part of this contract.
        /// </summary>
        bool Export(string sJson, string xPath);
    }
}

namespace Dalnetia.xRechnung
{
    /// <summary>
    /// COM event interface of Export; it raises no events.
    /// </summary>
    [System.Runtime.InteropServices.Guid("1D2E3F40-5A6B-4C7D-8E9F-A0B1C2D3E410")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface IXRechnungExport_Events
    {
    }
}
