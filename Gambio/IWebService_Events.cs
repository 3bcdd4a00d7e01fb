using System.Runtime.InteropServices;

namespace Gambio
{
    /// <summary>
    /// COM event interface of WebService; the class raises no events.
    /// </summary>
    [ComVisible(true)]
    [Guid("2A8F4C61-7E3B-4D92-A5C0-9B1E6F3D7A28")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWebService_Events
    {
    }
}
