namespace KeycloakAuth
{
    /// <summary>
    /// Where the sign-in server is: base URL, realm, client id and the page the server redirects to with
    /// the authorization code.
    /// </summary>
    public class KeycloakSettings
    {
        public string BaseUrl { get; set; }
        public string Realm { get; set; }
        public string Client { get; set; }
        public string SuccessPageUrl { get; set; }
    }
}
