/*
 * Token reply with access and refresh tokens, token type and expires_in in seconds; Authenticated
 * is matched by its own name.
 */
using Newtonsoft.Json;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class VResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public int Expires { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        public bool Authenticated { get; set; }
    }
}
