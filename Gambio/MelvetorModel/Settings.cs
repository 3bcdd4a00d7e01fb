/*
 * Display and behaviour options of a product, bound from Product.settings. Flags are bools, counts
 * and modes mostly ints.
 */
using System.Runtime.InteropServices;

namespace Gambio.MelvetorModel
{
    [ComVisible(false)]
    public class Settings
    {
        public bool showOnStartPage { get; set; }
        public bool showQuantityInfo { get; set; }
        public bool showWeight { get; set; }
        public bool showPriceOffer { get; set; }
        public bool showAddedDateTime { get; set; }
        /// <summary>
        /// priceStatus, minOrder and graduatedQuantity are plain ints with no range check here.
        /// </summary>
        public int priceStatus { get; set; }
        public int minOrder { get; set; }
        public int graduatedQuantity { get; set; }
        public bool onSitemap { get; set; }
        /// <summary>
        /// sitemapPriority, sitemapChangeFrequency and propertiesDropdownMode are kept as strings,
        /// so whatever text the API sends is stored unchanged.
        /// </summary>
        public string sitemapPriority { get; set; }
        public string sitemapChangeFrequency { get; set; }
        public string propertiesDropdownMode { get; set; }
        public int startpageSortOrder { get; set; }
        public bool showPropertiesPrice { get; set; }
        /// <summary>
        /// This check mode is an int code, while the two flags after it are bools.
        /// </summary>
        public int propertiesCombisQuantityCheckMode { get; set; }
        public bool usePropertiesCombisShippingTime { get; set; }
        public bool usePropertiesCombisWeight { get; set; }
    }
}
