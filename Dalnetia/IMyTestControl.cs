using System;

namespace Dalnetia
{
    /// <summary>
    /// Interface for the COM imterface for Dalnetia.MyTestControls
    /// </summary>
    [System.Runtime.InteropServices.Guid("38AE6D84-CE92-40B6-BD0D-5B5659E116A7")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IMyTestControl
    {
        void Open();
    }
}
