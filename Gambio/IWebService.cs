/*
 * Declares the COM contract that a COM client uses to talk to a Gambio shop web service. The fixed
 * Guid and ComVisible(true) expose it to COM, while every model class in Gambio.MelvetorModel is
 * marked ComVisible(false) and stays hidden. Connection and behaviour settings are read-write
 * properties next to the calls. Calls mostly return plain strings or objects instead of model
 * types. Count methods pair with value methods taking a field name and record number, so a client
 * can read list data one field at a time.
 */
using System.Runtime.InteropServices;

namespace Gambio
{
    /// <summary>
    /// The Guid fixes the interface identity in the COM registry, so changing it breaks clients
    /// built against the current one.
    /// </summary>
    [Guid("C571E7DA-B211-43B9-B285-10451D954AC9")]
    [ComVisible(true)]
    public interface IWebService
    {
        string Command { get; set; }
        string Database { get; set; }
        string GambioToken { get; set; }
        bool LogResponse { get; set; }
        string ServerUrl { get; set; }
        string ShopId { get; set; }
        string Usertemp { get; set; }
        string LastError { get; set; }
        /// <summary>
        /// CountOfShipping, ImagesCount and OrderPosCount pair with ShippingValue, ImageValue and
        /// OrderPosValue, whose recno or recnum argument picks the record.
        /// </summary>
        int CountOfShipping();
        string CreateProduct(string sJson);
        string CreateProductLink(int prodId, int catId);
        bool CreateService();
        string DeleteProduct(int prodid);
        string DeleteProductLink(int prodId, int catId);
        string GetCategories();
        string GetCategoryChildren(int id);
        string GetCountry(string cid);
        string GetGambioShop();
        string GetOrderDetails(int orderId);
        string GetOrderList();
        void GetParcelServices();
        string GetProductDetails(int prodid);
        string GetProductLink(int prodId);
        string GetProductList();
        int ImagesCount();
        /// <summary>
        /// Returning object lets a COM client receive any field type as a variant.
        /// </summary>
        object ImageValue(string fld, int recnum);
        int OrderPosCount();
        object OrderPosValue(string fld, int recnum);
        object OrderValue(string fld);
        object ProductValue(string fld);
        string ShippingValue(string fld, int recno);
        string UpdateCustomer(int id, int gid);
        string UpdateOrderStatus(string status, string orderID);
        string UpdateProduct(string sJson, int prodId);
        string UpdateProductQuantity(int id, string sJson);
        string UpdateQuantity();
        void UpdateTaxes();
        string UpdateTrackingNr(string trackingNr, int parcelId, string orderid);
        string UploadPicture(string name, string file);
    }
}
