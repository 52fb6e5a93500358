/*
 * Holds one customer record as Json.NET reads or writes it, with each property bound to the
 * snake_case JSON key named in its attribute rather than to its C# name; the members are virtual
 * so a subclass can override them.
 */
using Newtonsoft.Json;
using System;

namespace ObviNo.Connectors45.BigCommerce.Entities
{
    public class Customer
    {
        [JsonProperty("id")]
        public virtual int Id { get; set; }

        [JsonProperty("company")]
        public virtual string Company { get; set; }

        [JsonProperty("first_name")]
        public virtual string FirstName { get; set; }

        [JsonProperty("last_name")]
        public virtual string LastName { get; set; }

        [JsonProperty("email")]
        public virtual string Email { get; set; }

        [JsonProperty("phone")]
        public virtual string Phone { get; set; }

        /// <summary>
        /// If this key is missing from the JSON, the property keeps default(DateTime), as the other
        /// value-type properties here keep their defaults.
        /// </summary>
        [JsonProperty("date_created")]
        public virtual DateTime DateCreated { get; set; }

        [JsonProperty("date_modified")]
        public virtual DateTime DateModified { get; set; }

        [JsonProperty("store_credit")]
        public virtual decimal StoreCredit { get; set; }

        [JsonProperty("registration_ip_address")]
        public virtual string RegistrationIPAddress { get; set; }

        [JsonProperty("customer_group_id")]
        public virtual int CustomerGroupId { get; set; }

        [JsonProperty("notes")]
        public virtual string Notes { get; set; }
    }
}
