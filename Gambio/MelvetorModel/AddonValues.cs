/*
 * Holds the extra product values nested under Product.addonValues; the expiration date is a
 * non-nullable DateTime.
 */
using System;
using System.Runtime.InteropServices;

namespace Gambio.MelvetorModel
{
    [ComVisible(false)]
    public class AddonValues
    {
        public int googleExportAvailabilityId { get; set; }
        public string brandName { get; set; }
        public string identifierExists { get; set; }
        public DateTime expirationDate { get; set; }
    }
}
