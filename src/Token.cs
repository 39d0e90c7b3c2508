/*
 * Holds the access token, refresh token and expiry fields, all as strings.
 */
namespace BraroVel
{
    public class Token
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public string expires_in { get; set; }
    }
}
