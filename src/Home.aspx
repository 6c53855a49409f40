<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Home.aspx.cs" Inherits="Home" %>
<%-- Stand-in for the company sign-in of the larger program, which is not here: no password is asked. --%>
<html>
<head><title>Company Sign-in</title></head>
<body>
<form id="form1" runat="server">
Company e-Mail: <asp:TextBox ID="txtEmail" runat="server" />
<asp:Button ID="btnSignIn" runat="server" Text="Sign in" OnClick="btnSignIn_Click" />
<br /><asp:Label ID="lblMsg" runat="server" ForeColor="Red" />
</form>
</body>
</html>
