using Newtonsoft.Json;

namespace LormeDor.Back.Tips.ClientApi.DTOs
{
    /// <summary>
    /// Tip recipient returned by the service. Its Id is a string here, while AdminPointUser's Id is
    /// an integer.
    /// </summary>
    public class ResponseTipRecipient
    {
        /// <summary>
        /// Идентификатор получателя
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }
        /// <summary>
        /// Код получателя
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }
        /// <summary>
        /// Ссылка на оплату
        /// </summary>
        [JsonProperty("pay_url")]
        public string PayUrl { get; set; }
    }
}
