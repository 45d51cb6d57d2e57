using Newtonsoft.Json;
namespace LormeDor.Back.Tips.ClientApi.DTOs
{
    /// <summary>
    /// Возвращается при правильном пароле
    /// </summary>
    public class ResponseSms
    {
        /// <summary>
        /// Токен
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }
        /// <summary>
        /// UUID пользователя
        /// </summary>
        [JsonProperty("user_id")]
        public string UserId { get; set; }
        /// <summary>
        /// Код
        /// </summary>
        [JsonProperty("user_code")]
        public string UserCode { get; set; }
    }
}
