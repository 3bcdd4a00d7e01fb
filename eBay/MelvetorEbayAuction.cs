/*
 * Holds one eBay listing as flat public fields, filled from a JSON document. The nested arrays for
 * variations, shipping services and payment items are deserialized into their own list types.
 * Helper methods turn currency and country strings into SDK enum values by exact name match. A
 * static helper builds an ApiContext for the sandbox or the production SOAP endpoint and keeps the
 * latest one in a shared static field that each call overwrites. Another helper writes an item's
 * XML serialization to a text file named after its ItemID.
 */
using System;
using System.Collections.Generic;
using eBay.Service.Call;
using eBay.Service.Core.Soap;
using eBay.Service.Core.Sdk;
using eBay.Service.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;

namespace eBay
{
    class MelvetorEbayAuction
	{
		public string CURRENCY;
		public string COUNTRY;
		public decimal EBAYCATALOGID;
		public decimal EBAYTEMPLATEID;
		public string TITLE;
		public string SUBTITLE;
		public string DESCRIPTION;
		public decimal CONDITIONID;
		public string CONDDESC;
		public int PRIMCATEGORYID;
		public int SECCATEGORYID;
		public string LOCATION;
		public string PLZ;
		public decimal STARTPRICE;
		public decimal BUYITPRICE;
		public string STATUS;
		public string ITEMID;
		public string SKU;
		public string PAYPALEMAIL;
		public decimal DURATION;
		public int SHIPGRP;
		public int SHRANGE;
		public string SELLERID;
		public string RETACCOPT;
		public string RETACC;
		public string RETWITOPT;
		public string RETWIT;
		public string SHCOSTOPT;
		public string SHCOST;
		public List<ItemSpecifics> ITEMSPECIFICS;
		public int QUANTITY;
		public int QUANTITYAVAILABLE;
		public int QUANTITYSOLD;
		public string EBAYNOTES;
		public string LISTTYPE;
		public string STARTDATE;
		public string STARTTIME;
		public string ENDDATE;
		public string ENDTIME;
		public string TIMELEFT;
		public string VIEWITEMURL;
		/// <summary>
		/// These lists start empty, so an instance built from null JSON still has non-null
		/// collections; ReadFromJson replaces VARIATIONS, SHIPSERV and PAYSERV.
		/// </summary>
		public List<MelvetorEbayAuctionPos> VARIATIONS = new List<MelvetorEbayAuctionPos>();
		public List<MelvetorVarData> AUCVARDATA = new List<MelvetorVarData>();
		public List<ShippingService> SHIPSERV = new List<ShippingService>();
		public List<PayingService> PAYSERV = new List<PayingService>();
		public string TIMESTAMP;
		public List<Picture> GALLERYURL = new List<Picture>();
		public string PICTATTRIBUTE;
		public long SHIPPPROFILEID;
		public long RETPROFILEID;
		public long PAYPROFILEID;
		public string SHIPPPROFILENAME;
		public string RETPROFILENAME;
		public string PAYPROFILENAME;
		public string RELISTEDITEMID;
		public string EAN;
		public float VAT;
		public string SHIPTOLOC;

		//Constructor from JSON string
		public MelvetorEbayAuction(string jsonContext)
		{
			// With null input nothing is parsed, so every field keeps its default value.
			if (jsonContext != null)
			{
				dynamic stuff = JObject.Parse(jsonContext);
				ReadFromJson(stuff, stuff.HRKEBAYAUCTIONPOS, stuff.SHIPPINGSERVICE, stuff.PAYMENTITEMS);
			}
		}

		public void ReadFromJson(dynamic stuff, dynamic posStuff, dynamic shipStuff, dynamic payStuff)
		{
			List<MelvetorEbayAuctionPos> pos = JsonConvert.DeserializeObject<List<MelvetorEbayAuctionPos>>(posStuff.ToString());
			List<ShippingService> shipServ = JsonConvert.DeserializeObject<List<ShippingService>>(shipStuff.ToString());
			List<PayingService> payServ = JsonConvert.DeserializeObject<List<PayingService>>(payStuff.ToString());
			// Json.NET builds this temporary instance through the string constructor. Unless the
			// JSON has a jsonContext property, the argument is null, so the null check above stops
			// the parse from recursing.
			MelvetorEbayAuction auc = JsonConvert.DeserializeObject<MelvetorEbayAuction>(stuff.ToString());

			// Copies every public field of the temporary instance onto this one by name; both have
			// the same type, so each lookup finds its field.
			foreach (FieldInfo field in auc.GetType().GetFields())
			{
				this.GetType().GetField(field.Name).SetValue(this, field.GetValue(auc));
			}
			
			// The copied list fields are overwritten here because their JSON keys
			// (HRKEBAYAUCTIONPOS, SHIPPINGSERVICE, PAYMENTITEMS) differ from the field names, so
			// the field copy cannot fill them.
			this.VARIATIONS = pos;

			this.SHIPSERV = shipServ;
			this.PAYSERV = payServ;
		}

		public void SaveToSQL()
		{
			var serializedAuction = JsonConvert.SerializeObject(this);
		}

		#region Helper Functions

		/// <summary>
		/// Names and values come back in matching order, so the index of the matching name selects
		/// its value: "EUR" gives CurrencyCodeType.EUR. The match is case-sensitive, and an unknown
		/// name makes FindIndex return -1, so GetValue throws.
		/// </summary>
		public Service.Core.Soap.CurrencyCodeType GetCurrency(string currcy)
		{
			string[] currencyNames = Enum.GetNames(typeof(Service.Core.Soap.CurrencyCodeType));
			Array currencyValues = Enum.GetValues(typeof(Service.Core.Soap.CurrencyCodeType));
			return (Service.Core.Soap.CurrencyCodeType)currencyValues.GetValue(Array.FindIndex(currencyNames, s => s == currcy));
		}
		/// <summary>
		/// Same lookup as GetCurrency, for country codes such as "DE".
		/// </summary>
		public Service.Core.Soap.CountryCodeType GetCountry(string ctry)
		{
			string[] eBayCountryNames = Enum.GetNames(typeof(Service.Core.Soap.CountryCodeType));
			Array eBayCountryValues = Enum.GetValues(typeof(Service.Core.Soap.CountryCodeType));
			return (Service.Core.Soap.CountryCodeType)eBayCountryValues.GetValue(Array.FindIndex(eBayCountryNames, s => s == ctry));
		}
		/// <summary>
		/// Has no checks; it returns true for every listing.
		/// </summary>
		public bool CheckSecCateg()
		{
			return true;
		}
		#endregion  Helper Functions
	}

	class MelvetorEbayAuctionPos
	{
		public string ITEMID;
		public List<VarAttribute> ATTRIBUTES;
		public int AUCTIONSTATE;
		public string ADDITEMUUID;
		public decimal PRICE;
		public decimal QUANTTOSEND;
		public decimal QUANTITY;
		public string PICTURE;
		public int VARDATAIND;
		public string STATUS;
		public string SKU;
		public string EAN;
	}
	/// <summary>
	/// One variation attribute name with the list of options it allows.
	/// </summary>
	class MelvetorVarData
	{
		public string ATTRIBUTE;
		public List<string> OPTIONSET;
	}

	class ShippingService
	{
		public string EBAYDESC;
		public bool INTERNATIONAL;
		public string DESCRIPTION;
		public bool EXPEDITED;
		public int PRIORITY;
		public string SHRANGE;
		public decimal SHIPCOST;
		public decimal SHIPADDCOST;
		public bool FREE;
	}


	class Category
	{
		public string CategoryID;
		public int CategoryLevel;
		public string CategoryName;
		public string CategoryParentID;
		public bool LeafCategory;
		public bool BestOfferEnabled;
		public double MinimumReservePrice;
	}

	class Picture
	{
		public string Filename;
	}

	class PayingService
	{
		public string PaymentMethod;
	}

	class VarAttribute
	{
		public string Attribute;
		public string Option;
	}

	class ItemSpecifics
	{
		public string Name;
		public string Value;
	}

	// A parameter of a sell form, picked in a template by <EBAY_field;title>.
	class Param
	{
		public string SellFormTitle;
		public string ParamText;
		public string ParamValue;
	}

	static class MelvetorFunc
	{
		private static ApiContext apiContext = null;
		/// <summary>
		/// A seller name that contains "testuser", in any letter case, forces the sandbox endpoint
		/// whatever the argument says. The site is always Germany, and every call creates a fresh
		/// context and replaces the static field.
		/// </summary>
		public static ApiContext GetApiContext(string seller, string apiToken, bool sandbox = false)
		{
			apiContext = new ApiContext();
			ApiCredential apiCredential = new ApiCredential();
			if (seller.ToLower().Contains("testuser"))
			{
				sandbox = true;
			}
			if (sandbox)
			{
				apiContext.SoapApiServerUrl = "https://api.sandbox.ebay.com/wsapi";
			}
			else
			{
				apiContext.SoapApiServerUrl = "https://api.ebay.com/wsapi";
			}
			apiCredential.eBayToken = apiToken;
			apiContext.ApiCredential = apiCredential;
			apiContext.Site = SiteCodeType.Germany;

			return apiContext;
		}

		public static void SaveItem2XML(ItemType item)
		{
			// Created relative to the current working directory; a file with the same ItemID is
			// overwritten.
			var filehrkHelper = new System.IO.StreamWriter(@"ebaylog_" + item.ItemID + ".txt");
			System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(item.GetType());
			System.IO.MemoryStream mem = new System.IO.MemoryStream();
			using (System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(mem, System.Text.Encoding.UTF8))
			{
				writer.Formatting = System.Xml.Formatting.Indented;
				serializer.Serialize(writer, item);
				// The XML is built in memory first, then decoded as UTF-8 and written to the file
				// as text.
				string outPut = System.Text.UTF8Encoding.UTF8.GetString(mem.ToArray());
				mem.Dispose();
				filehrkHelper.Write(outPut);
			}
			filehrkHelper.Close();
		}
	}
}
