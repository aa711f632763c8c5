using Newtonsoft.Json;

namespace Plugin.SailPlay.App.Helpers.MtsAuthorization.Models
{
    /// <summary>
    /// Модель для данных авторизации токена.
    /// </summary>
    public class MtsClientData
    {
        /// <summary>
        /// Авторизационный токен.
        /// </summary>
        [JsonProperty("authorization_token")]
        public string AuthorizationToken { get; set; }

        /// <summary>
        /// Id заведения.
        /// </summary>
        [JsonProperty("location_id")]
        public string LocationId { get; set; }

        /// <summary>
        /// Id терминала.
        /// </summary>
        [JsonProperty("terminal_id")]
        public string TerminalId { get; set; }
    }
}
