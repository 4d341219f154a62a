/*
 * Runs Google's installed-app OAuth flow for the full Gmail scope and returns the refresh token
 * from the resulting credential. Any exception, including cancellation, is swallowed and yields an
 * empty string.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Util.Store;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZentaDex.Settings.UI.Utils;
internal static class GoogleAuthUtil {
    public static async Task<string> GetGmailAccessToken(string clientID, string clientSecrect, CancellationToken cancelToken) {
        try {
            var secrets = new ClientSecrets {
                ClientId = clientID,
                ClientSecret = clientSecrect
            };

            var scopes = new string[] { "https://mail.google.com/" };

            // "user" is the key under which the broker stores and looks up this credential.
            var task = await GoogleWebAuthorizationBroker.AuthorizeAsync(secrets, scopes, "user", cancelToken);

            return task.Token.RefreshToken;
        } catch (Exception) {
        }
        return string.Empty;
    }
}
