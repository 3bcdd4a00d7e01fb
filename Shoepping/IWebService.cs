/*
 * Declares the contract that COM clients see, pinned to a fixed GUID so they keep binding to the
 * same interface identity. Callers set string and flag properties, call CreateService, then fetch,
 * read, update and count orders and their positions, with everything passed as strings and simple
 * numbers.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using RestSharp;

namespace Shoepping
{
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("AC0289E0-EA0B-496D-85D2-3F01BAB43772")]
    public interface IWebService
    {
        string Usertemp { get; set; }

        string ShoeppingToken { get; set; }

        string ServerUrl { get; set; }

        string Command { get; set; }

        bool LogResponse { get; set; }

        bool CreateService();

        string GetOrderList(string start, decimal pageNumber);

        string UpdateTrackingNr(string json, string orderid, string filename);

        /// <summary>
        /// Callers that leave out recpos get position 1; OrderPosValue has the same default.
        /// </summary>
        string OrderValue(string field, int recno, int recpos = 1);

        string OrderPosValue(string field, int recno, int recpos = 1);

        string ConfirmOrder(string ordernr);

        string CommisioningStarted(string orderid);

        int CountOfOrders();

        void SetEntryValue(string fld, object value, int i);

        int CountOfOrderPos(int ord);
    }
}
