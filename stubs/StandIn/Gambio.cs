// Stand-in for the Gambio shop REST API v2: the collections of shop.json in the data folder (orders, products,
// categories, parcel services, countries, customers, tax classes, order statuses, shop information), kept in
// memory and changed by the requests. Sub-resources live in their order or product (payment_details,
// tracking_codes, links); categories/{id}/children are the categories whose parentId is id. Bearer token checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    public class GambioService : Service
    {
        private JObject shop;
        /// <summary>Uploaded product images by the file name the shop stored them under.</summary>
        public readonly Dictionary<string, byte[]> Images = new Dictionary<string, byte[]>();

        public JObject Shop => shop ?? (shop = JObject.Parse(File.ReadAllText(Path.Combine(Data, "shop.json"))));

        public JObject Find(string collection, string id)
        {
            return Shop[collection]?.Children<JObject>().FirstOrDefault(o => (string)o["id"] == id);
        }

        private static void Json(HttpListenerContext ctx, int status, JToken json)
        {
            Reply(ctx, status, "application/json", json.ToString(Formatting.None));
        }

        private static void Error(HttpListenerContext ctx, int status, string message)
        {
            Json(ctx, status, new JObject { ["code"] = status, ["status"] = "error", ["message"] = message });
        }

        public override void Handle(HttpListenerContext ctx, string path, byte[] body)
        {
            if (ctx.Request.Headers["Authorization"] != "Bearer " + (string)Shop["token"])
            {
                Error(ctx, 401, "Invalid Credentials");
                return;
            }
            var part = path.Split('/');
            var method = ctx.Request.HttpMethod;
            var text = Encoding.UTF8.GetString(body);
            if (part[0] == "product_images" && method == "POST")
            {
                Upload(ctx, body);
                return;
            }
            if (!(Shop[part[0]] is JToken collection))
            {
                Error(ctx, 404, "Unknown resource " + part[0]);
                return;
            }
            if (collection is JObject single)
            {
                Json(ctx, 200, single);
                return;
            }
            var list = (JArray)collection;
            if (part.Length == 1)
            {
                switch (method)
                {
                    case "GET":
                        // The whole collection is returned, and the query string is ignored,
                        // whereas the Gambio API accepts parameters for searching, sorting,
                        // choosing fields and paging.
                        Json(ctx, 200, list);
                        return;
                    case "POST":
                        var created = JObject.Parse(text);
                        created["id"] = list.Select(o => (int)o["id"]).DefaultIfEmpty(0).Max() + 1;
                        list.Add(created);
                        Json(ctx, 201, created);
                        return;
                    case "PUT":
                        foreach (JObject change in JArray.Parse(text))
                        {
                            var target = Find(part[0], (string)change["id"]);
                            if (target == null) { Error(ctx, 404, "Unknown id " + change["id"]); return; }
                            Merge(target, change);
                        }
                        Json(ctx, 200, new JObject { ["code"] = 200, ["status"] = "success" });
                        return;
                }
            }
            var item = Find(part[0], part[1]);
            if (item == null)
            {
                Error(ctx, 404, "Record " + part[1] + " of " + part[0] + " not found");
                return;
            }
            if (part.Length == 2)
            {
                switch (method)
                {
                    case "GET":
                        Json(ctx, 200, item);
                        return;
                    case "PUT":
                        Merge(item, JObject.Parse(text));
                        Json(ctx, 200, item);
                        return;
                    case "DELETE":
                        item.Remove();
                        Json(ctx, 200, new JObject { ["code"] = 200, ["status"] = "success", ["action"] = "delete", ["resource"] = part[0], ["id"] = int.Parse(part[1]) });
                        return;
                }
            }
            else if (part[2] == "children")
            {
                Json(ctx, 200, new JArray(list.Where(c => (string)c["parentId"] == part[1])));
                return;
            }
            else if (part[2] == "status" && method == "PATCH")
            {
                var status = JObject.Parse(text);
                item["statusId"] = status["statusId"];
                Json(ctx, 200, status);
                return;
            }
            else if (method == "GET")
            {
                Json(ctx, 200, item[part[2]] ?? new JArray());
                return;
            }
            else
            {
                if (item[part[2]] == null) item[part[2]] = new JArray();
                var sub = (JArray)item[part[2]];
                var entry = JObject.Parse(text);
                if (part[2] == "links")
                {
                    // links: the product's category ids
                    var category = (int)entry["categoryId"];
                    if (method == "DELETE") sub.Where(c => (int)c == category).ToList().ForEach(c => c.Remove());
                    else if (!sub.Any(c => (int)c == category)) sub.Add(category);
                    Json(ctx, method == "DELETE" ? 200 : 201, sub);
                    return;
                }
                entry["id"] = sub.Select(o => (int)o["id"]).DefaultIfEmpty(0).Max() + 1;
                sub.Add(entry);
                Json(ctx, 201, entry);
                return;
            }
            Error(ctx, 405, method + " not allowed on " + path);
        }

        private static void Merge(JObject target, JObject change)
        {
            target.Merge(change, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
        }

        /// <summary>multipart/form-data with the field filename and the file upload_product_image.</summary>
        private void Upload(HttpListenerContext ctx, byte[] body)
        {
            var parts = Multipart(ctx, body).ToList();
            var name = parts.Where(p => p.Key.Contains("name=\"filename\"")).Select(p => Encoding.UTF8.GetString(p.Value)).FirstOrDefault();
            var file = parts.Where(p => p.Key.Contains("name=\"upload_product_image\"") && p.Key.Contains("filename=")).Select(p => p.Value).FirstOrDefault();
            if (name == null || file == null)
            {
                Error(ctx, 400, "filename and upload_product_image are required");
                return;
            }
            var stored = name;
            for (int i = 1; Images.ContainsKey(stored); i++)
                stored = Path.GetFileNameWithoutExtension(name) + "_" + i + Path.GetExtension(name);
            Images[stored] = file;
            Json(ctx, 201, new JObject { ["code"] = 201, ["status"] = "success", ["action"] = "upload", ["filename"] = stored });
        }
    }
}
