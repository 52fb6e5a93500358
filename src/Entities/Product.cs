/*
 * Defines the product and variant shapes that the catalog calls read from and send to the store,
 * each property tied to its JSON field name through JsonProperty. The push classes fill only the
 * fields a record supplies, and because nearly all properties are nullable, serializing with null
 * values ignored sends just those fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObviNo.Connectors45.BigCommerce.Entities
{
    /// <summary>
    /// Every property is nullable, so a Product made with just an Id and an inventory level
    /// serializes to only those two fields when nulls are ignored.
    /// </summary>
    public class Product
    {
        [JsonProperty("id")]
        public virtual int? Id { get; set; }

        [JsonProperty("sku")]
        public virtual string Sku { get; set; }

        [JsonProperty("inventory_level")]
        public virtual int? InventoryLevel { get; set; }

        [JsonProperty("inventory_tracking")]
        public virtual string InventoryTracking { get; set; }
    }

    /// <summary>
    /// Holds only the data list of a reply; unlike Response&lt;T&gt; it has no meta, so any
    /// pagination in the JSON is not read.
    /// </summary>
    public class ProductResponse
    {
        [JsonProperty("data")]
        public List<Product> Data { get; set; }
    }

    /// <summary>
    /// CalculatedPrice and SkuId arrive in read replies; for an update only Id and ProductId are
    /// needed to build the path, with other non-null fields sent as changes.
    /// </summary>
    public class Variant
    {
        [JsonProperty("cost_price")]
        public virtual decimal? CostPrice { get; set; }

        [JsonProperty("price")]
        public virtual decimal? Price { get; set; }

        [JsonProperty("sale_price")]
        public virtual decimal? SalePrice { get; set; }

        [JsonProperty("retail_price")]
        public virtual decimal? RetailPrice { get; set; }

        [JsonProperty("weight")]
        public virtual decimal? Weight { get; set; }

        [JsonProperty("depth")]
        public virtual decimal? Depth { get; set; }

        [JsonProperty("is_free_shipping")]
        public virtual bool? IsFreeShipping { get; set; }

        [JsonProperty("fixed_cost_shipping_price")]
        public virtual decimal? FixedCostShippingPrice { get; set; }

        [JsonProperty("purchasing_disabled")]
        public virtual bool? PurchasingDisabled { get; set; }

        [JsonProperty("purchasing_disabled_message")]
        public virtual string PurchasingDisabledMessage { get; set; }

        [JsonProperty("upc")]
        public virtual string UPC { get; set; }

        [JsonProperty("inventory_level")]
        public virtual int? InventoryLevel { get; set; }

        [JsonProperty("inventory_warning_level")]
        public virtual int? InventoryWarningLevel { get; set; }

        [JsonProperty("bin_picking_number")]
        public virtual string BinPickingNumber { get; set; }

        [JsonProperty("id")]
        public virtual int? Id { get; set; }

        /// <summary>
        /// Used with Id to build the variant's update path, so it must be set before an update.
        /// </summary>
        [JsonProperty("product_id")]
        public virtual int? ProductId { get; set; }

        [JsonProperty("sku")]
        public virtual string Sku { get; set; }

        [JsonProperty("sku_id")]
        public virtual int? SkuId { get; set; }

        [JsonProperty("calculated_price")]
        public virtual decimal? CalculatedPrice { get; set; }
    }
}
