/*
 * Lets a signed-in company pick candidates, either by search criteria or as applicants to one of
 * its jobs, and email them from the company's stored address. Page_Load sends visitors without a
 * "comuid" session value to Home.aspx. Otherwise it reads the sender address into view state on
 * every request, and fills the country, profession and job-ID lists only on the first request.
 * Both searches store their result DataSet in view state under "Candidates", which the preview and
 * send handlers read on a later postback. In those handlers the first address becomes the To
 * recipient and the remaining addresses form a comma-separated Bcc list.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Net.Mail;

public partial class CompanyMailingSystem : System.Web.UI.Page
{
    /// <summary>
    /// Assigned in lnkSendMail_Click from the first candidate row, and resent unchanged by the
    /// retry path in its failed-recipients handler.
    /// </summary>
    MailMessage mail;
    /// <summary>
    /// Built with the parameterless constructor, so the SMTP host and credentials come from
    /// application configuration.
    /// </summary>
    System.Net.Mail.SmtpClient client;

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // The "comuid" session value is the company ID that filters the job and email lookups.
        if (Session["comuid"] != null)
        {
            // Returning false from these client-side script calls cancels the click before any
            // postback.
            LinkButton1.Attributes.Add("OnClick", "JavaScript:return searchome()");
            DropDownList4.Attributes.Add("OnClick", "JavaScript:return SelectKeySkill();");
            // This runs on postbacks too, so lblForm is rebuilt from view state each request. If
            // no address was ever stored, the cast yields null and the label shows empty.
            DisplayCompanyEmail();
            lblForm.Text = (string)this.ViewState["CompanyEmail"];

            // On postbacks the list items and selections come back from view state, so they are
            // not rebound.
            if (this.Page.IsPostBack == false)
            {
                BindCountry();
                FnProfessionShow();
                SelectJobID();
            }
        }
        else
        {
            Response.Redirect("Home.aspx");
        }
    }
    //Method To Show JOb ID
    private void SelectJobID()
    {
        string strCon = WRLJOB.GlobalConnection.common();
        SqlConnection con = new SqlConnection(strCon);
        SqlDataAdapter adp = null;
        DataSet ds = null;
        try
        {
            // Duplicate JobIDs for the same company collapse to one list entry.
            string SQL = "select distinct JobID A from JobDetails where ComUid=@ComUid";
            adp = new SqlDataAdapter(SQL, con);
            adp.SelectCommand.Parameters.AddWithValue("@ComUid", Session["comuid"].ToString());
            ds = new DataSet();
            adp.Fill(ds);
            drJobID.DataSource = ds;
            drJobID.DataBind();
            //Adding First Item To The DropDownList
            drJobID.Items.Insert(0, new ListItem("Select Job ID", "0"));

        }
        catch (Exception exp)
        {
            lblMsg.Text = exp.Message;
        }
        finally
        {
            con.Dispose();
            adp.Dispose();
            ds.Dispose();
        }
    }
    //Method For Getting COmpany EMail
    private void DisplayCompanyEmail()
    {
        string strCon = WRLJOB.GlobalConnection.common();
        SqlConnection con = new SqlConnection(strCon);
        string strSql = "select comEmail from JobMasterC where ID=@ID";
        SqlCommand cmd = null;
        SqlTransaction tran = null;
        try
        {
            con.Open();
            tran = con.BeginTransaction();
            cmd = new SqlCommand(strSql, con);
            cmd.Parameters.AddWithValue("@ID", Session["comuid"].ToString());
            cmd.Transaction = tran;

            // ExecuteScalar returns null when no row matches. A database NULL in comEmail makes
            // this cast throw, which the catch below reports.
            string compEmail = (string)cmd.ExecuteScalar();
            {
                if (compEmail != null && compEmail != "")
                {
                    tran.Commit();
                    this.ViewState["CompanyEmail"] = compEmail;
                }
                else
                {
                    tran.Rollback();
                }
            }
        }
        catch (Exception exp)
        {
            lblMsg.Text = exp.Message;
            // tran is still null if opening the connection or starting the transaction failed.
            tran?.Rollback();
        }
        finally
        {
            con.Close();
            con.Dispose();
            tran?.Dispose();
            cmd?.Dispose();
        }
    }
    //Method To Load Country
    private void BindCountry()
    {
        string strCon = WRLJOB.GlobalConnection.common();
        SqlConnection con = new SqlConnection(strCon);
        try
        {
            con.Open();
            string sql = "select Country from tblCountry";
            SqlCommand cmd = new SqlCommand(sql, con);
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            da.SelectCommand = cmd;
            da.Fill(ds, "tblCountry");

            DropDownList3.DataSource = ds;
            DropDownList3.DataBind();
            // The "Select Country" placeholder takes index 0, the index that Refresh resets to.
            DropDownList3.Items.Insert(0, new ListItem("Select Country", "0"));
        }
        catch (Exception exp)
        {
            lblMsg.Text = exp.Message;
        }
        finally
        {
            con.Close();
        }

    }
    //------------For  Profession list ---------------------
    private void FnProfessionShow()
    {
        string strCon = WRLJOB.GlobalConnection.common();
        SqlConnection con = new SqlConnection(strCon);
        try
        {
            con.Open();
            SqlCommand cmd = new SqlCommand("SELECT Distinct Profession AS A FROM  JobCategory", con);
            cmd.ExecuteNonQuery();
            DataSet ds = new DataSet();

            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = cmd;
            da.Fill(ds);
            int professionCount = ds.Tables[0].Rows.Count;
            DropDownList4.DataSource = ds;
            DropDownList4.DataBind();
            // The placeholder takes index 0, so the bound professions shift up by one.
            DropDownList4.Items.Insert(0, new ListItem("Select Profession", "Select"));
            // Example: with 5 professions, indexes 1 to 5 hold them, so "Other" goes in at index
            // 6, the last position.
            DropDownList4.Items.Insert((professionCount + 1), new ListItem("Other", "Other"));
        }
        catch (Exception exp)
        {
            lblMsg.Text = exp.Message;
        }
        finally
        {
            con.Close();
        }
    }
    //Method For Searching Candidates
    protected void LinkButton1_Click(object sender, System.EventArgs e)
    {
        string sql = "";
        // Index 0 means no language was chosen, so the language filter is dropped. Otherwise
        // LangKnown only has to contain the chosen text, e.g. "Hindi" matches "English,Hindi".
        if (DropDownList1.SelectedIndex == 0)
        {
            sql = "select Email from JobMaster where Profession=@Profession and " +
            "YearOfExp=@YearOfExp and CountryLiveIn=@CountryLiveIn";
        }
        else if (DropDownList1.SelectedIndex != 0)
        {
            sql = "select Email from JobMaster where Profession=@Profession and " +
            "LangKnown like '%' + @LangKnown + '%' and YearOfExp=@YearOfExp and CountryLiveIn=@CountryLiveIn";
        }
        int nCnt=0;
        string strCon = WRLJOB.GlobalConnection.common();
        SqlConnection con = new SqlConnection(strCon);
        SqlDataAdapter adp = null;
        SqlCommand cmd = null;
        DataSet ds = null;
        try
        {
            con.Open();
            cmd = new SqlCommand(sql, con);
            cmd.Parameters.AddWithValue("@Profession", DropDownList4.SelectedItem.Text);
            // The query at index 0 has no @LangKnown, but the parameter is still added here.
            cmd.Parameters.AddWithValue("@LangKnown", DropDownList1.SelectedItem.Text);
            // Filters use the selected item text, not its value, so a placeholder left selected is
            // compared as its literal text.
            cmd.Parameters.AddWithValue("@YearOfExp", drExperience.SelectedItem.Text);
            cmd.Parameters.AddWithValue("@CountryLiveIn", DropDownList3.SelectedItem.Text);
            adp = new SqlDataAdapter();
            adp.SelectCommand = cmd;
            ds = new DataSet();
            adp.Fill(ds);
            // Fill creates the table even when no rows match, so the count is simply 0.
            nCnt = ds.Tables[0].Rows.Count;
            if (nCnt == 0)
            {
                lnkCandidateCount.Visible = false;
            }
            else
            {
                lnkCandidateCount.Text = "<font><u><b>" + nCnt.ToString() + " </b></u></font>Candidate(s) Found.Continue To Email..";
                lnkCandidateCount.Visible = true;
            }
            // The whole result is stored even when it is empty, and it is serialized into view
            // state so the preview and send handlers can read it on later postbacks.
            this.ViewState["Candidates"] = ds;

        }
        catch (Exception exp)
        {
            lblMsg.Text = exp.Message;
        }
        finally
        {
            con.Close();
            con.Dispose();
            adp?.Dispose();
            cmd?.Dispose();
        }
    }
    protected void LinkButton2_Click(object sender, System.EventArgs e)
    {
        Refresh();
    }
    //Method For Clearing The Controls
    private void Refresh()
    {
        DropDownList1.SelectedIndex = 0;
        DropDownList3.SelectedIndex = 0;
        DropDownList4.SelectedIndex = 0;
        drExperience.SelectedIndex = 0;
        lnkCandidateCount.Text = "";
        lblMsg.Text = "";
        lblTo.Text = "";
        lblForm.Text = "";
        lblBcc.Text = "";

        txtSubject.Text = "";
        txtBody.Text = "";

    }
    /// <summary>
    /// Shows the recipients without sending anything. If no search has run, ds is null and the
    /// resulting exception message is shown.
    /// </summary>
    protected void lnkCandidateCount_Click(object sender, System.EventArgs e)
    {
        try
        {
            string email = "";
            string bccEmail = "";
            DataSet ds = (DataSet)this.ViewState["Candidates"];
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                if (i == 0)
                {
                    lblTo.Text = ds.Tables[0].Rows[i][0].ToString();
                }
                else
                {
                    // Rows a, b, c give email "b,c," and bccEmail "b,c". With a single row bccEmail
                    // stays empty.
                    email = email + ds.Tables[0].Rows[i][0].ToString() + ",";
                    // Remove drops the trailing comma, so bccEmail never ends with one.
                    bccEmail = email.Remove(email.LastIndexOf(","));
                }
            }
            lblBcc.Text = bccEmail;
        }
        catch (Exception exp)
        {
            lblMsg.Text = exp.Message;
        }
    }
    protected void lnkSendMail_Click(object sender, System.EventArgs e)
    {
        try
        {
            string email = "";
            string bccEmail = "";
            DataSet ds = (DataSet)this.ViewState["Candidates"];
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                if (i == 0)
                {
                    // The sender is lblForm, which Page_Load filled from view state during this
                    // request.
                    mail = new System.Net.Mail.MailMessage(lblForm.Text, ds.Tables[0].Rows[i][0].ToString(),
                   txtSubject.Text, txtBody.Text);
                    lblTo.Text = ds.Tables[0].Rows[i][0].ToString();
                    
                }

                else
                {
                    email = email + ds.Tables[0].Rows[i][0].ToString() + ",";
                    bccEmail = email.Remove(email.LastIndexOf(","));
                }
            }
            lblBcc.Text = bccEmail;
            // Bcc.Add is given the whole comma-separated string, and is skipped when there was
            // only one candidate. With zero rows, mail is never assigned, so Send throws and the
            // general handler shows its message.
            if (bccEmail != "")
            {
                mail.Bcc.Add(bccEmail);
            }
            client = new System.Net.Mail.SmtpClient();
            client.Send(mail);
            // Refresh clears lblMsg, so the success text has to be set after it.
            Refresh();
            lblMsg.Text = "e-Mail Sent Successfully";
        }

        catch (System.Net.Mail.SmtpFailedRecipientsException ex)
        {
            // Each failed recipient with a busy or unavailable mailbox makes the request wait five
            // seconds and resend the whole message to every recipient. Later iterations overwrite
            // lblMsg, so only the last outcome is shown.
            for (int i = 0; i < ex.InnerExceptions.Length; i++)
            {
                System.Net.Mail.SmtpStatusCode status = ex.InnerExceptions[i].StatusCode;
                if (status == System.Net.Mail.SmtpStatusCode.MailboxBusy ||
                    status == System.Net.Mail.SmtpStatusCode.MailboxUnavailable)
                {
                    lblMsg.Text = "Delivery failed - retrying in 5 seconds.";
                    System.Threading.Thread.Sleep(5000);
                    client.Send(mail);
                }
                else
                {
                    lblMsg.Text = "Failed to deliver mail to" + ex.InnerExceptions[i].FailedRecipient;
                }
            }
        }
        catch (System.Net.Mail.SmtpException exp)
        {
            // Handles the remaining SMTP errors. The failed-recipients handler must stay above
            // this one because it derives from SmtpException.
            lblMsg.Text = exp.Message;
        }
        catch (Exception exp)
        {
            lblMsg.Text = exp.Message;
        }
    }
    /// <summary>
    /// Fills "Candidates" with the distinct emails of candidates who applied to the selected job,
    /// joining JobApply.canid to JobMaster.ID. It shows the same count link as the criteria search.
    /// The selected text is used, so the "Select Job ID" placeholder is compared as text.
    /// </summary>
    protected void lnkSearchAppliedCandidate_Click(object sender, EventArgs e)
    {
        string sql = "";
        sql = "select distinct a.Email from JobMaster a,JobApply b where a.ID=b.canid and b.JobID=@JobID";
        int nCnt = 0;
        string strCon = WRLJOB.GlobalConnection.common();
        SqlConnection con = new SqlConnection(strCon);
        SqlDataAdapter adp = null;
        SqlCommand cmd = null;
        DataSet ds = null;
        try
        {
            con.Open();
            cmd = new SqlCommand(sql, con);
            cmd.Parameters.AddWithValue("@JobID", drJobID.SelectedItem.Text);
            adp = new SqlDataAdapter();
            adp.SelectCommand = cmd;
            ds = new DataSet();
            adp.Fill(ds);
            nCnt = ds.Tables[0].Rows.Count;
            if (nCnt == 0)
            {
                lnkCandidateCount.Visible = false;
            }
            else
            {
                lnkCandidateCount.Text = "<font><u><b>" + nCnt.ToString() + " </b></u></font>Candidate(s) Found.Continue To Email..";
                lnkCandidateCount.Visible = true;
            }
            this.ViewState["Candidates"] = ds;

        }
        catch (Exception exp)
        {
            lblMsg.Text = exp.Message;
        }
        finally
        {
            con.Close();
            con.Dispose();
            adp?.Dispose();
            cmd?.Dispose();
        }
    }

    /// <summary>
    /// Clears the compose fields and resets only drJobID, keeping the criteria lists.
    /// ViewState["Candidates"] is left as it was, so the previous result can still be previewed or
    /// sent.
    /// </summary>
    protected void lnkRefreshSearch_Click(object sender, EventArgs e)
    {
        lnkCandidateCount.Text = "";
        lblMsg.Text = "";
        lblTo.Text = "";
        lblForm.Text = "";
        lblBcc.Text = "";

        txtSubject.Text = "";
        txtBody.Text = "";

        drJobID.SelectedIndex = 0; 
    }
}
