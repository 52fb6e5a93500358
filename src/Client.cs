namespace ObviNo.Connectors45.BigCommerce
{
    using ObviNo.Connectors45.BigCommerce.Entities;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Realisable.Utils.DTO;
    using RestSharp;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// The store's API as the reader and the writer call it. The connector settings hold the store
    /// hash in Company and the API token in Password. A call that the API answers with an error
    /// throws, with the API's message.
    /// </summary>
    internal class Client : ResourceBase
    {
        private readonly CatalogAccess _catalog;

        public Client(SystemConnectorDTO system)
            : base(system.Company, system.Password)
        {
            _catalog = new CatalogAccess(system.Company, system.Password);
        }

        /// <summary>
        /// Gets the orders with their line items as the reader's XML: a Records collection named
        /// Order, a Record per order holding a Field per plain value, and a child Records
        /// collection per nested object or list, the line items under Products. Each filter is
        /// sent only when given.
        /// </summary>
        public string XmlDocumentOrders(string status, string limit, string startingId)
        {
            var filters = new List<string>();
            if (!string.IsNullOrEmpty(status))
                filters.Add("status_id=" + status);
            if (!string.IsNullOrEmpty(limit))
                filters.Add("limit=" + limit);
            if (!string.IsNullOrEmpty(startingId))
                filters.Add("min_id=" + startingId);

            // The API answers 204 with no body when no order matches.
            JArray orders = Check(Send<JArray>(Method.GET, "v2/orders" + (filters.Count > 0 ? "?" + string.Join("&", filters) : ""), null)) ?? new JArray();
            foreach (JObject order in orders)
                order["products"] = Check(Send<JArray>(Method.GET, string.Format("v2/orders/{0}/products", order["id"]), null));

            var document = new XmlDocument();
            AppendRecords(document, document, "Order", orders.Children<JObject>());
            return document.OuterXml;
        }

        public void UpdateOrderStatus(int id, int statusId)
        {
            Check(Send<JObject>(Method.PUT, string.Format("v2/orders/{0}", id), JsonConvert.SerializeObject(new { status_id = statusId })));
        }

        /// <summary>
        /// The first product with this SKU, or null when there is none.
        /// </summary>
        public Product GetProductBySku(string sku)
        {
            return Check(_catalog.GetBySku(sku)).Data.FirstOrDefault();
        }

        public void UpdateProduct(Product product)
        {
            Check(_catalog.UpdateInventoryLevel(product));
        }

        public void UpdateProductVariant(Variant variant)
        {
            Check(_catalog.UpdateInventoryLevel(variant));
        }

        private static T Check<T>(ClientResponse<T> response)
        {
            if (response.ResponseErrors != null)
                throw new Exception(string.Join(" ", response.ResponseErrors.Select(error => error.Message)));
            return response.Data;
        }

        private static void AppendRecords(XmlDocument document, XmlNode parent, string name, IEnumerable<JObject> items)
        {
            XmlElement records = document.CreateElement("Records");
            records.SetAttribute("name", name);
            parent.AppendChild(records);

            foreach (JObject item in items)
            {
                XmlElement record = document.CreateElement("Record");
                records.AppendChild(record);

                foreach (JProperty property in item.Properties())
                {
                    // The API's snake_case keys become PascalCase: status_id gives StatusId.
                    string fieldName = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(property.Name.Replace('_', ' ')).Replace(" ", "");

                    if (property.Value is JValue)
                    {
                        XmlElement field = document.CreateElement("Field");
                        field.SetAttribute("name", fieldName);
                        field.SetAttribute("value", Convert.ToString(((JValue)property.Value).Value, CultureInfo.InvariantCulture));
                        record.AppendChild(field);
                    }
                    else
                        AppendRecords(document, record, fieldName, property.Value is JArray ? (IEnumerable<JObject>)property.Value.Children<JObject>() : new[] { (JObject)property.Value });
                }
            }
        }
    }
}
