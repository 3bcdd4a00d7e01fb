/*
 * COM contract holding StartDate and EndDate as DateTime, with an open method and GetDate
 * returning a DateTime.
 */
using System;

namespace Dalnetia
{
    [System.Runtime.InteropServices.Guid("8792B6BD-24D0-4AA7-8E4B-928C9B5B951D")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface ICalender
    {
        DateTime StartDate { get; set; }
        DateTime EndDate { get; set; }
        void open();
        DateTime GetDate();
    }
}
