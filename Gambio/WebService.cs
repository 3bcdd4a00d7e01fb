/*
 * Wraps a shop's REST API for a COM client. Most methods build a RestSharp request to ServerUrl,
 * followed either by the caller-set Command path or by a fixed path, with a bearer GambioToken
 * header, and return the raw response body or a status description. Detail reads (GetOrderDetails,
 * GetProductDetails, CreateProduct, GetParcelServices) keep their parsed results in the public
 * order, payment, product and shippList fields. The Count and Value accessors then read those
 * results one field at a time through reflection, using 1-based record numbers. CreateService
 * should run first, because it loads the status list that status mapping needs and turns logging
 * on. UpdateQuantity and UpdateTaxes also read or write local dBASE tables through the Jet OLE DB
 * provider at the Database path.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Gambio.MelvetorModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using Attribute = Gambio.MelvetorModel.Attribute;
using File = System.IO.File;

namespace Gambio
{
	/// <summary>
	/// COM clients create this class by the fixed GUID and, with no class interface generated,
	/// reach its members only through IWebService, while events are exposed through
	/// IWebService_Events.
	/// </summary>
	[ComVisible(true)]
	[Guid("618BAB13-110D-485B-8C78-C126032903CF")]	// GUID for class
	[ClassInterface(ClassInterfaceType.None)]	// No class interface
	[ComSourceInterfaces(typeof(IWebService_Events))]  // Event interface

	public class WebService : IWebService
	{
		/// <summary>
		/// Loaded by CreateService and needed by GetMelvetorStatus, UpdateOrderStatus and
		/// OrderValue("status").
		/// </summary>
		public List<GamStatus> statuses;
		/// <summary>
		/// Set only by CreateService when the status request fails; no other method here writes it
		/// or clears it.
		/// </summary>
		public string LastError { get; set; }

		/// <summary>
		/// Replaced by each GetOrderDetails call; OrderValue and OrderPosValue read whichever order
		/// was loaded last, or the empty default before any load.
		/// </summary>
		public Order order = new Order();
		/// <summary>
		/// GetOrderDetails points this at order.items; OrderPosCount counts it, while OrderPosValue
		/// indexes order.items directly.
		/// </summary>
		public List<OrderPos> orderPosList = new List<OrderPos>();
		/// <summary>
		/// Replaced by GetOrderDetails with the order's payment details; its hubdetails supply the
		/// pay date.
		/// </summary>
		public Payment payment = new Payment();
		/// <summary>
		/// Holds the product last returned by CreateProduct or GetProductDetails, which
		/// ImagesCount, ImageValue and ProductValue read.
		/// </summary>
		public Product product = new Product();
		/// <summary>
		/// GetParcelServices only appends to this list and nothing here clears it, so entries
		/// accumulate across calls.
		/// </summary>
		public List<ParcelServices> shippList = new List<ParcelServices>();

		public WebService()
		{
		}

		/// <summary>
		/// Path segment appended to ServerUrl by most calls, so the caller must set it to the
		/// resource the next call targets before calling.
		/// </summary>
		public string Command { get; set; }
		/// <summary>
		/// Folder passed as the Data Source of the dBASE connection in UpdateQuantity and
		/// UpdateTaxes.
		/// </summary>
		public string Database { get; set; }
		public string GambioToken { get; set; }
		/// <summary>
		/// When true, several calls write their response body to a file; CreateService sets it to
		/// true on success.
		/// </summary>
		public bool LogResponse { get; set; }
		public string ServerUrl { get; set; }
		/// <summary>
		/// Selects the GAMBIOPRODUCT rows in UpdateQuantity; a null value is sent as an empty
		/// string.
		/// </summary>
		public string ShopId { get; set; }

		/// <summary>
		/// The explicit interface property and the private property below are auto-properties with
		/// separate backing fields, so a value set through IWebService is not seen through the
		/// private one.
		/// </summary>
		string IWebService.Usertemp { get; set; }

		private string Usertemp { get; set; }

		/// <summary>
		/// Number of parcel services collected so far by GetParcelServices, which is also the
		/// highest valid recno for ShippingValue.
		/// </summary>
		public int CountOfShipping()
		{
			return shippList.Count;
		}

		/// <summary>
		/// Posts the caller's JSON unchanged to Command and parses the reply into product, so the
		/// product accessors read the created product; the raw reply body is returned.
		/// </summary>
		public string CreateProduct(string sJson)
		{
			var cl = new RestClient($"{ServerUrl}/{Command}");
			var request = new RestRequest(Method.POST);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", sJson, ParameterType.RequestBody);
			var resp = cl.Execute(request);
			product = JsonConvert.DeserializeObject<Product>(resp.Content);
			// Log files go to a "Dalnetia II" folder under the user's documents; the folder has to
			// exist already, or the write throws.
			var logpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Dalnetia II\\";
			if (LogResponse)
			{
				// The file name carries the current date and time to the minute; dots, colons and slashes
				// are replaced so the name is valid, and a second call within the same minute
				// overwrites the file.
				var fname = "Gambio_CreateProduct_" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString();
				fname = fname.Replace('.', '_').Replace(':', '_').Replace('/', '_') + ".json";
				System.IO.File.WriteAllText(logpath + fname, resp.Content);
			}

			return resp.Content;
		}

		/// <summary>
		/// Requests the order status list only while statuses is null, so after one successful load
		/// later calls skip the network.
		/// </summary>
		public bool CreateService()
		{
			if (statuses == null)
			{
				var request = new RestRequest(Method.GET);
				request.AddHeader("authorization", $"Bearer {GambioToken}");
				request.AddHeader("content-type", "application/json");
				var client = new RestClient($"{ServerUrl}/order_statuses");
				var response = client.Execute(request);
				// On any status other than 200, statuses stays null and the error text is taken
				// from the body.
				if (response.StatusCode != System.Net.HttpStatusCode.OK)
				{
					// Expects the error body to be a JSON object; its message field becomes
					// LastError, and a non-JSON body makes JObject.Parse throw.
					dynamic o = JObject.Parse(response.Content);
					LastError = o.message;
					return false;
				}
				statuses = JsonConvert.DeserializeObject<List<GamStatus>>(response.Content);
			}

			// Reached on both the first load and later calls, so every successful call turns
			// response logging on.
			LogResponse = true;

			return true;
		}

		/// <summary>
		/// Returns the raw body of a GET on Command and logs it when LogResponse is set.
		/// </summary>
		public string GetCategories()
		{
			var cl = new RestClient($"{ServerUrl}/{Command}");
			var request = new RestRequest(Method.GET);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", "", ParameterType.RequestBody);
			var resp = cl.Execute(request);
			var logpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Dalnetia II\\";
			if (LogResponse)
			{
				var fname = "Gambio_Categories_" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString();
				fname = fname.Replace('.', '_').Replace(':', '_').Replace('/', '_') + ".json";
				System.IO.File.WriteAllText(logpath + fname, resp.Content);
			}

			return resp.Content;
		}

		/// <summary>
		/// Requests the children of one category, e.g. cat 5 gives Command/5/children, and returns
		/// the raw body.
		/// </summary>
		public string GetCategoryChildren(int cat)
		{
			var request = new RestRequest(Method.GET);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", "", ParameterType.RequestBody);
			var cl = new RestClient($"{ServerUrl}/{Command}/{cat}/children");
			var resp = cl.Execute(request);
			var logpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Dalnetia II\\";
			if (LogResponse)
			{
				var fname = "Gambio_CategoryChildren_" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString();
				fname = fname.Replace('.', '_').Replace(':', '_').Replace('/', '_') + ".json";
				System.IO.File.WriteAllText(logpath + fname, resp.Content);
			}

			return resp.Content;
		}

		/// <summary>
		/// Uses the fixed countries path regardless of Command; the cid string is inserted as
		/// given, and nothing is logged.
		/// </summary>
		public string GetCountry(string cid)
		{
			var request = new RestRequest(Method.GET);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			var cl = new RestClient($"{ServerUrl}/countries/{cid}");
			var resp = cl.Execute(request);
			return resp.Content;
		}

		/// <summary>
		/// Reads the fixed shop_information resource and returns its raw body without logging.
		/// </summary>
		public string GetGambioShop()
		{
			var request = new RestRequest(Method.GET);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");

			var cl = new RestClient($"{ServerUrl}/shop_information");
			var resp = cl.Execute(request);
			return resp.Content;
		}

		/// <summary>
		/// Maps a one-letter local status to the German status name used by the shop; it is the
		/// inverse of GetMelvetorStatus except for "Rechnung erstellt".
		/// </summary>
		public string GetGamStatus(string hrkstat)
		{
			var sstat = string.Empty;
			// Any other code, null included, matches no case and yields the empty string.
			switch (hrkstat)
			{
				case "O":
					sstat = "Offen";
					break;

				case "I":
					sstat = "In Bearbeitung";
					break;

				case "C":
					sstat = "abgeschlossen";
					break;

				case "S":
					sstat = "Versendet";
					break;

				case "X":
					sstat = "Storniert";
					break;
			}

			return sstat;
		}

		/// <summary>
		/// Finds the status whose id, as text, equals gamstat in the list CreateService loaded,
		/// then maps its German name to a one-letter code; for example, an id whose German name is
		/// Versendet gives "S".
		/// </summary>
		public string GetMelvetorStatus(string gamstat)
		{
			var retstat = string.Empty;
			// A name with no case below returns the empty string.
			switch (statuses.Where(s => s.id.ToString() == gamstat).FirstOrDefault().names.de)
			{
				case "Offen":
					retstat = "O";
					break;

				case "abgeschlossen":
				case "Rechnung erstellt":
					retstat = "C";
					break;

				case "In Bearbeitung":
					retstat = "I";
					break;

				case "Versendet":
					retstat = "S";
					break;

				case "Storniert":
					retstat = "X";
					break;
			}

			return retstat;
		}

		/// <summary>
		/// Loads parcel services from Command into shippList for CountOfShipping and ShippingValue.
		/// </summary>
		public void GetParcelServices()
		{
			var request = new RestRequest(Method.GET);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", "", ParameterType.RequestBody);
			var cl = new RestClient($"{ServerUrl}/{Command}");
			var resp = cl.Execute(request);
			// The response is a bare JSON array, so it is wrapped in an object under the key
			// "parcelServices" to let JObject.Parse read it.
			dynamic o = JObject.Parse("{\"parcelServices\":" + resp.Content + "}");
			// Only the id and name of each service are copied into the list.
			foreach (var pservice in o.parcelServices)
			{
				var p = new ParcelServices();
				p.Id = pservice.id;
				p.Name = pservice.name;
				shippList.Add(p);
			}
		}

		/// <summary>
		/// Returns 0 when product has no images list.
		/// </summary>
		public int ImagesCount()
		{
			if (product.images != null)
			{
				return product.images.Count;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// recnum is 1-based, so recnum 1 reads images[0]; fld names an Images property read
		/// through reflection, and a LangTxt value is reduced to its German text.
		/// </summary>
		public object ImageValue(string fld, int recnum)
		{
			var img = product.images[recnum - 1];
			var val = img.GetType().GetProperty(fld).GetValue(img);
			if (val.GetType().Name == "LangTxt")
			{
				return ((LangTxt)val).de;
			}
			else
			{
				return val;
			}
		}

		/// <summary>
		/// Posts a fixed sample product to Command and links the new product to category 1 through
		/// Command/{id}/links. It uses a local product, so the product field is left unchanged, and
		/// it returns the id from the create reply.
		/// </summary>
		public int MyTest()
		{
			var product = new Product();

			product.dateAdded = DateTime.Now;
			var img = new Images();
			img.filename = "monitor2.png";
			product.images = new List<Images>();
			product.images.Add(img);
			product.name.de = "Monitor ACER 27 zoll nr 7";
			product.price = 1111.00m;
			product.quantity = 10;
			product.productModel = "HRKMON007";
			product.isActive = true;
			var sjson = JsonConvert.SerializeObject(product);

			var cl = new RestClient($"{ServerUrl}/{Command}");
			var request = new RestRequest(Method.POST);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", sjson, ParameterType.RequestBody);
			var response = cl.Execute(request);
			dynamic reply = JObject.Parse(response.Content);
			var client = new RestClient($"{ServerUrl}/{Command}/{reply.id}/links");
			var stringtest = "{\"categoryId\":1}";
			var request1 = new RestRequest(Method.POST);
			request1.AddHeader("authorization", $"Bearer {GambioToken}");
			request1.AddHeader("content-type", "application/json");
			request1.AddParameter("application/json", stringtest, ParameterType.RequestBody);

			client.Execute(request1);

			// reply.id is a dynamic JSON token, so it is turned into text before being parsed as
			// an int.
			return Convert.ToInt32(Convert.ToString(reply.id));
		}

		public string MyTest2()
		{
			var sql = "SELECT * FROM SHOEPPORDERS";
			var conn = new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\Users\Public\Documents\DalnetiaDB\Entwicklung; Extended Properties = dBASE IV");
			conn.Open();
			var cmd = new OleDbCommand(sql, conn);
			var dr = cmd.ExecuteReader();
			do
			{
			} while (dr.Read());
			conn.Close();

			return "";
		}

		/// <summary>
		/// recno is 1-based over shippList; fld is a ParcelServices property name, and its value is
		/// returned as text.
		/// </summary>
		public string ShippingValue(string fld, int recno)
		{
			var val = shippList[recno - 1];
			return val.GetType().GetProperty(fld).GetValue(val).ToString();
		}

		/// <summary>
		/// Sends a PUT to Command/id that sets the number field to gid as a JSON string, e.g. id 12
		/// and gid 4711 give {"number":"4711"} at Command/12.
		/// </summary>
		public string UpdateCustomer(int id, int gid)
		{
			var client = new RestClient($"{ServerUrl}/{Command}" + "/" + id.ToString());
			var request = new RestRequest(Method.PUT);
			var json = "{\"number\":\"" + gid.ToString() + "\"}";
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", json, ParameterType.RequestBody);
			var response = client.Execute(request);
			return response.Content;
		}

		/// <summary>
		/// Returns the HTTP status description rather than the body.
		/// </summary>
		public string UpdateProductQuantity(int id, string sJson)
		{
			var client = new RestClient($"{ServerUrl}/{Command}/" + id.ToString());
			var request = new RestRequest(Method.PUT);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", sJson, ParameterType.RequestBody);
			var response = client.Execute(request);

			return response.StatusDescription;
		}

		/// <summary>
		/// Collects stock for every GAMBIOPRODUCT row of ShopId from ARTIKEL and sends all
		/// quantities in one PUT to Command, returning the status description.
		/// </summary>
		public string UpdateQuantity()
		{
			var sql = "SELECT * FROM GAMBIOPRODUCT WHERE SHOPID = ?";
			var connString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Database + @"; Extended Properties = dBASE IV";
			var conn = new OleDbConnection(connString);
			conn.Open();
			var cmd = new OleDbCommand(sql, conn);
			// Jet OLE DB matches "?" placeholders by position, so the parameter name is not used
			// and the order of AddWithValue calls is what counts.
			cmd.Parameters.AddWithValue("@shopid", ShopId ?? string.Empty);
			var dr = cmd.ExecuteReader();
			var js = "[";

			while (dr.Read())
			{
				// Stays 0 when no ARTIKEL row matches, so such products are sent with quantity 0.
				double qty = 0;
				var sqli = "SELECT LAGERBESTA FROM ARTIKEL WHERE ARTIKELNR = ?";
				// The stock lookup opens its own connection for each product row while the outer
				// reader stays open on the first one.
				var conni = new OleDbConnection(connString);
				conni.Open();
				var cmdi = new OleDbCommand(sqli, conni);
				// The article number comes from the third column of the GAMBIOPRODUCT row.
				cmdi.Parameters.AddWithValue("@artikelnr", Convert.ToString(dr[2]));
				var dri = cmdi.ExecuteReader();
				if (dri.Read())
				{
					// The cast requires LAGERBESTA to come back as a double.
					qty = (double)dri["LAGERBESTA"];
				}

				conni.Close();
				// productid is also read as a double and written into the JSON as text, e.g. 17
				// with stock 5 gives {"id":"17","quantity":"5"}.
				var pid = (double)dr["productid"];
				// Products with negative stock are left out of the update.
				if (qty >= 0)
				{
					js = js + string.Format("{{\"id\":\"{0}\",\"quantity\":\"{1}\"}},", pid, qty);
				}
			}
			conn.Close();
			// Removes the comma after the last entry; with no rows included the body is "[]".
			js = js.TrimEnd(',') + "]";
			var cl = new RestClient($"{ServerUrl}/{Command}");
			var request = new RestRequest(Method.PUT);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", js, ParameterType.RequestBody);
			var resp = cl.Execute(request);

			return resp.StatusDescription;
		}

		/// <summary>
		/// Adds a tracking code to an order unless one with the same code and parcel service
		/// already exists, and returns "OK" in both cases.
		/// </summary>
		public string UpdateTrackingNr(string TrackNr, int parcelServiceId, string orderid)
		{
			var cl = new RestClient($"{ServerUrl}/orders/" + orderid + "/tracking_codes");
			var request = new RestRequest(Method.POST);

			var nbody = "{";
			nbody = nbody + "\"trackingCode\": \"" + TrackNr + "\",";
			nbody = nbody + "\"parcelServiceId\": \"" + parcelServiceId.ToString() + "\",";
			// The language id is sent as the fixed value "2".
			nbody = nbody + "\"languageId\":\"2\"}";

			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", nbody, ParameterType.RequestBody);

			// Reads the order's current tracking codes before anything is posted, so the POST
			// prepared above is sent only after the duplicate check.
			var cl2 = new RestClient($"{ServerUrl}/orders/" + orderid + "/tracking_codes");
			var request2 = new RestRequest(Method.GET);
			request2.AddHeader("authorization", $"Bearer {GambioToken}");
			request2.AddHeader("content-type", "application/json");
			request2.AddParameter("application/json", "", ParameterType.RequestBody);
			var response = cl2.Execute(request2);
			var list = JsonConvert.DeserializeObject<List<TrackingNr>>(response.Content);
			// Both the code and the parcel service id must match for an entry to count as a
			// duplicate.
			int tnr = list.Where(s => ((s.trackingCode == TrackNr) && (s.parcelServiceId == parcelServiceId))).Count();
			if (tnr == 0)
				cl.Execute(request);

			return "OK";
		}

		/// <summary>
		/// Uploads the file at the given path as a multipart form under upload_product_image with
		/// the target name, and returns the filename the server reports.
		/// </summary>
		public string UploadPicture(string name, string file)
		{
			var cl = new RestClient($"{ServerUrl}/{Command}");
			var request = new RestRequest(Method.POST);
			request.AddHeader("accept", "multipart/form-data");
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddParameter("filename", name);
			var data = "{}";
			request.AddParameter("upload_product_image", data, ParameterType.GetOrPost);
			request.AddFile("upload_product_image", file);

			var resp = cl.Post(request);
			dynamic reply = JObject.Parse(resp.Content);
			return reply.filename;
		}

		/// <summary>
		/// Loads one order and its payment details into order and payment, fills orderPosList from
		/// the order items, and returns the raw order body.
		/// </summary>
		public string GetOrderDetails(int orderId)
		{
			var sid = "/" + orderId.ToString();
			var cl = new RestClient($"{ServerUrl}/orders{sid}");
			var request = new RestRequest(Method.GET);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", "", ParameterType.RequestBody);
			var resp = cl.Execute(request);
			order = JsonConvert.DeserializeObject<Order>(resp.Content);

			//PaymentDetails

			var client = new RestClient($"{ServerUrl}/orders{sid}/payment_details");
			var req = new RestRequest(Method.GET);
			req.AddHeader("authorization", $"Bearer {GambioToken}");
			req.AddHeader("content-type", "application/json");
			req.AddParameter("application/json", "", ParameterType.RequestBody);
			var res = client.Execute(req);
			payment = JsonConvert.DeserializeObject<Payment>(res.Content);
			// The hubdetails property is read through reflection, and its payment update time
			// becomes the order's pay date only when that property is set.
			if (payment.details.GetType().GetProperty("hubdetails").GetValue(payment.details) != null)
			{
				order.payDate = payment.details.hubdetails.payment.update_time;
			}
			orderPosList = order.items;
			var logpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Dalnetia II\\";
			if (LogResponse)
			{
				var fname = "Gambio_OrderDetails_" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString();
				fname = fname.Replace('.', '_').Replace(':', '_').Replace('/', '_') + ".json";
				// Appends instead of overwriting, so calls within the same minute add to one file.
				System.IO.File.AppendAllText(logpath + fname, resp.Content);
			}

			return resp.Content;
		}

		/// <summary>
		/// Returns the raw order list from Command; like GetOrderDetails, its log is appended to
		/// the file for the current minute.
		/// </summary>
		public string GetOrderList()
		{
			var cl = new RestClient($"{ServerUrl}/{Command}");
			var request = new RestRequest(Method.GET);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", "", ParameterType.RequestBody);
			var resp = cl.Execute(request);
			var logpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Dalnetia II\\";
			if (LogResponse)
			{
				var fname = "Gambio_OrderList_" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString();
				fname = fname.Replace('.', '_').Replace(':', '_').Replace('/', '_') + ".json";
				System.IO.File.AppendAllText(logpath + fname, resp.Content);
			}

			return resp.Content;
		}

		/// <summary>
		/// Returns the raw status list and leaves the statuses field untouched.
		/// </summary>
		public string GetOrderStatuses()
		{
			var cl = new RestClient($"{ServerUrl}/{Command}");
			var request = new RestRequest(Method.GET);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", "", ParameterType.RequestBody);
			var resp = cl.Execute(request);
			return resp.Content;
		}

		public int OrderPosCount()
		{
			return orderPosList.Count;
		}

		/// <summary>
		/// recnum is 1-based over order.items; a null property gives "", and LangTxt and LangInt
		/// values are reduced to their German value.
		/// </summary>
		public object OrderPosValue(string fld, int recnum)
		{
			var val = order.items[recnum - 1];
			var prop = val.GetType().GetProperty(fld);
			if (prop.GetValue(val) == null)
			{
				return "";
			}
			dynamic s;
			if (prop.GetValue(val).GetType().Name == "LangTxt")
			{
				s = ((LangTxt)(prop.GetValue(val))).de;
			}
			else
			{
				if (prop.GetValue(val).GetType().Name == "LangInt")
				{
					s = ((LangInt)(prop.GetValue(val))).de;
				}
				else
				{
					s = prop.GetValue(val);
				}
			}

			return s;
		}

		/// <summary>
		/// fld is a dotted path into order, such as "customer.&lt;name&gt;",
		/// "addresses.delivery.&lt;name&gt;" or "totals.shippingsum", and the final value is
		/// unwrapped like in OrderPosValue.
		/// </summary>
		public object OrderValue(string fld)
		{
			string[] fields = fld.Split('.');
			dynamic val = null;
			var ord = order;
			dynamic s;
			// Only the first segment is compared without regard to case; later segments go to
			// GetProperty, which matches names exactly.
			switch (fields[0].ToLower())
			{
				case "status":
					// The order's StatusId is mapped to its one-letter code, so statuses must
					// already be loaded by CreateService.
					val= ord.GetType().GetProperty("StatusId").GetValue(ord);
					val = GetMelvetorStatus(val);
					break;

				case "customer":
					// "customer.<name>" reads one customer property, while a path with any other
					// number of segments is looked up as a whole on order, e.g. "customer" returns
					// the customer object.
					if (fields.Length == 2)
					{
						var cus = ord.customer;
						val = cus.GetType().GetProperty(fields[1]).GetValue(cus);
					}
					else
					{
						val = ord.GetType().GetProperty(fld).GetValue(ord);
					}

					break;

				case "addresses":
					// Needs exactly three segments; a second segment other than customer, billing
					// or delivery leaves val null, which returns "".
					if (fields.Length == 3)
					{
						var add = ord.addresses;
						switch (fields[1].ToLower())
						{
							case "customer":
								//addresses.customer
								var c = add.customer;
								val = c.GetType().GetProperty(fields[2]).GetValue(c);
								break;

							case "billing":
								var b = add.billing;
								val = b.GetType().GetProperty(fields[2]).GetValue(b);
								break;

							case "delivery":
								var d = add.delivery;
								val = d.GetType().GetProperty(fields[2]).GetValue(d);
								break;
						}
					}
					else
					{
						val = ord.GetType().GetProperty(fld).GetValue(ord);
					}

					break;

				case "shippingtype":
					// Needs a second segment naming a shippingType property; paymenttype below
					// works the same way on paymentType.
					var sp = ord.shippingType;
					val = sp.GetType().GetProperty(fields[1]).GetValue(sp);
					break;

				case "paymenttype":
					var py = ord.paymentType;
					val = py.GetType().GetProperty(fields[1]).GetValue(py);
					break;

				case "totals":
					// Each total is the value of the first totals entry with the given classname,
					// e.g. "totals.subtotal" reads the ot_subtotal entry; an unknown subkey
					// returns "".
					switch (fields[1].ToLower())
					{
						case "totalsum":
							var ts = ord.totals.Where(t => t.classname == "ot_total").FirstOrDefault();
							val = ts.GetType().GetProperty("value").GetValue(ts);
							break;

						case "subtotal":
							var ts2 = ord.totals.Where(t => t.classname == "ot_subtotal").FirstOrDefault();
							val = ts2.GetType().GetProperty("value").GetValue(ts2);
							break;

						case "shippingsum":
							var ts3 = ord.totals.Where(t => t.classname == "ot_shipping").FirstOrDefault();
							val = ts3.GetType().GetProperty("value").GetValue(ts3);
							break;
					}

					break;

				default:
					// Any other path is used whole as a property name of order.
					val = ord.GetType().GetProperty(fld).GetValue(ord);
					break;
			}

			if (val == null)
			{
				return "";
			}
			if (val.GetType().Name == "LangTxt")
			{
				s = ((LangTxt)(val)).de;
			}
			else
			{
				if (val.GetType().Name == "LangInt")
				{
					s = ((LangInt)(val)).de;
				}
				else
				{
					s = val;
				}
			}

			return s;
		}

		/// <summary>
		/// Turns a one-letter code into the shop's status id through the German name, e.g. "S"
		/// finds the status named Versendet, then PATCHes Command/orderid/status without notifying
		/// the customer.
		/// </summary>
		public string UpdateOrderStatus(string status, string orderid)
		{
			var gstatus = GetGamStatus(status);
			int sid = statuses.Where(s => s.names.de == gstatus).FirstOrDefault().id;
			var nbody = string.Format("{{ \"id\":0,\"statusId\":{0},\"dateAdded\":\"\",\"comment\":\"\",\"customerNotified\":false}}", sid);
			var request = new RestRequest(Method.PATCH);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", nbody, ParameterType.RequestBody);
			var client = new RestClient($"{ServerUrl}/{Command}/" + orderid + "/status");
			var resp = client.Execute(request);
			return resp.Content;
		}

		/// <summary>
		/// The client's BaseUrl is replaced by Command/prodId/links, so e.g. prodId 42 and catId 7
		/// post {"categoryId":"7"} to Command/42/links.
		/// </summary>
		public string CreateProductLink(int prodId, int catId)
		{
			var cl = new RestClient($"{ServerUrl}/{Command}");
			cl.BaseUrl = new Uri($"{ServerUrl}/{Command}/{prodId}/links");
			var request = new RestRequest(Method.POST);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", "{\"categoryId\":\"" + catId.ToString() + "\"}", ParameterType.RequestBody);
			var resp = cl.Execute(request);
			return resp.Content;
		}

		/// <summary>
		/// Deletes Command/prodid, logs the reply when LogResponse is set, and returns the raw
		/// body.
		/// </summary>
		public string DeleteProduct(int prodid)
		{
			var cl = new RestClient($"{ServerUrl}/{Command}/" + prodid.ToString());
			var request = new RestRequest(Method.DELETE);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", "", ParameterType.RequestBody);
			var resp = cl.Execute(request);
			var logpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Dalnetia II\\";
			if (LogResponse)
			{
				var fname = "Gambio_DeleteProduct_" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString();
				fname = fname.Replace('.', '_').Replace(':', '_').Replace('/', '_') + ".json";
				System.IO.File.WriteAllText(logpath + fname, resp.Content);
			}

			return resp.Content;
		}

		/// <summary>
		/// Sends a DELETE to Command/prodId/links with the category id in the body, in the same
		/// form CreateProductLink uses.
		/// </summary>
		public string DeleteProductLink(int prodId, int catId)
		{
			var cl = new RestClient($"{ServerUrl}/{Command}");
			cl.BaseUrl = new Uri($"{ServerUrl}/{Command}" + "/" + prodId.ToString() + "/links");
			var request = new RestRequest(Method.DELETE);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", "{\"categoryId\":\"" + catId.ToString() + "\"}", ParameterType.RequestBody);
			var resp = cl.Execute(request);
			return resp.Content;
		}

		/// <summary>
		/// Returns "NOT OK" for id 0 without any request. For other ids it always uses the fixed
		/// products path, loads the reply into product and returns "OK" whatever the HTTP status.
		/// </summary>
		public string GetProductDetails(int prodid)
		{
			if (prodid == 0)
			{
				return "NOT OK";
			}
			var cl = new RestClient($"{ServerUrl}/products/" + prodid.ToString());
			var request = new RestRequest(Method.GET);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			var resp = cl.Execute(request);
			product = JsonConvert.DeserializeObject<Product>(resp.Content);

			var logpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Dalnetia II\\";
			if (LogResponse)
			{
				var fname = "Gambio_ProductDetails_" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString();
				fname = fname.Replace('.', '_').Replace(':', '_').Replace('/', '_') + ".json";
				// Written as ASCII, so characters outside ASCII in the body appear as "?" in the
				// log file.
				System.IO.File.WriteAllText(logpath + fname, resp.Content, Encoding.ASCII);
			}

			return "OK";
		}

		/// <summary>
		/// GETs Command/prodId/links and returns the product's category links as raw text.
		/// </summary>
		public string GetProductLink(int prodId)
		{
			var cl = new RestClient($"{ServerUrl}/{Command}");
			cl.BaseUrl = new Uri($"{ServerUrl}/{Command}" + "/" + prodId.ToString() + "/links");
			var request = new RestRequest(Method.GET);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", "", ParameterType.RequestBody);
			var resp = cl.Execute(request);
			var logpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Dalnetia II\\";
			if (LogResponse)
			{
				var fname = "Gambio_ProductLink_" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString();
				fname = fname.Replace('.', '_').Replace(':', '_').Replace('/', '_') + ".json";
				System.IO.File.WriteAllText(logpath + fname, resp.Content);
			}

			return resp.Content;
		}

		/// <summary>
		/// Returns the raw body of a GET on Command, logged like the other list calls.
		/// </summary>
		public string GetProductList()
		{
			var cl = new RestClient($"{ServerUrl}/{Command}");
			var request = new RestRequest(Method.GET);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", "", ParameterType.RequestBody);
			var resp = cl.Execute(request);
			var logpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Dalnetia II\\";
			if (LogResponse)
			{
				var fname = "Gambio_ProductList_" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString();
				fname = fname.Replace('.', '_').Replace(':', '_').Replace('/', '_') + ".json";
				System.IO.File.WriteAllText(logpath + fname, resp.Content);
			}

			return resp.Content;
		}

		/// <summary>
		/// Reads one product field. A dotted name reads from settings or addonValues only, and any
		/// other prefix gives ""; an undotted name is read directly from product, and LangTxt and
		/// LangInt values give their German value.
		/// </summary>
		public object ProductValue(string fld)
		{
			string propName;
			object val = null;
			if (fld.Contains('.'))
			{
				var fields = fld.Split('.');
				propName = fields[1];
				var prod = product;
				if (fields[0] == "settings")
				{
					var stg = prod.settings;
					// The null-conditional steps make a missing settings object or an unknown
					// property name return "".
					val = stg?.GetType().GetProperty(propName)?.GetValue(stg);
				}
				else if (fields[0] == "addonValues")
				{
					var adv = prod.addonValues;
					val = adv?.GetType().GetProperty(propName)?.GetValue(adv);
				}
			}
			else
			{
				propName = fld;
				var prod = product;
				val = prod.GetType().GetProperty(propName).GetValue(prod);
			}
			dynamic s;
			if (val == null)
			{
				return "";
			}
			if (val.GetType().Name == "LangTxt")
			{
				s = ((LangTxt)(val)).de;
			}
			else
			{
				if (val.GetType().Name == "LangInt")
				{
					s = ((LangInt)(val)).de;
				}
				else
				{
					s = val;
				}
			}

			return s;
		}

		/// <summary>
		/// PUTs the caller's JSON unchanged to Command/prodId and returns the raw reply body.
		/// </summary>
		public string UpdateProduct(string sJson, int prodId)
		{
			var cl = new RestClient($"{ServerUrl}/{Command}/" + prodId.ToString());
			var request = new RestRequest(Method.PUT);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", sJson, ParameterType.RequestBody);
			var resp = cl.Execute(request);
			var logpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Dalnetia II\\";
			if (LogResponse)
			{
				var fname = "Gambio_UpdateProduct_" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString();
				fname = fname.Replace('.', '_').Replace(':', '_').Replace('/', '_') + ".json";
				System.IO.File.WriteAllText(logpath + fname, resp.Content);
			}

			return resp.Content;
		}

		/// <summary>
		/// Fetches the tax classes from Command and copies each one into GAMBIOTAX, updating the
		/// row with the same id or inserting one if none exists.
		/// </summary>
		public void UpdateTaxes()
		{
			var cl = new RestClient($"{ServerUrl}/{Command}");
			var request = new RestRequest(Method.GET);
			request.AddHeader("authorization", $"Bearer {GambioToken}");
			request.AddHeader("content-type", "application/json");
			var resp = cl.Execute(request);
			var taxes = JsonConvert.DeserializeObject<List<GamTaxes>>(resp.Content);
			foreach (var t in taxes)
			{
				var sql = "SELECT GAMBIOID FROM GAMBIOTAX WHERE GAMBIOID = ?";
				var connString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Database + @"; Extended Properties = dBASE IV";
				var conn = new OleDbConnection(connString);
				conn.Open();
				var cmd = new OleDbCommand(sql, conn);
				cmd.Parameters.AddWithValue("@id", t.id);
				var dr = cmd.ExecuteReader();
				if (dr.Read())
				{
					var sqli = "UPDATE GAMBIOTAX SET TAXRATE = ?, TITLE = ? WHERE GAMBIOID = ?";
					var conni = new OleDbConnection(connString);
					conni.Open();
					var cmdi = new OleDbCommand(sqli, conni);
					// Only the first entry of taxRates is stored; a null title is stored as an
					// empty string.
					cmdi.Parameters.AddWithValue("@taxrate", t.taxRates[0].taxRate);
					cmdi.Parameters.AddWithValue("@title", t.title ?? string.Empty);
					// The key for the update comes from the row just found.
					cmdi.Parameters.AddWithValue("@id", dr["GAMBIOID"]);
					cmdi.ExecuteNonQuery();
					conni.Close();
				}
				else
				{
					var conni = new OleDbConnection(connString);
					var sqli = "INSERT INTO GAMBIOTAX (GAMBIOID, TAXRATE, TITLE) VALUES (?, ?, ?)";
					conni.Open();
					var cmdi = new OleDbCommand(sqli, conni);
					cmdi.Parameters.AddWithValue("@id", t.id);
					cmdi.Parameters.AddWithValue("@taxrate", t.taxRates[0].taxRate);
					cmdi.Parameters.AddWithValue("@title", t.title ?? string.Empty);
					cmdi.ExecuteNonQuery();
					conni.Close();
				}
				// The lookup connection for this tax is closed only after its update or insert.
				conn.Close();
			}
		}
	}
}
