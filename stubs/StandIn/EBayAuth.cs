// Stand-in for eBay's sign-in, consent and token endpoints and the account API's business policies (see EBay.cs).
// The sign-in page signs in by itself after a few seconds (no person types here); the consent page has a submit
// button; then the address carries ?code=. The token endpoint takes the app's Basic credentials and gives access
// and refresh tokens; fulfillment, payment and return policies of account.json are answered for its tokens only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    public partial class EBayService
    {
        private JObject account;
        private readonly HashSet<string> codes = new HashSet<string>(), refreshTokens = new HashSet<string>(), accessTokens = new HashSet<string>();

        private JObject Account => account ?? (account = JObject.Parse(File.ReadAllText(Path.Combine(Data, "account.json"))));

        private static string NewToken(string kind)
        {
            return kind + "^" + Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=');
        }

        private void HandleAuth(HttpListenerContext ctx, string path, byte[] body)
        {
            var query = ctx.Request.QueryString;
            switch (path)
            {
                case "oauth2/authorize":
                    if (query["client_id"] != (string)Account["app"]["clientId"] || query["response_type"] != "code")
                    {
                        Reply(ctx, 400, "text/html", "<html><body>unauthorized_client</body></html>");
                        return;
                    }
                    Reply(ctx, 200, "text/html", "<html><body><h1>Einloggen</h1><form><input id=\"userid\" name=\"userid\" value=\"" + HttpUtility.HtmlAttributeEncode((string)Account["seller"]) + "\"></form>"
                        + "<script>setTimeout(function () { location.href = 'consents?state=" + HttpUtility.UrlEncode(query["state"] ?? "") + "'; }, 3000);</script></body></html>");
                    return;
                case "oauth2/consents":
                    var code = NewToken("v1.code");
                    codes.Add(code);
                    Reply(ctx, 200, "text/html", "<html><body><h1>Zustimmung</h1><button id=\"submit\" onclick=\"location.href = 'accepted?code=" + HttpUtility.UrlEncode(code)
                        + "&expires_in=299'\">Zustimmen</button></body></html>");
                    return;
                case "oauth2/accepted":
                    Reply(ctx, 200, "text/html", "<html><body>Anmeldung abgeschlossen.</body></html>");
                    return;
                case "identity/v1/oauth2/token":
                    Token(ctx, HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)));
                    return;
            }
            var policy = path.StartsWith("sell/account/v1/") ? path.Substring(16) : null;
            var policies = policy == null ? null : Account[policy] as JObject;
            if (policies == null)
            {
                Reply(ctx, 404, "application/json", "{\"errors\":[{\"errorId\":2002,\"message\":\"Resource not found\"}]}");
                return;
            }
            var bearer = ctx.Request.Headers["Authorization"] ?? "";
            if (!bearer.StartsWith("Bearer ") || !accessTokens.Contains(bearer.Substring(7)))
            {
                Reply(ctx, 401, "application/json", "{\"errors\":[{\"errorId\":1001,\"domain\":\"OAuth\",\"message\":\"Invalid access token\"}]}");
                return;
            }
            var answer = new JObject();
            foreach (var list in policies.Properties())
            {
                var matching = new JArray(((JArray)list.Value).Where(p => (string)p["marketplaceId"] == query["marketplace_id"]));
                answer["total"] = matching.Count;
                answer[list.Name] = matching;
            }
            Reply(ctx, 200, "application/json", answer.ToString(Formatting.None));
        }

        private void Token(HttpListenerContext ctx, System.Collections.Specialized.NameValueCollection form)
        {
            var app = Account["app"];
            var basic = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes((string)app["clientId"] + ":" + (string)app["clientSecret"]));
            if (ctx.Request.Headers["Authorization"] != basic)
            {
                Reply(ctx, 401, "application/json", "{\"error\":\"invalid_client\",\"error_description\":\"client authentication failed\"}");
                return;
            }
            var answer = new JObject { ["token_type"] = "User Access Token", ["expires_in"] = 7200 };
            if (form["grant_type"] == "authorization_code" && codes.Remove(form["code"] ?? ""))
            {
                var refresh = NewToken("v1.refresh");
                refreshTokens.Add(refresh);
                answer["refresh_token"] = refresh;
                answer["refresh_token_expires_in"] = 47304000;
            }
            else if (!(form["grant_type"] == "refresh_token" && refreshTokens.Contains(form["refresh_token"] ?? "")))
            {
                Reply(ctx, 400, "application/json", "{\"error\":\"invalid_grant\",\"error_description\":\"the provided authorization grant code is invalid or was issued to another client\"}");
                return;
            }
            var access = NewToken("v1.access");
            accessTokens.Add(access);
            answer["access_token"] = access;
            Reply(ctx, 200, "application/json", answer.ToString(Formatting.None));
        }
    }
}
