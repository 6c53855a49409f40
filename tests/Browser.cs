/*
 * Drives the site over HTTP through a single HttpClient, whose default handler stores cookies and
 * follows redirects, so a sign-in carries over to later calls. Get and Post both go through Send,
 * which keeps the returned HTML and the final path. Post rebuilds its form from that stored HTML
 * and posts back to that path, so a Get must come first. Text, Options and Selected read the same
 * stored HTML with regular expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;

// Drives the running site as a browser does: keeps the session cookie and posts the whole form back.
public class Browser
{
    readonly HttpClient http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };
    public string Html, Url;

    public Browser Get(string page)
    {
        return Send(new HttpRequestMessage(HttpMethod.Get, page));
    }

    // Posts the form as it stands, changed by name=value pairs, with __EVENTTARGET naming the control.
    public Browser Post(string target, params string[] changes)
    {
        var form = new Dictionary<string, string>();
        // Catches only hidden or text inputs written with type first and self-closed; an input
        // with no value attribute posts as empty.
        foreach (Match m in Regex.Matches(Html, "<input type=\"(?:hidden|text)\" name=\"([^\"]+)\"[^>]*?(?:value=\"([^\"]*)\")?\\s*/>"))
            form[m.Groups[1].Value] = System.Net.WebUtility.HtmlDecode(m.Groups[2].Value);
        foreach (Match m in Regex.Matches(Html, "<select name=\"(\\w+)\""))
        {
            var list = List(m.Groups[1].Value);
            var selected = Regex.Match(list, "selected=\"selected\" value=\"([^\"]*)\"");
            // Falls back to the first option when none is marked selected, the same as a browser
            // does.
            form[m.Groups[1].Value] = (selected.Success ? selected : Regex.Match(list, "value=\"([^\"]*)\"")).Groups[1].Value;
        }
        foreach (Match m in Regex.Matches(Html, "<textarea [^>]*name=\"(\\w+)\"[^>]*>\\s*(.*?)</textarea>", RegexOptions.Singleline))
            form[m.Groups[1].Value] = m.Groups[2].Value;
        form["__EVENTTARGET"] = target;
        foreach (var change in changes)
            form[change.Split('=')[0]] = change.Substring(change.IndexOf('=') + 1);
        return Send(new HttpRequestMessage(HttpMethod.Post, Url) { Content = new FormUrlEncodedContent(form) });
    }

    Browser Send(HttpRequestMessage request)
    {
        var response = http.Send(request);
        Html = response.Content.ReadAsStringAsync().Result;
        Url = response.RequestMessage.RequestUri.AbsolutePath;
        return this;
    }

    public string Text(string id)
    {
        return Regex.Match(Html, "id=\"" + id + "\"[^>]*>\\s*(.*?)</").Groups[1].Value;
    }

    string List(string id)
    {
        return Regex.Match(Html, "<select name=\"" + id + "\".*?</select>", RegexOptions.Singleline).Value;
    }

    public string[] Options(string id)
    {
        return Regex.Matches(List(id), ">([^<]+)</option>").Select(m => m.Groups[1].Value).ToArray();
    }

    public string Selected(string id)
    {
        // The "|$" branch always matches, so with no selected option this returns "" rather than
        // the first option's text.
        return Regex.Match(List(id), "selected=\"selected\"[^>]*>([^<]+)|$").Groups[1].Value;
    }

    public static Browser SignedIn(string email = "hr@acme.example")
    {
        return new Browser().Get("Home.aspx").Post("", "txtEmail=" + email, "btnSignIn=Sign in");
    }
}
