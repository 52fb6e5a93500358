// Replacement for the BigCommerce store API, for runs and tests on this machine: the v2 and v3
// calls that the connector makes, on HttpListener at 127.0.0.1. The store is held in memory,
// loaded from JSON in the API's own shape (arrays products, variants, orders, order_products);
// what a PUT changes, later GETs see.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BigCommerceApi
{
    public class StoreApiServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _storePath;
        private readonly string _token;

        public StoreApiServer(int port, string storeHash, string token, JObject store)
        {
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            _storePath = "/stores/" + storeHash + "/";
            _token = token;
            Store = store;
        }

        public JObject Store { get; private set; }

        /// <summary>
        /// Starts answering calls, one at a time, on a background thread.
        /// </summary>
        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        /// <summary>
        /// mono BigCommerceApi.exe PORT STOREHASH TOKEN DATA.json
        /// </summary>
        public static void Main(string[] args)
        {
            new StoreApiServer(int.Parse(args[0]), args[1], args[2], JObject.Parse(File.ReadAllText(args[3]))).Start();
            Console.WriteLine("Store API on http://127.0.0.1:{0}/stores/{1}/", args[0], args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return; // The listener was closed.
                }

                JToken answer;
                try
                {
                    answer = Answer(context.Request);
                    context.Response.StatusCode = answer == null ? 204 : 200;
                }
                catch (ApiException ex)
                {
                    // The API's error shape: a list of {status, message}.
                    context.Response.StatusCode = ex.Status;
                    answer = new JArray(new JObject { ["status"] = ex.Status, ["message"] = ex.Message });
                }

                if (answer != null)
                {
                    byte[] body = Encoding.UTF8.GetBytes(answer.ToString());
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
        }

        /// <summary>
        /// The answer to one call; null for 204 No Content.
        /// </summary>
        private JToken Answer(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath;
            if (!path.StartsWith(_storePath))
                throw new ApiException(404, "Store not found.");
            if (request.Headers["X-Auth-Token"] != _token)
                throw new ApiException(401, "The X-Auth-Token is missing or not valid.");

            // Numeric segments are the ids in the path; the route is the path with them as {id}.
            const string ID = @"(?<=/)\d+(?=/|$)";
            string resource = path.Substring(_storePath.Length);
            int[] ids = Regex.Matches(resource, ID).Cast<Match>().Select(match => int.Parse(match.Value)).ToArray();
            var query = request.QueryString;

            switch (request.HttpMethod + " " + Regex.Replace(resource, ID, "{id}"))
            {
                // This GET and both PUTs answer with the bare object in this stub, while the real
                // v3 API wraps a single item under data with a meta object.
                case "GET v3/catalog/products/{id}":
                    return Find("products", "Product", product => (int)product["id"] == ids[0]);
                case "GET v3/catalog/products":
                    // Only the sku:in filter is read and the answer is always page 1 of 50, so a
                    // call without sku:in gets no products; the real API lists all products and
                    // honours page and limit.
                    return Page(Store["products"].Where(product => (query["sku:in"] ?? "").Split(',').Contains((string)product["sku"])), 1, 50);
                case "PUT v3/catalog/products/{id}":
                    return Merge(Find("products", "Product", product => (int)product["id"] == ids[0]), request);
                case "GET v3/catalog/variants":
                    return Page(Store["variants"], int.Parse(query["page"] ?? "1"), int.Parse(query["limit"] ?? "50"));
                case "PUT v3/catalog/products/{id}/variants/{id}":
                    return Merge(Find("variants", "Variant", variant => (int)variant["product_id"] == ids[0] && (int)variant["id"] == ids[1]), request);
                case "GET v2/orders":
                    var orders = Store["orders"]
                        .Where(order => query["status_id"] == null || (string)order["status_id"] == query["status_id"])
                        .Where(order => query["min_id"] == null || (int)order["id"] >= int.Parse(query["min_id"]))
                        .OrderBy(order => (int)order["id"])
                        .Take(query["limit"] == null ? int.MaxValue : int.Parse(query["limit"]))
                        .ToList();
                    return orders.Count == 0 ? null : new JArray(orders);
                case "GET v2/orders/{id}/products":
                    Find("orders", "Order", order => (int)order["id"] == ids[0]);
                    return new JArray(Store["order_products"].Where(line => (int)line["order_id"] == ids[0]));
                case "PUT v2/orders/{id}":
                    JObject found = Find("orders", "Order", order => (int)order["id"] == ids[0]);
                    // Only status_id is taken from the body, while the real API also updates the
                    // other order fields it is sent.
                    found["status_id"] = ReadBody(request)["status_id"];
                    return found;
                default:
                    throw new ApiException(404, "Resource not found.");
            }
        }

        private JObject Find(string collection, string name, Func<JToken, bool> match)
        {
            JObject item = (JObject)Store[collection].FirstOrDefault(match);
            if (item == null)
                throw new ApiException(404, name + " not found.");
            return item;
        }

        private static JObject Merge(JObject item, HttpListenerRequest request)
        {
            item.Merge(ReadBody(request));
            return item;
        }

        private static JObject ReadBody(HttpListenerRequest request)
        {
            try
            {
                using (var reader = new StreamReader(request.InputStream))
                    return JObject.Parse(reader.ReadToEnd());
            }
            catch (JsonReaderException)
            {
                throw new ApiException(400, "The request body is not a JSON object.");
            }
        }

        /// <summary>
        /// The v3 list envelope: that page of the items under data, and meta.pagination.
        /// </summary>
        private static JObject Page(IEnumerable<JToken> items, int page, int limit)
        {
            var all = items.ToList();
            var data = all.Skip((page - 1) * limit).Take(limit).ToList();
            int totalPages = (all.Count + limit - 1) / limit;
            var links = new JObject { ["current"] = string.Format("?page={0}&limit={1}", page, limit) };
            if (page < totalPages)
                links["next"] = string.Format("?page={0}&limit={1}", page + 1, limit);

            return new JObject
            {
                ["data"] = new JArray(data),
                ["meta"] = new JObject
                {
                    ["pagination"] = new JObject
                    {
                        ["total"] = all.Count, ["count"] = data.Count, ["per_page"] = limit,
                        ["current_page"] = page, ["total_pages"] = totalPages, ["links"] = links
                    }
                }
            };
        }

        private class ApiException : Exception
        {
            public ApiException(int status, string message)
                : base(message)
            {
                Status = status;
            }

            public int Status { get; private set; }
        }
    }
}
