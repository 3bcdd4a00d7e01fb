// Stand-in for the eBay template editor page that TemplateEditor opens: a field Artikelname and a div Output,
// which the page fills with the template it makes from the title typed and the ident and user in its address.
using System.Net;
using System.Web;

namespace StandIn
{
    public class TemplatesService : Service
    {
        public override void Handle(HttpListenerContext ctx, string path, byte[] body)
        {
            var ident = HttpUtility.JavaScriptStringEncode(ctx.Request.QueryString["ident"] ?? "", true);
            var user = HttpUtility.JavaScriptStringEncode(ctx.Request.QueryString["user"] ?? "", true);
            Reply(ctx, 200, "text/html", @"<!DOCTYPE html>
<html><head><meta charset=""utf-8""><title>Template-Editor</title></head>
<body>
<input type=""text"" name=""Artikelname"" oninput=""make(this.value)"">
<div id=""Output""></div>
<script>
var ident = " + ident + @", user = " + user + @";
function make(title) {
  document.getElementById('Output').textContent = title === '' ? '' :
    '<div class=""template"" data-ident=""' + ident + '"" data-user=""' + user + '""><h1>' + title + '</h1></div>';
}
</script>
</body></html>");
        }
    }
}
