using System;
using Newtonsoft.Json;

namespace Plugin.SailPlay.App.Helpers.CoffixAuthorization.Models
{
    /// <summary>
    /// Данные аутентификации для внешнего сервиса.
    /// </summary>
    public class CoffixClientData
    {
        /// <summary>
        /// Токен доступа.
        /// </summary>
        [JsonProperty]
        public string AccessToken { get; set; }

        ///<summary>
        /// URL для ресторанной точки, по которому будут поступать запросы в систему доставки.
        /// </summary>
        [JsonProperty]
        public string ApiUrl { get; set; }

        /// <summary>
        /// Терминал группы, для которого используются эти данные.
        /// </summary>
        [JsonProperty]
        public Guid TerminalId { get; set; }
    }
}
