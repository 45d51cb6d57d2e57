/*
 * Holds one tips admin's profile and the tip recipients listed under it, keyed by the user code
 * given to the constructor.
 */
using System;
using System.Collections.Generic;

namespace LormeDor.Back.Tips.DTOs
{
    public class AdminTips : ICloneable
    {
        public AdminTips(string code)
        {
            UserCode = code;
            // Starts with an empty list, so callers can add to Users without a null check.
            Users = new List<TipUser>();
        }

        public string UserCode { get; set; }
        public string NameSmall { get; set; }
        public string OrgInn { get; set; }
        public string OrgName { get; set; }
        public string FullName { get; set; }
        public string FullNameEng { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string City { get; set; }
        public string Address { get; set; }

        public List<TipUser> Users { get; set; }

        /// <summary>
        /// MemberwiseClone copies shallowly, so the clone shares this Users list, and adding to or
        /// removing from one changes the other.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
