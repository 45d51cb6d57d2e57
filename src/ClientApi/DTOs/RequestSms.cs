using Newtonsoft.Json;
namespace LormeDor.Back.Tips.ClientApi.DTOs
{
    /// <summary>
    /// Передача данных о авторизации
    /// </summary>
    public class RequestSms
    {
        /// <summary>
        /// Телефон
        /// </summary>
        [JsonProperty("phone")]
        public string Phone { get; set; }
        /// <summary>
        /// Код из смс
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }
        /// <summary>
        /// Токен пользователя
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
