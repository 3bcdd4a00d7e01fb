using System.Runtime.InteropServices;

namespace Amazon
{
    /// <summary>
    /// COM event interface of WebService; the class raises no events.
    /// </summary>
    [ComVisible(true)]
    [Guid("3F7C1A52-8D44-4B6E-9E21-7A5C0D9B2E13")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAmazon_Events
    {
    }
}
