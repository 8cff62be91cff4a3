/*
 * Holds the per-device icon record exchanged by GetUsers2Req, and a user status record whose
 * natural sort puts users who are not offline first, then orders by user name.
 */
using System;
using System.Collections.Generic;

namespace ZalsaNex
{
    /// <summary>
    /// Value type, so GetUsers2Req fills a local copy and then adds it. DeviceName and Icon are not
    /// written by GetUsers2Req's JSON or XML forms.
    /// </summary>
    public struct DeviceIcon_Struct
    {
        public string DeviceName { get; set; }
        public string Pk { get; set; }
        public DeviceIcon_Type type { get; set; }
        public int Version { get; set; }
        public byte[] Icon { get; set; }
        public DeviceIcon_Com command { get; set; }
    }

    public class UserStatus : IComparable<UserStatus>
    {
        public String UserName { get; set; }
        public String FullName { get; set; }
        public String email { get; set; }
        public decimal UserPk { get; set; }
        public OnlineStatus status { get; set; }
        public List<DeviceItem> Devices { get; set; }
        public decimal pacsUserProfilePk { get; set; }
        public String address { get; set; }
        public int avatarVersion { get; set; }
        public String avatarFileLink { get; set; }


        /// <summary>
        /// Prefixes "a" for any status other than Offline and "b" for Offline, then compares
        /// strings. Example: online "zed" becomes "azed" and sorts before offline "amy", which
        /// becomes "bamy". A null obj throws when its status is read.
        /// </summary>
        public int CompareTo(UserStatus obj)
        {
            String you = "";
            if (status != OnlineStatus.Offline)
                you= "a" + UserName;
            else
                you = "b" + UserName;

            String me = "";
            if (obj.status != OnlineStatus.Offline)
                me = "a" + obj.UserName;
            else
                me = "b" + obj.UserName;

            return (you.CompareTo(me));
        }
    }
}
