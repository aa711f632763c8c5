/*
 * Wraps a value of any type T under a JSON "data" property.
 */
using Newtonsoft.Json;

namespace Plugin.SailPlay.App.Models
{
    public class OrderExternalData<T>
    {
        [JsonProperty("data")]
        public T Data { get; set; }
    }
}
