/*
 * Models the envelope in which list replies arrive: the requested payload sits under data and
 * paging details under meta. The generic Data lets the same envelope carry a list of products or
 * of variants, and the pagination block tells a caller how many records and pages exist and which
 * page was returned.
 */
using Newtonsoft.Json;

/*
    {
        "data": [
            {
                    "id": 2,
                    "product_id": 4,
                    "sku": "BSD-4343",
                    "sku_id": 3,
                    "cost_price": 100.0000,
                    "price": 125.0000,
                    "weight": 0.0,
                    "option_values": [
                            {
                                    "label": "Wine",
                                    "option_display_name": "Color",
                                    "id": 69
                            }
                    ],
                    "calculated_price": 125.0
            }
        ],
        "meta": {
            "pagination": {
                "total": 1,
                "count": 1,
                "per_page": 50,
                "current_page": 1,
                "total_pages": 1,
                "links": {"current":"?page=1&limit=50"},
                "too_many": false
            }
        }
    }
*/

namespace ObviNo.Connectors45.BigCommerce.Entities
{
    /// <summary>
    /// T is the payload type, such as List&lt;Variant&gt;, so one envelope class serves every list
    /// endpoint.
    /// </summary>
    public class Response<T>
    {
        [JsonProperty("data")]
        public T Data { get; set; }

        [JsonProperty("meta")]
        public ResponseMeta Meta { get; set; }
    }

    public class ResponseMeta
    {
        [JsonProperty("pagination")]
        public ResponsePagination Pagination { get; set; }
    }

    public class ResponsePagination
    {
        /// <summary>
        /// Total counts records across all pages, while Count counts those in this reply; in the
        /// sample above both are 1.
        /// </summary>
        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("count")]
        public int Count { get; set; }

        [JsonProperty("per_page")]
        public int PerPage { get; set; }

        [JsonProperty("current_page")]
        public int CurrentPage { get; set; }

        [JsonProperty("total_pages")]
        public int TotalPages { get; set; }

        /// <summary>
        /// Links hold query strings such as ?page=1&amp;limit=50 rather than full addresses.
        /// </summary>
        [JsonProperty("links")]
        public ResponsePaginationLinks Links { get; set; }

        [JsonProperty("too_many")]
        public bool TooMany { get; set; }
    }

    public class ResponsePaginationLinks
    {
        /// <summary>
        /// When the reply has no next link, as in the single-page sample above, Json.NET leaves
        /// Next null.
        /// </summary>
        [JsonProperty("next")]
        public string Next { get; set; }

        [JsonProperty("current")]
        public string Current { get; set; }
    }
}
