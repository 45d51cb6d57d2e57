using Newtonsoft.Json;

namespace LormeDor.Back.Tips.ClientApi.DTOs
{
    /// <summary>
    /// Молучить информацию о пользователе
    /// </summary>
    public class ResponseUserInfo
    {
        /// <summary>
        /// UUID пользователя
        /// </summary>
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        /// <summary>
        /// Код пользователя
        /// </summary>
        [JsonProperty("user_code")]
        public string UserCode { get; set; }

        /// <summary>
        /// ФИО
        /// </summary>
        [JsonProperty("fullname")]
        public string FullName { get; set; }

        /// <summary>
        /// Название точки
        /// </summary>
        [JsonProperty("name_small")]
        public string NameSmall { get; set; }

        /// <summary>
        /// Почта
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Город
        /// </summary>
        [JsonProperty("city")]
        public string City { get; set; }

        /// <summary>
        /// Адрес
        /// </summary>
        [JsonProperty("address")]
        public string Address { get; set; }
    }

    /// <summary>
    /// Shape of an error body: "error" holds a list of messages.
    /// </summary>
    class ResponceError
    {
        /// <summary>
        /// The JSON key is singular although it carries several messages.
        /// </summary>
        [JsonProperty("error")]
        public System.Collections.Generic.List<string> Errors { get; set; }
    }

}
