/*
 * Exposes a COM-visible object whose method shows the given text in a message box; its COM events
 * are declared by IOLETest_Events.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Dalnetia
{
    [ClassInterface(ClassInterfaceType.None), ComSourceInterfaces(typeof(IOLETest_Events))]
    [Guid("a71952a6-39b3-468d-a1d3-c27c4bb013b2"), ComVisible(true)]
    public class OLETest : IOLETest
    {
        public string Name { get; set; }

        public void MyFunc(string Message)
        {
            MessageBox.Show(Message);
        }
    }
}
