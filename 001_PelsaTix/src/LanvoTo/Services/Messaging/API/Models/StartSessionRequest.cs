/*
 * Defines the data sent to start a messaging session: app, phone and platform versions, device and
 * push identifiers, member and site details, a token with its expiry, location state and upload
 * credentials, all as settable properties.
 */
using System;

namespace LanvoTo.Services.Messaging.API.Models
{
    public class StartSessionRequest
    {
        public string AppVersion { get; set; }
        public string Cookies { get; set; }
        public string DeviceID { get; set; }
        public bool FreshStart { get; set; }
        public string LastKnownLocation { get; set; }
        public bool LocationUpToDate { get; set; }
        public int MemberId { get; set; }
        public string PhoneVersion { get; set; }
        public string PlatformID { get; set; }
        public string PushToken { get; set; }
        public int SiteID { get; set; }
        public string SiteLabel { get; set; }
        public string Token { get; set; }
        public string TokenExpiry { get; set; }
        public string UploadID { get; set; }
        public string UploadKey { get; set; }
    }
}
