/*
 * Holds one shop product for Json.NET binding. It combines numeric ids for tax class,
 * manufacturer, shipping time and unit with per-language texts in LangTxt. It also carries image,
 * settings and addon sub-objects. All member names match JSON keys directly, since no JsonProperty
 * attributes are present.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Gambio.MelvetorModel
{
    [ComVisible(false)]
    public class Product
    {
        /// <summary>
        /// id and productId are both present as separate ints.
        /// </summary>
        public int id { get; set; }
        public int productId { get; set; }
        public bool isActive { get; set; }
        public int sortOrder { get; set; }
        /// <summary>
        /// The three dates are non-nullable, so a missing value becomes DateTime.MinValue.
        /// </summary>
        public DateTime dateAdded { get; set; }
        public DateTime dateAvailable { get; set; }
        public DateTime lastModified { get; set; }
        public int orderedCount { get; set; }
        public string productModel { get; set; }
        public string ean { get; set; }
        /// <summary>
        /// Price, quantity, weight and shipping costs are decimals, so fractional values survive.
        /// </summary>
        public decimal price { get; set; }
        public int discountAllowed { get; set; }
        public int taxClassId { get; set; }
        public decimal quantity { get; set; }
        public decimal weight { get; set; }
        public decimal shippingCosts { get; set; }
        public int shippingTimeId { get; set; }
        public int productTypeId { get; set; }
        public int manufacturerId { get; set; }
        public int quantityUnitId { get; set; }
        public bool isVpeActive { get; set; }
        /// <summary>
        /// vpeId and vpeValue sit next to the isVpeActive flag.
        /// </summary>
        public int vpeId { get; set; }
        public decimal vpeValue { get; set; }
        /// <summary>
        /// Each text field holds only en and de values.
        /// </summary>
        public LangTxt name { get; set; }
        public LangTxt description { get; set; }
        public LangTxt shortDescription { get; set; }
        public LangTxt keywords { get; set; }
        public LangTxt metaTitle { get; set; }
        public LangTxt metaDescription { get; set; }
        public LangTxt metaKeywords { get; set; }
        public LangTxt url { get; set; }
        public LangTxt infoUrl { get; set; }
        public LangTxt urlKeywords { get; set; }
        public LangTxt checkoutInformation { get; set; }
        /// <summary>
        /// viewedCount is a per-language int, not a single count.
        /// </summary>
        public LangInt viewedCount { get; set; }
        /// <summary>
        /// images, settings and addonValues stay null when absent from the JSON.
        /// </summary>
        public List<Images> images { get; set; }
        public Settings settings { get; set; }
        public AddonValues addonValues { get; set; }
        public int specialOfferId { get; set; }
        /// <summary>
        /// shopId is a string, unlike the other ids in this class.
        /// </summary>
        public string shopId { get; set; }

    }
}
