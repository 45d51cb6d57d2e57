using Newtonsoft.Json;

namespace LormeDor.Back.Tips.ClientApi.DTOs
{
    /// <summary>
    /// Создание нового сотрудника для администратора
    /// </summary>
    public class RequestAddNewUserToAdmin
    {
        /// <summary>
        /// Код пользователя
        /// </summary>
        [JsonProperty("user_code")]
        public string UserCode { get; set; }

        /// <summary>
        /// Телефон сотрудника
        /// </summary>
        [JsonProperty("phone")]
        public string Phone { get; set; }

        /// <summary>
        /// ФИО сотрудника
        /// </summary>
        [JsonProperty("fullname")]
        public string FullName { get; set; }
    }
}
