using Newtonsoft.Json;

namespace LormeDor.Back.Tips.ClientApi.DTOs
{
    /// <summary>
    /// Запрос на редактирование информации об админстраторе
    /// </summary>
    public class RequestEditAdminInfo
    {
        /// <summary>
        /// Код пользователя
        /// </summary>
        [JsonProperty("user_code")]
        public string UserCode { get; set; }

        /// <summary>
        /// Название ресторана
        /// </summary>
        [JsonProperty("name_small")]
        public string NameSmall { get; set; }

        /// <summary>
        /// ФИО
        /// </summary>
        [JsonProperty("fullname")]
        public string FullName { get; set; }

        /// <summary>
        /// Имя на англ.
        /// </summary>
        [JsonProperty("fullname_eng")]
        public string FullNameEng { get; set; }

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
}
