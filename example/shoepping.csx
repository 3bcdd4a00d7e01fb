// The host's part for Shoepping: read the orders, confirm one, report a shipment.
LoadAssembly(Environment.GetEnvironmentVariable("ROOT") + "/Shoepping/bin/Debug/net48/Shoepping.dll");
using Shoepping;
var ws = new WebService();
ws.ServerUrl = Environment.GetEnvironmentVariable("STANDIN") + "/shoepping";
ws.ShoeppingToken = "bWVyY2hhbnQ6c2VjcmV0";
ws.Command = "orders";
ws.LogResponse = true;
Console.WriteLine("CreateService: " + ws.CreateService());
Console.WriteLine("GetOrderList: " + ws.GetOrderList("2026-11-01", 0));
for (int n = 1; n <= ws.CountOfOrders(); n++)
{
    Console.WriteLine(ws.OrderValue("OrderId", n) + " " + ws.OrderValue("Status", n) + " " + ws.OrderValue("PurchaseDate", n)
        + " " + ws.OrderValue("D_LastName", n) + ", " + ws.OrderValue("D_City", n) + " total " + ws.OrderValue("TotalSum", n)
        + " via " + ws.OrderValue("ShippingType", n));
    for (int p = 1; p <= ws.CountOfOrderPos(n); p++)
        Console.WriteLine("  " + ws.OrderPosValue("SKU", n, p) + " x" + ws.OrderPosValue("Quantity", n, p) + " " + ws.OrderPosValue("Title", n, p) + " " + ws.OrderPosValue("ItemPrice", n, p));
}
Console.WriteLine("ConfirmOrder: " + ws.ConfirmOrder("SH-1001"));
Console.WriteLine("CommisioningStarted: " + ws.CommisioningStarted("SH-1001"));
ws.SetEntryValue("Sku", "ART-100", 1);
ws.SetEntryValue("Quantity", 2.0, 1);
ws.SetEntryValue("Name", "Wanderschuh Alpin", 1);
ws.SetEntryValue("Sku", "ART-200", 2);
ws.SetEntryValue("Quantity", 1.0, 2);
ws.SetEntryValue("Name", "Schuhcreme", 2);
Console.WriteLine("UpdateTrackingNr: " + ws.UpdateTrackingNr("TRK-4711", "SH-1001", "data/invoice.pdf"));
Console.WriteLine("UpdateTrackingNr without invoice: " + ws.UpdateTrackingNr("TRK-4712", "SH-1002", ""));
Console.WriteLine("Unknown order: " + ws.ConfirmOrder("SH-9999"));
ws.GetOrderList("2026-11-01", 0);
Console.WriteLine("Status now: " + ws.OrderValue("Status", 1) + " / " + ws.OrderValue("Status", 2));
ws.ShoeppingToken = "wrong";
try { Console.WriteLine("Wrong token: " + ws.GetOrderList("2026-11-01", 0)); }
catch (Exception ex) { Console.WriteLine("Wrong token: " + ex.GetType().Name + ": " + ex.Message); }
