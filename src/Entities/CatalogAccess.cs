/*
 * Wraps the catalog product and variant endpoints of the store as relative resource paths, which
 * are handed to the GetData and PutData helpers inherited from ResourceBase along with the store
 * code and token given to the constructor. Reads fetch one product by id, products matching a SKU
 * filter, or one page of variants. Updates serialize the entity to JSON and PUT it to the path
 * built from its ids, so only the fields the caller filled in are sent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ObviNo.Connectors45.BigCommerce.Entities
{
    public class CatalogAccess : ResourceBase
    {
		public CatalogAccess(string storeCode, string accessToken)
            : base(storeCode, accessToken)
        {
        }

		public ClientResponse<Product> Get(int id)
		{
			return GetData<Product>( string.Format("catalog/products/{0}", id) );
		}

        public ClientResponse<Response<List<Product>>> GetBySku(string sku)
        {
            // The SKU is URL encoded, so characters such as '&' stay part of it.
            return GetData<Response<List<Product>>>( "catalog/products?sku:in=" + System.Uri.EscapeDataString(sku) );
        }

        /// <summary>
        /// The Product overload builds its path from Id alone; e.g. a product with Id 5 and
        /// InventoryLevel 3 serializes to {"id":5,"inventory_level":3} and is PUT to
        /// catalog/products/5.
        /// </summary>
        public ClientResponse<Product> UpdateInventoryLevel(Product product)
        {
            var resource = string.Format("catalog/products/{0}", product.Id);
            // Ignoring nulls drops every unset nullable property, so fields left null are not sent
            // in the update.
            var json = JsonConvert.SerializeObject( product, new JsonSerializerSettings() {
                NullValueHandling = NullValueHandling.Ignore
            } );

            return PutData<Product>(resource, json);
        }

        // Product variants
        public ClientResponse<Response<List<Variant>>> GetAllVariants(int page = 1, int limit = 50)
        {
            // Page numbering starts at 1; the returned Meta.Pagination gives the total page count
            // for walking further pages.
            return GetData<Response<List<Variant>>>( string.Format("catalog/variants?page={0}&limit={1}", page, limit) );
        }

        public ClientResponse<Variant> UpdateInventoryLevel(Variant variant)
        {
            // A variant's path nests it under its product, so both ProductId and Id must be set
            // for the URL to name the variant.
            var resource = string.Format("catalog/products/{0}/variants/{1}", variant.ProductId, variant.Id);
            var json = JsonConvert.SerializeObject( variant, new JsonSerializerSettings() {
                NullValueHandling = NullValueHandling.Ignore
            } );

            return PutData<Variant>(resource, json);
        }
    }
}
