/*
 * Maps a customer group's JSON id and name onto an object for Json.NET.
 */
using Newtonsoft.Json;

namespace ObviNo.Connectors45.BigCommerce.Entities
{
    public class CustomerGroup
    {
        [JsonProperty("id")]
        public virtual int Id { get; set; }

        [JsonProperty("name")]
        public virtual string Name { get; set; }
    }
}
