// Stand-in for the company sign-in of the larger program, which is not here: it puts the company
// with the typed e-mail in session, with no password or other check.
using System;
using System.Data.SqlClient;

public partial class Home : System.Web.UI.Page
{
    protected void btnSignIn_Click(object sender, System.EventArgs e)
    {
        SqlConnection con = new SqlConnection(WRLJOB.GlobalConnection.common());
        try
        {
            con.Open();
            SqlCommand cmd = new SqlCommand("select ID from JobMasterC where comEmail=@comEmail", con);
            cmd.Parameters.AddWithValue("@comEmail", txtEmail.Text.Trim());
            object id = cmd.ExecuteScalar();
            if (id == null)
            {
                lblMsg.Text = "No company has this e-Mail";
                return;
            }
            Session["comuid"] = id.ToString();
        }
        finally
        {
            con.Close();
        }
        Response.Redirect("companymailingsystem.aspx");
    }
}
