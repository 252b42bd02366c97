/*
 * Holds the token field of the authenticate reply, which becomes the bearer token.
 */
namespace ZalriTra.PregareClient.Responses
{
    internal class AuthenticateResponse
    {
        public string token { get; set; }
    }
}
