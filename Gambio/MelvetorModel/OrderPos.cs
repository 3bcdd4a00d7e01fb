/*
 * One order line. Quantities and prices are decimals, while discount is an int.
 */
using System.Runtime.InteropServices;

namespace Gambio.MelvetorModel
{
    [ComVisible(false)]
    public class OrderPos
    {
        public int id { get; set; }
        public string model { get; set; }
        public string name { get; set; }
        /// <summary>
        /// quantity is decimal, so fractional amounts such as 0.5 are kept.
        /// </summary>
        public decimal quantity { get; set; }
        public decimal price { get; set; }
        /// <summary>
        /// price and finalPrice are separate values; this class does not derive one from the other.
        /// </summary>
        public decimal finalPrice { get; set; }
        public decimal tax { get; set; }
        public bool isTaxAllowed { get; set; }
        public int discount { get; set; }
        public string shippingTimeInformation { get; set; }
        public string checkoutInformation { get; set; }
        public string quantityUnitName { get; set; }
    }

}
