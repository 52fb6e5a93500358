using Newtonsoft.Json;
using Realisable.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObviNo.Connectors45.BigCommerce
{
    /// <summary>
    /// Base of the API's resources: sends each call to the store with its access token, JSON in and
    /// out, and wraps the answer in a <see cref="ClientResponse{T}"/>.
    /// </summary>
    public abstract class ResourceBase
    {
        private const string API_URL = "https://api.bigcommerce.com";

        /// <summary>
        /// Configuration setting that points the connector at another API address.
        /// </summary>
        private const string API_URL_SETTING = "BIGCOMMERCEAPIURL";

        private readonly RestClient _restClient;
        private readonly string _storeCode;
        private readonly string _accessToken;

        protected ResourceBase(string storeCode, string accessToken)
        {
            _restClient = new RestClient(ConfigurationUtil.HasConfigSetting(API_URL_SETTING) ? ConfigurationUtil.ConfigurationSetting(API_URL_SETTING) : API_URL);
            _storeCode = storeCode;
            _accessToken = accessToken;
        }

        protected ClientResponse<T> GetData<T>(string resource)
        {
            return Send<T>(Method.GET, "v3/" + resource, null);
        }

        protected ClientResponse<T> PutData<T>(string resource, string json)
        {
            return Send<T>(Method.PUT, "v3/" + resource, json);
        }

        /// <summary>
        /// Sends a call to the store's path, which starts with the API version. On an error answer
        /// ResponseErrors holds the API's errors, or the transport's message when the API gave none.
        /// </summary>
        protected ClientResponse<T> Send<T>(Method method, string path, string json)
        {
            var request = new RestRequest(string.Format("stores/{0}/{1}", _storeCode, path), method);
            request.AddHeader("X-Auth-Token", _accessToken);
            request.AddHeader("Accept", "application/json");
            if (json != null)
                request.AddParameter("application/json", json, ParameterType.RequestBody);

            var response = new ClientResponse<T>() { RestResponse = _restClient.Execute(request) };
            string content = response.RestResponse.Content;

            if (response.RestResponse.IsSuccessful)
                response.Data = JsonConvert.DeserializeObject<T>(content);
            else if (content.StartsWith("["))
                response.ResponseErrors = JsonConvert.DeserializeObject<List<Error>>(content);
            else
                response.ResponseErrors = new List<Error>() { new Error() { Message = response.RestResponse.ErrorMessage ?? response.RestResponse.StatusDescription } };

            return response;
        }
    }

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
