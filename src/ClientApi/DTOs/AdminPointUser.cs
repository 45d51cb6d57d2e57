using Newtonsoft.Json;

namespace LormeDor.Back.Tips.ClientApi.DTOs
{
    /// <summary>
    /// Информация о получателе чаевого
    /// </summary>
    public class AdminPointUser
    {
        /// <summary>
        /// Код пользователя
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// Флаг активности пользователя (работники, которых отключили, нельзя выводить в терминал!)
        /// </summary>
        [JsonProperty("is_active")]
        public Active IsActive { get; set; }

        /// <summary>
        /// Имя получателя чаевых
        /// </summary>
        [JsonProperty("fullname")]
        public string FullName { get; set; }

        /// <summary>
        /// Код получателя чаевых
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// Рейтинг
        /// </summary>
        [JsonProperty("rating")]
        public string Rating { get; set; }

        /// <summary>
        /// Ссылка на оплату
        /// </summary>
        [JsonProperty("pay_url")]
        public string PayUrl { get; set; }

        /// <summary>
        /// Сумма чаевых
        /// </summary>
        [JsonProperty("tips")]
        public string Tips { get; set; }
    }

    /// <summary>
    /// Matches the numeric is_active values 0 and 1 in the JSON, which Newtonsoft maps to these
    /// members by number.
    /// </summary>
    public enum Active { No = 0, Yes = 1 };

}
