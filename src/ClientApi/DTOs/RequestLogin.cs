using Newtonsoft.Json;
namespace LormeDor.Back.Tips.ClientApi.DTOs
{
    public class RequestLogin
    {
        /// <summary>
        /// Номер телефона админа 
        /// </summary>
        [JsonProperty("phone")]
        public string Phone { get; set; }
        /// <summary>
        /// Статус админа или официанта
        /// </summary>
        /// <example>2</example> 
        [JsonProperty("user_type")]
        public UserTypes UserType { get; set; }
        /// <summary>
        /// Implicit numbering makes Waiter 1 and Administrator 2, and Housemaid jumps to 6.
        /// Inserting a member before Administrator would shift its value, although Login sends the
        /// name, not the number.
        /// </summary>
        public enum UserTypes
        {
            /// <summary>
            /// не определен
            /// </summary>
            Undefined = 0,
            /// <summary>
            /// официант
            /// </summary>
            Waiter,
            /// <summary>
            /// администратор
            /// </summary>
            Administrator,
            /// <summary>
            /// горничная
            /// </summary>
            Housemaid = 6
        }
    }
}
