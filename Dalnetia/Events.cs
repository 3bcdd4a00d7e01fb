/*
 * Declares one empty, dispatch-only event interface for each COM-visible class, so every class can
 * name a source interface for COM clients. The GUIDs differ only in their last digit and must stay
 * fixed, because COM finds each interface by its GUID rather than its name.
 */
using System.Runtime.InteropServices;

namespace Dalnetia
{
    // COM event interfaces named by [ComSourceInterfaces] on the classes; none of them raises events.
    [ComVisible(true)]
    [Guid("1D2E3F40-5A6B-4C7D-8E9F-A0B1C2D3E401")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAmazonConnector_Events
    {
    }

    /// <summary>
    /// InterfaceIsIDispatch makes each interface a pure dispinterface, the form that late-bound COM
    /// clients use for event sinks.
    /// </summary>
    [ComVisible(true)]
    [Guid("1D2E3F40-5A6B-4C7D-8E9F-A0B1C2D3E402")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ICrypt_Events
    {
    }

    [ComVisible(true)]
    [Guid("1D2E3F40-5A6B-4C7D-8E9F-A0B1C2D3E403")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IExcel_Events
    {
    }

    [ComVisible(true)]
    [Guid("1D2E3F40-5A6B-4C7D-8E9F-A0B1C2D3E404")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IOAuthClient_Events
    {
    }

    [ComVisible(true)]
    [Guid("1D2E3F40-5A6B-4C7D-8E9F-A0B1C2D3E405")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IOLETest_Events
    {
    }

    [ComVisible(true)]
    [Guid("1D2E3F40-5A6B-4C7D-8E9F-A0B1C2D3E406")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISMTPMail_Events
    {
    }

    [ComVisible(true)]
    [Guid("1D2E3F40-5A6B-4C7D-8E9F-A0B1C2D3E407")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISoftNotification_Events
    {
    }

    [ComVisible(true)]
    [Guid("1D2E3F40-5A6B-4C7D-8E9F-A0B1C2D3E408")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISpaltenEdit_Events
    {
    }

    /// <summary>
    /// With no members, a client can connect a sink here but never receives a call; adding a member
    /// adds an event that every such client can see.
    /// </summary>
    [ComVisible(true)]
    [Guid("1D2E3F40-5A6B-4C7D-8E9F-A0B1C2D3E409")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IStringBuilderWrapper_Events
    {
    }
}
