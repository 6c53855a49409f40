using System;
using System.IO;
using System.Linq;
using Xunit;

// One test a job of the page, through the running site (run.sh test starts it).
public class SiteTests
{
    /// <summary>
    /// Signs in as the default company, then posts the profile search. The default language "0"
    /// gives the wider count, 3 against 2 for English below.
    /// </summary>
    static Browser Search(string profession, string experience, string country, string language = "0")
    {
        return Browser.SignedIn().Post("LinkButton1", "DropDownList4=" + profession, "drExperience=" + experience,
            "DropDownList3=" + country, "DropDownList1=" + language);
    }

    static string[] Mails(string subject)
    {
        // Path.Combine throws when MAILDIR is unset. A file counts as a match when its text
        // contains the Subject line with this subject.
        return Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("MAILDIR"), "new"))
            .Select(File.ReadAllText).Where(m => m.Contains("Subject: " + subject)).ToArray();
    }

    [Fact]
    public void WithoutSignInThePageRedirectsToHome()
    {
        // Url holds the path after the followed redirect.
        Assert.Equal("/Home.aspx", new Browser().Get("companymailingsystem.aspx").Url);
    }

    [Fact]
    public void SignInPutsTheCompanyInSessionAndRefusesUnknownAddresses()
    {
        var page = Browser.SignedIn("jobs@globex.example");
        Assert.Equal("/companymailingsystem.aspx", page.Url);
        Assert.Equal("jobs@globex.example", page.Text("lblForm"));
        // Only the signed-in company's own job, 201, is listed.
        Assert.Equal(new[] { "Select Job ID", "201" }, page.Options("drJobID"));
        // An empty address is refused the same way as an unknown one.
        foreach (var email in new[] { "", "nobody@mail.example" })
        {
            page = Browser.SignedIn(email);
            Assert.Equal("/Home.aspx", page.Url);
            Assert.Equal("No company has this e-Mail", page.Text("lblMsg"));
        }
    }

    [Fact]
    public void LoadShowsTheSenderAndFillsTheLists()
    {
        var page = Browser.SignedIn();
        Assert.Equal("hr@acme.example", page.Text("lblForm"));
        Assert.Equal(new[] { "Select Country", "India", "United Kingdom", "United States" }, page.Options("DropDownList3"));
        Assert.Equal(new[] { "Select Profession", "Accountant", "Developer", "Teacher", "Other" }, page.Options("DropDownList4"));
        Assert.Equal(new[] { "Select Job ID", "101", "102" }, page.Options("drJobID"));
    }

    [Fact]
    public void ProfileSearchCountsCandidatesWithAndWithoutLanguage()
    {
        // Adding English narrows the same search from 3 candidates to 2.
        Assert.Contains("<b>3 </b></u></font>Candidate(s) Found", Search("Developer", "3", "India").Html);
        Assert.Contains("<b>2 </b></u></font>Candidate(s) Found", Search("Developer", "3", "India", "English").Html);
        var none = Search("Accountant", "1", "India");
        Assert.Equal("", none.Text("lblMsg"));
        // A search with no match shows no message and no count link.
        Assert.DoesNotContain("id=\"lnkCandidateCount\"", none.Html);
    }

    [Fact]
    public void AppliedSearchCountsEachAddressOnce()
    {
        // The applicants for job 101 give two distinct addresses: the first goes in To, the other
        // in Bcc.
        var page = Browser.SignedIn().Post("lnkSearchAppliedCandidate", "drJobID=101").Post("lnkCandidateCount");
        Assert.Contains("<b>2 </b></u></font>Candidate(s) Found", page.Html);
        Assert.Equal("asha@mail.example", page.Text("lblTo"));
        Assert.Equal("ben@mail.example", page.Text("lblBcc"));
    }

    [Fact]
    public void RecipientsPutTheFirstInToAndTheOthersInBcc()
    {
        var page = Search("Developer", "3", "India").Post("lnkCandidateCount");
        Assert.Equal("asha@mail.example", page.Text("lblTo"));
        Assert.Equal("ben@mail.example,chen@mail.example", page.Text("lblBcc"));
        // Counting before any search must still leave some message.
        Assert.NotEqual("", Browser.SignedIn().Post("lnkCandidateCount").Text("lblMsg"));
    }

    [Theory]
    [InlineData("Developer", "3", "India", "asha@mail.example, ben@mail.example, chen@mail.example")]
    [InlineData("Teacher", "2", "United Kingdom", "dora@mail.example")]
    public void SendMailsTheFoundCandidatesAndClearsTheForm(string profession, string experience, string country, string recipients)
    {
        var subject = Guid.NewGuid().ToString();
        var page = Search(profession, experience, country).Post("lnkSendMail", "txtSubject=" + subject, "txtBody=Come and see us");
        Assert.Equal("e-Mail Sent Successfully", page.Text("lblMsg"));
        Assert.Equal("", page.Text("txtSubject"));
        Assert.Equal("Select Profession", page.Selected("DropDownList4"));
        var mail = Assert.Single(Mails(subject));
        // X-RcptTo lists every recipient, separated by comma and space, while To holds only the
        // first, which is recipients.Split(',')[0].
        Assert.Contains("X-RcptTo: " + recipients, mail);
        Assert.Contains("From: hr@acme.example", mail);
        Assert.Contains("To: " + recipients.Split(',')[0], mail);
        Assert.Contains("Come and see us", mail);
    }

    [Fact]
    public void SendBeforeAnySearchSendsNothing()
    {
        var subject = Guid.NewGuid().ToString();
        var page = Browser.SignedIn().Post("lnkSendMail", "txtSubject=" + subject);
        // Some message other than success must show, and no mail with this subject may exist.
        Assert.NotEqual("e-Mail Sent Successfully", page.Text("lblMsg"));
        Assert.NotEqual("", page.Text("lblMsg"));
        Assert.Empty(Mails(subject));
    }

    [Fact]
    public void ClearResetsTheSearchAndClearMessageKeepsIt()
    {
        var page = Search("Developer", "3", "India").Post("lnkCandidateCount").Post("LinkButton2");
        Assert.Equal("Select Profession", page.Selected("DropDownList4"));
        Assert.Equal("", page.Text("lblTo"));
        // lnkRefreshSearch keeps the chosen profession but resets the job ID and empties the
        // recipients, the sender label and the subject.
        page = Search("Developer", "3", "India").Post("lnkCandidateCount", "drJobID=101", "txtSubject=Hello").Post("lnkRefreshSearch");
        Assert.Equal("Developer", page.Selected("DropDownList4"));
        Assert.Equal("Select Job ID", page.Selected("drJobID"));
        Assert.Equal("", page.Text("lblTo") + page.Text("lblForm") + page.Text("txtSubject"));
    }
}
