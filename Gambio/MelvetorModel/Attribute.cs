using System.Runtime.InteropServices;

namespace Gambio.MelvetorModel
{
    /// <summary>
    /// Product attribute of the shop; WebService names it through its using alias only, so it
    /// carries no members yet.
    /// </summary>
    [ComVisible(false)]
    public class Attribute
    {
    }
}
