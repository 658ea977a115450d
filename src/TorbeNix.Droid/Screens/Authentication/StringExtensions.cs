using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace TorbeNix.Droid
{
    public static class StringExtensions
    {
        /// <summary>
        /// The claims of a service token (a JWT): its middle part, base64url JSON.
        /// </summary>
        public static ServiceTokenClaims GetClaimValue(this string token)
        {
            // A null token is split like an empty one: one part, so empty claims.
            var parts = (token ?? string.Empty).Split('.');
            // Anything but header.payload.signature gives claims with every property null.
            if (parts.Length != 3)
                return new ServiceTokenClaims();
            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            // Pads to a multiple of 4, e.g. length 10 gets 2 '=' (12), length 12 gets none; a
            // length of 4n+1 cannot be valid base64 and FromBase64String throws.
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            return JsonConvert.DeserializeObject<ServiceTokenClaims>(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
        }

        /// <summary>
        /// The mobile number as digits, with '+' before the country code ("00" as prefix becomes '+').
        /// </summary>
        public static string VerifyExtensionNumber(this string mobile)
        {
            // Null or blank comes back unchanged, so a missing number stays missing.
            if (string.IsNullOrWhiteSpace(mobile))
                return mobile;
            var number = mobile.Trim();
            var digits = new string(number.Where(char.IsDigit).ToArray());
            if (number.StartsWith("+"))
                return "+" + digits;
            // E.g. "+49 171 234" gives "+49171234", "0049 171" gives "+49171", "0171 23" gives
            // "017123" (no '+').
            return digits.StartsWith("00") ? "+" + digits.Substring(2) : digits;
        }
    }

    public class ServiceTokenClaims
    {
        [JsonProperty("unique_name")]
        public string UserName { get; set; }

        public string Team { get; set; }

        public string Role { get; set; }
    }
}
