/*
 * Models for the OAuth token call. P_GetToken's three JsonProperty fields serialize as grant_type,
 * client_id and client_secret, while Url is the base address that GetToken appends api/oauth/token
 * to. GetToken reads access_token from a parsed JObject rather than R_GetToken.
 */
using Newtonsoft.Json;

namespace CYInterface_DZFP_LANVOVIO.Data
{
    /// <summary>
    /// 获取秘钥接口入参
    /// </summary>
    public class P_GetToken
    {
        private string grant_type;
        [JsonProperty(PropertyName = "grant_type")]
        public string Grant_type { get { return grant_type; } set { grant_type = value; } }

        private string client_id;
        [JsonProperty(PropertyName = "client_id")]
        public string Client_id { get { return client_id; } set { client_id = value; } }

        private string client_secret;
        [JsonProperty(PropertyName = "client_secret")]
        public string Client_secret { get { return client_secret; } set { client_secret = value; } }

        private string url;

        public string Url { get => url; set => url = value; }
    }

    /// <summary>
    /// 获取秘钥接口出参
    /// </summary>
    public class R_GetToken
    {
        private string refresh_token;
        private string token_type;
        private string access_token;
        private string expires_in;

    }
}
