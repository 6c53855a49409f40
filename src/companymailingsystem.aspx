<%@ Page Language="C#" AutoEventWireup="true" CodeFile="companymailingsystem.aspx.cs" Inherits="CompanyMailingSystem" %>
<html>
<head>
<title>Company Mailing System</title>
<script type="text/javascript">
function searchome() {
    var f = document.forms[0];
    if (f.DropDownList4.selectedIndex == 0 || f.drExperience.selectedIndex == 0 || f.DropDownList3.selectedIndex == 0) {
        alert("Select the profession, experience and country.");
        return false;
    }
    return true;
}
function SelectKeySkill() { return true; }
</script>
</head>
<body>
<form id="form1" runat="server">
<h3>Search Candidates</h3>
Profession: <asp:DropDownList ID="DropDownList4" runat="server" DataTextField="A" />
Experience: <asp:DropDownList ID="drExperience" runat="server">
<asp:ListItem Value="0">Select Experience</asp:ListItem>
<asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem>
<asp:ListItem>4</asp:ListItem><asp:ListItem>5</asp:ListItem>
</asp:DropDownList>
Country: <asp:DropDownList ID="DropDownList3" runat="server" DataTextField="Country" />
Language: <asp:DropDownList ID="DropDownList1" runat="server">
<asp:ListItem Value="0">Any Language</asp:ListItem>
<asp:ListItem>English</asp:ListItem><asp:ListItem>French</asp:ListItem><asp:ListItem>German</asp:ListItem>
<asp:ListItem>Hindi</asp:ListItem><asp:ListItem>Spanish</asp:ListItem>
</asp:DropDownList>
<asp:LinkButton ID="LinkButton1" runat="server" Text="Search" OnClick="LinkButton1_Click" />
<asp:LinkButton ID="LinkButton2" runat="server" Text="Clear" OnClick="LinkButton2_Click" />
<br />Job ID: <asp:DropDownList ID="drJobID" runat="server" DataTextField="A" />
<asp:LinkButton ID="lnkSearchAppliedCandidate" runat="server" Text="Search Applied Candidates" OnClick="lnkSearchAppliedCandidate_Click" />
<asp:LinkButton ID="lnkRefreshSearch" runat="server" Text="Refresh" OnClick="lnkRefreshSearch_Click" />
<br /><asp:LinkButton ID="lnkCandidateCount" runat="server" OnClick="lnkCandidateCount_Click" />
<h3>e-Mail</h3>
From: <asp:Label ID="lblForm" runat="server" /><br />
To: <asp:Label ID="lblTo" runat="server" /><br />
Bcc: <asp:Label ID="lblBcc" runat="server" /><br />
Subject: <asp:TextBox ID="txtSubject" runat="server" /><br />
<asp:TextBox ID="txtBody" runat="server" TextMode="MultiLine" Rows="8" Columns="60" /><br />
<asp:LinkButton ID="lnkSendMail" runat="server" Text="Send" OnClick="lnkSendMail_Click" />
<br /><asp:Label ID="lblMsg" runat="server" ForeColor="Red" />
</form>
</body>
</html>
