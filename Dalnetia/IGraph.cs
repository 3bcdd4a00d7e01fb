/*
 * COM contract that takes its data as one XML string through SetXMLData and offers Show, Enable3D,
 * Text and double-valued queries.
 */
using System;
using System.Windows;

namespace Dalnetia
{
    [System.Runtime.InteropServices.Guid("A3CBF4EA-6222-4F0D-94EB-5F60D913624F")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IGraph
    {
        string Text { get; set; }
        double ConvertDate(string Date);

        double GetInterval();

        double GetMaximum();

        void SetXMLData(string XMLFeed);

        void Show();

        void Enable3D(bool Enable);
    }
}
