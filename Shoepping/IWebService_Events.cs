using System.Runtime.InteropServices;

namespace Shoepping
{
    /// <summary>
    /// COM event interface of WebService; the class raises no events.
    /// </summary>
    [ComVisible(true)]
    [Guid("6E1B2F4A-3C57-4D8E-9A10-5B2C7D8E9F01")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWebService_Events
    {
    }
}
