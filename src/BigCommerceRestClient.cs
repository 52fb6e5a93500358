using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObviNo.Connectors45.BigCommerce
{
    /// <summary>
    /// Object of the client response from API call
    /// </summary>
    public class ClientResponse<T>
    {
        /// <summary>
        /// Raw rest response object from rest sharp
        /// </summary>
        public IRestResponse RestResponse { get; set; }

        /// <summary>
        /// API call response data
        /// </summary>
        public T Data { get; set; }

        /// <summary>
        /// API call response errors
        /// </summary>
        public IList<Error> ResponseErrors { get; set; }

    }

    /// <summary>
    /// Object of validation errors from api call
    /// </summary>
    public class Error
    {
        /// <summary>
        /// Error status
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// Error message
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>
        /// Details of the error
        /// </summary>
        [JsonProperty("details")]
        public ErrorDetails ErrorDetails { get; set; }
    }
   
    /// <summary>
    /// Error details for more info about the resulted error
    /// </summary>
    public class ErrorDetails
    {
        /// <summary>
        /// Conflict reason
        /// </summary>
        [JsonProperty("conflict_reason")]
        public string ConflictReason { get; set; }

        /// <summary>
        /// Orphaned products ids (non-existing ids in Big Commerce)
        /// </summary>
        [JsonProperty("orphaned_products")]
        public IList<string> OrphanedProducts { get; set; }

    }
}
