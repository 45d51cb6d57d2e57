/*
 * Holds one tip recipient from the tips service, with an optional link to an iiko employee.
 */
using LormeDor.Back.Tips.ClientApi.DTOs;
using System;

namespace LormeDor.Back.Tips.DTOs
{
    public class TipUser
    {
        public TipUser(Active active, int id, string fullName, string code, string payUrl)
        {
            IsActive = active;
            FullName = fullName;
            Id = id;
            Code = code;
            PayUrl = payUrl;
        }

        /// <summary>
        /// Null means no iiko employee is linked. The employee grid matches this against an
        /// employee's Id to mark the row as synced, and clears it to unlink.
        /// </summary>
        public Guid? IikoGuid { get; set; }
        public int Id { get; set; }
        public Active IsActive { get; set; }
        public string FullName { get; set; }
        public string Code { get; set; }
        public string Rating { get; set; }
        public string PayUrl { get; set; }
        public string Tips { get; set; }
    }
}
