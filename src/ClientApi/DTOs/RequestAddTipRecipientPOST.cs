using Newtonsoft.Json;
namespace LormeDor.Back.Tips.ClientApi.DTOs
{
    /// <summary>
    /// Генерация QR кодов
    /// </summary>
    public class RequestAddTipRecipientPOST
    {
        /// <summary>
        /// Номер телефона, к которому привязан аккаунт в Карте
        /// </summary>
        [JsonProperty("phone")]
        public string Phone { get; set; }

        /// <summary>
        /// Имя или номер столика
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// ID получателя, опционально, если пусто, создается новый получатель. 
        /// Если прислан ID, то в этом случае будет создана только новая ссылка.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
