/*
 * Manages SMS settings and bulk sending for a WPF control, backed by a local SQLite database and
 * an HTTP SMS web service. On load, the stored account, sender number and two message templates
 * are shown in text boxes, and the save buttons write them back to the tbl_sms row whose sms_id is
 * '1'. Sending reads facility numbers from the first column of an Excel sheet. For each facility
 * it looks up the borrower and up to five sponsors, fills the matching template with that person's
 * data, and sends one web request per recipient. setSmsInfo loads the credentials and templates
 * into fields that the web calls and the template filler read, so it runs before each of them. The
 * shared sqliteCon is opened and closed inside each lookup helper, so those helpers run one after
 * another and never nest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Data.SQLite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;
using System.IO;
using System.Reflection;

namespace jallelix
{
    public partial class Sms_UserControl : UserControl
    {
        public Sms_UserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Relative SQLite path, resolved against the process's current directory. Each settings
        /// method opens its own short-lived connection with it.
        /// </summary>
        string dbConnectionString = "Data Source=database.sqlite;Version=3;";
        /// <summary>
        /// Shared connection used only by selectSQLITE and selectSMScontent. Each opens it on entry
        /// and closes it before returning, and the send handler's finally closes it again if a
        /// lookup threw while it was open.
        /// </summary>
        SQLiteConnection sqliteCon = new SQLiteConnection("Data Source=database.sqlite;Version=3;");
        /// <summary>
        /// Values cached from the first tbl_sms row by setSmsInfo: account name and password,
        /// sender number, and the borrower and sponsor message templates. They stay null until
        /// setSmsInfo finds a row.
        /// </summary>
        string user;
        string pass;
        string phone;
        string api;
        string borrower;
        string sponsor;

        #region MethodBtn

        /// <summary>
        /// Fills the settings boxes from the database as soon as the control is shown.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
         
            loadSmsInfo();
        }

        /// <summary>
        /// Opens a fixed web address with the shell, which normally launches the default browser.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.loan-software.example/");
        }

        /// <summary>
        /// Queries the SMS account balance and colours txtPrice by band. Credentials come from the
        /// database through setSmsInfo, not from the unsaved text boxes, so edits must be saved
        /// before they take effect here.
        /// </summary>
        private void btnGetprice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                setSmsInfo();
                String text = null;
                // Both values are percent-escaped by encodeQuery, so characters such as & or
                // spaces in a password cannot break the query string.
                string url = "http://kaviyansms.com/webservice/rest/user_info?login_username=" + encodeQuery(user) + "&login_password=" + encodeQuery(pass);
                using (var webClient = new System.Net.WebClient())
                {
                    text = webClient.DownloadString(url);
                }
                JObject json = JObject.Parse(text);
                // The service reports success as a boolean that JToken.ToString renders as "True".
                // A missing "result" key throws a NullReferenceException, which the outer catch
                // shows as a message.
                if (json["result"].ToString() == "True")
                {
                    string cash = json["list"]["cash"].ToString();
                    try
                    {
                        // Convert.ToInt32 throws on non-integer text or values beyond Int32 range.
                        // That lands in the inner catch, which shows the credentials message
                        // rather than the raw error.
                        int intValue = Convert.ToInt32(cash);
                        // The three bands are exclusive and cover every integer: below 100000,
                        // 100000 to 199999, and 200000 or more. For example, a cash value of
                        // 150000 takes the second colour only.
                        if (intValue < 100000)
                        {
                            txtPrice.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#E64C3C");
                            txtPrice.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#000");
                        }
                        if (intValue >= 100000 && intValue < 200000)
                        {
                            txtPrice.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#F6B100");
                            txtPrice.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#000");
                        }
                        if (intValue >= 200000)
                        {
                            txtPrice.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#0AA34E");
                            txtPrice.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#000");
                        }
                        // "N0" formats with group separators and no decimals under the current
                        // culture, so 150000 becomes "150,000" in an English culture, followed by
                        // a currency suffix.
                        txtPrice.Text = intValue.ToString("N0") + " ريال ";
                    }
                    catch (Exception) {
                        MessageBox.Show("لطفا نام کاربری و کلمه عبور خود را چک کنید");
                    }
                }
                else
                {
                    MessageBox.Show(json["error"].ToString());
                }
            }catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Each tag handler copies the text of its tag element to the clipboard, so the placeholder
        /// can be pasted into a template.
        /// </summary>
        private void tagName_Click(object sender, RoutedEventArgs e)
        {
            copyToClipboard(tagNameText.Text);
        }
        private void tagNationalcode_Click(object sender, RoutedEventArgs e)
        {
            copyToClipboard(tagNationalcodeText.Text);
        }
        private void tagTell_Click(object sender, RoutedEventArgs e)
        {
            copyToClipboard(tagTellText.Text);
        }
        private void tagPhone_Click(object sender, RoutedEventArgs e)
        {
            copyToClipboard(tagPhoneText.Text);
        }
        private void tagAddress_Click(object sender, RoutedEventArgs e)
        {
            copyToClipboard(tagAddressText.Text);
        }
        private void tagDesc_Click(object sender, RoutedEventArgs e)
        {
            copyToClipboard(tagDescText.Text);
        }

        /// <summary>
        /// Any clipboard exception is swallowed, so a failed copy does nothing visible and never
        /// interrupts the user.
        /// </summary>
        private void copyToClipboard(string arg)
        {
            try
            {
                Clipboard.SetText(arg);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the account name, password and sender number to the tbl_sms row with sms_id '1'
        /// and clears sms_api. The templates are saved separately by btnSaveText_Click.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (SQLiteConnection c = new SQLiteConnection(dbConnectionString))
                {
                    // Values go in as parameters, so quotes in a password cannot alter the SQL.
                    string query = "UPDATE `tbl_sms` SET `sms_user` = @user, `sms_pass` = @pass, `sms_api` = '', `sms_phone` = @phone WHERE `sms_id` = '1'; ";
                    c.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(query, c))
                    {
                        cmd.Parameters.AddWithValue("@user", txtUser.Text);
                        cmd.Parameters.AddWithValue("@pass", txtPass.Text);
                        cmd.Parameters.AddWithValue("@phone", txtPhone.Text);
                        cmd.ExecuteNonQuery();
                        MessageBox.Show("ذخیره شد");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Reads the first row that tbl_sms returns into the five text boxes. If the table is
        /// empty, the boxes keep their current text.
        /// </summary>
        private void loadSmsInfo()
        {
            try
            {
                using (SQLiteConnection c = new SQLiteConnection(dbConnectionString))
                {
                    string query = "SELECT * FROM  `tbl_sms` LIMIT 0, 1;";
                    c.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(query, c))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                txtUser.Text = reader["sms_user"].ToString();
                                txtPass.Text = reader["sms_pass"].ToString();
                                txtPhone.Text = reader["sms_phone"].ToString();
                                txtSponsor.Text = reader["sms_sponsor"].ToString();
                                txtBorrower.Text = reader["sms_borrower"].ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Runs an UPDATE on the tbl_sms row with sms_id '1'. setSql is spliced into the SQL text,
        /// so callers pass fixed column assignments and supply the values through parameters.
        /// Errors are shown in a message box, not thrown.
        /// </summary>
        private void saveChng(string setSql, params SQLiteParameter[] parameters)
        {
            try
            {
                using (SQLiteConnection c = new SQLiteConnection(dbConnectionString))
                {
                    string query = "UPDATE `tbl_sms` SET " + setSql + " WHERE `sms_id` = '1'; ";
                    c.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(query, c))
                    {
                        cmd.Parameters.AddRange(parameters);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Stores both template texts in one UPDATE through saveChng.
        /// </summary>
        private void btnSaveText_Click(object sender, RoutedEventArgs e)
        {
            string s = txtSponsor.Text;
            string b = txtBorrower.Text;

            saveChng("`sms_sponsor` = @sponsor, `sms_borrower` = @borrower", new SQLiteParameter("@sponsor", s), new SQLiteParameter("@borrower", b));
        }

        private void tagNameMain_Click(object sender, RoutedEventArgs e)
        {
            copyToClipboard(tagNameTextMain.Text);
        }

        /// <summary>
        /// Opens the sample spreadsheet from the "sample" folder beside the running assembly with
        /// its associated program.
        /// </summary>
        private void btnCsvSample_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "sample/sms_group.xlsx"));
        }

        /// <summary>
        /// Bulk-sends SMS for every row of a chosen Excel file. The handler returns early when no
        /// recipient checkbox is ticked or the dialog is cancelled.
        /// </summary>
        private void btnSelectSend_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("لطفا فایل را انتخاب کنید و\n تا اتمام ارسال پیامک صبر کنید");
            if (chkBorrower.IsChecked == false && chkSponsor1.IsChecked == false && chkSponsor2.IsChecked == false && chkSponsor3.IsChecked == false && chkSponsor4.IsChecked == false && chkSponsor5.IsChecked == false)
            {
                MessageBox.Show("لطفا یکی از موارد مرحله اول را انتخاب کنید");
                return;
            }
            string path = string.Empty;
            OpenFileDialog op = new OpenFileDialog();
            op.DefaultExt = ".xlsx";
            op.Filter = "Excel Files|*.xls;*.xlsx;*.xlsm";
            #region Bind Select Folder
            // ShowDialog returns bool?, so comparing with true treats both false and null as a
            // cancel.
            if (op.ShowDialog() == true)
            {
                path = op.FileName;
            }
            else
            {
                return;
            }
            #endregion Bind Select Folder
            // Uses the ACE OLEDB provider. HDR=YES makes the first sheet row a header that is not
            // returned as data, and ImportMixedTypes=Text reads mixed columns as text so a
            // facility number is not coerced to a number.
            System.Data.OleDb.OleDbConnection excel_con = new System.Data.OleDb.OleDbConnection(@"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + path + ";Extended Properties=\"Excel 12.0 Macro;HDR = YES;ImportMixedTypes=Text;TypeGuessRows=0\"");
            // Only the sheet named Sheet1 is read. Another sheet name makes ExecuteReader throw,
            // which the catch below reports.
            System.Data.OleDb.OleDbCommand excel_cmd = new System.Data.OleDb.OleDbCommand("select * from [Sheet1$]", excel_con);
            try
            {
                excel_con.Open();
                System.Data.OleDb.OleDbDataReader dReader = excel_cmd.ExecuteReader();
                string borrowerCode = string.Empty;
                string sponsor1Code = string.Empty;
                string sponsor2Code = string.Empty;
                string sponsor3Code = string.Empty;
                string sponsor4Code = string.Empty;
                string sponsor5Code = string.Empty;
                string borrowerPhone = string.Empty;
                string sponsor1Phone = string.Empty;
                string sponsor2Phone = string.Empty;
                string sponsor3Phone = string.Empty;
                string sponsor4Phone = string.Empty;
                string sponsor5Phone = string.Empty;

                // One pass per data row. Each row is processed separately for the borrower and
                // each of the five sponsor slots.
                while (dReader.Read())
                {
                    // Phones are reset on every row, so a role that is unchecked or has no code on
                    // this row cannot resend an earlier row's recipient. The Code variables are
                    // only read right after they are assigned, so they need no reset.
                    borrowerPhone = sponsor1Phone = sponsor2Phone = sponsor3Phone = sponsor4Phone = sponsor5Phone = string.Empty;
                    // Column 0 is the facility number, which is used as the key into
                    // tbl_facilities.
                    string facilityNumber = dReader[0].ToString();
                    string borrowerNote = string.Empty;
                    string sponsor1Note = string.Empty;
                    string sponsor2Note = string.Empty;
                    string sponsor3Note = string.Empty;
                    string sponsor4Note = string.Empty;
                    string sponsor5Note = string.Empty;
                    if (chkBorrower.IsChecked == true)
                    {
                        // An empty code means the facility row is missing or has no borrower, and
                        // the role is then skipped for this row.
                        borrowerCode = selectSQLITE("tbl_facilities", "`faci_number` = @faciNumber ", "faci_borrower", new SQLiteParameter("@faciNumber", facilityNumber));
                        if (borrowerCode != "")
                        {
                            // The comma and the "&" are appended here and removed below before
                            // sending. For example, a note built as "note_arr[]=Hi&" is sent as
                            // "note_arr[]=Hi".
                            borrowerPhone = selectSQLITE("tbl_users", "`user_code` = @userCode ", "user_phone", new SQLiteParameter("@userCode", borrowerCode)) + ",";
                            // selectSMScontent opens the shared connection after selectSQLITE has
                            // closed it, so the two calls must stay in this order and must not
                            // overlap.
                            borrowerNote = "note_arr[]=" + encodeQuery(selectSMScontent(borrowerCode, "borrower", facilityNumber)) + "&";
                        }
                    }
                    // Same lookup as for the borrower, using the sponsor template and the
                    // faci_sponsor1 to faci_sponsor5 columns in turn.
                    if (chkSponsor1.IsChecked == true)
                    {
                        sponsor1Code = selectSQLITE("tbl_facilities", "`faci_number` = @faciNumber ", "faci_sponsor1", new SQLiteParameter("@faciNumber", facilityNumber));
                        if (sponsor1Code != "")
                        {
                            sponsor1Phone = selectSQLITE("tbl_users", "`user_code` = @userCode ", "user_phone", new SQLiteParameter("@userCode", sponsor1Code)) + ",";
                            sponsor1Note = "note_arr[]=" + encodeQuery(selectSMScontent(sponsor1Code, "sponsor", facilityNumber)) + "&";
                        }
                    }
                    if (chkSponsor2.IsChecked == true)
                    {
                        sponsor2Code = selectSQLITE("tbl_facilities", "`faci_number` = @faciNumber ", "faci_sponsor2", new SQLiteParameter("@faciNumber", facilityNumber));
                        if (sponsor2Code != "")
                        {
                            sponsor2Phone = selectSQLITE("tbl_users", "`user_code` = @userCode ", "user_phone", new SQLiteParameter("@userCode", sponsor2Code)) + ",";
                            sponsor2Note = "note_arr[]=" + encodeQuery(selectSMScontent(sponsor2Code, "sponsor", facilityNumber)) + "&";
                        }
                    }
                    if (chkSponsor3.IsChecked == true)
                    {
                        sponsor3Code = selectSQLITE("tbl_facilities", "`faci_number` = @faciNumber ", "faci_sponsor3", new SQLiteParameter("@faciNumber", facilityNumber));
                        if (sponsor3Code != "")
                        {
                            sponsor3Phone = selectSQLITE("tbl_users", "`user_code` = @userCode ", "user_phone", new SQLiteParameter("@userCode", sponsor3Code)) + ",";
                            sponsor3Note = "note_arr[]=" + encodeQuery(selectSMScontent(sponsor3Code, "sponsor", facilityNumber)) + "&";
                        }
                    }
                    if (chkSponsor4.IsChecked == true)
                    {
                        sponsor4Code = selectSQLITE("tbl_facilities", "`faci_number` = @faciNumber ", "faci_sponsor4", new SQLiteParameter("@faciNumber", facilityNumber));
                        if (sponsor4Code != "")
                        {
                            sponsor4Phone = selectSQLITE("tbl_users", "`user_code` = @userCode ", "user_phone", new SQLiteParameter("@userCode", sponsor4Code)) + ",";
                            sponsor4Note = "note_arr[]=" + encodeQuery(selectSMScontent(sponsor4Code, "sponsor", facilityNumber)) + "&";
                        }
                    }
                    if (chkSponsor5.IsChecked == true)
                    {
                        sponsor5Code = selectSQLITE("tbl_facilities", "`faci_number` = @faciNumber ", "faci_sponsor5", new SQLiteParameter("@faciNumber", facilityNumber));
                        if (sponsor5Code != "")
                        {
                            sponsor5Phone = selectSQLITE("tbl_users", "`user_code` = @userCode ", "user_phone", new SQLiteParameter("@userCode", sponsor5Code)) + ",";
                            sponsor5Note = "note_arr[]=" + encodeQuery(selectSMScontent(sponsor5Code, "sponsor", facilityNumber)) + "&";
                        }
                    }

                    // Each non-empty role sends its own request, so up to six messages go out per
                    // row. A failed send throws and stops all later rows, while messages already
                    // sent stay sent.
                    if (borrowerPhone != string.Empty)
                    {
                        borrowerPhone = borrowerPhone.Substring(0, borrowerPhone.Length - 1);
                        borrowerNote = borrowerNote.Substring(0, borrowerNote.Length - 1);
                        sentSMS(borrowerPhone, borrowerNote);
                    }
                    if (sponsor1Phone != string.Empty)
                    {
                        sponsor1Phone = sponsor1Phone.Substring(0, sponsor1Phone.Length - 1);
                        sponsor1Note = sponsor1Note.Substring(0, sponsor1Note.Length - 1);
                        sentSMS(sponsor1Phone, sponsor1Note);
                    }
                    if (sponsor2Phone != string.Empty)
                    {
                        sponsor2Phone = sponsor2Phone.Substring(0, sponsor2Phone.Length - 1);
                        sponsor2Note = sponsor2Note.Substring(0, sponsor2Note.Length - 1);
                        sentSMS(sponsor2Phone, sponsor2Note);
                    }
                    if (sponsor3Phone != string.Empty)
                    {
                        sponsor3Phone = sponsor3Phone.Substring(0, sponsor3Phone.Length - 1);
                        sponsor3Note = sponsor3Note.Substring(0, sponsor3Note.Length - 1);
                        sentSMS(sponsor3Phone, sponsor3Note);
                    }
                    if (sponsor4Phone != string.Empty)
                    {
                        sponsor4Phone = sponsor4Phone.Substring(0, sponsor4Phone.Length - 1);
                        sponsor4Note = sponsor4Note.Substring(0, sponsor4Note.Length - 1);
                        sentSMS(sponsor4Phone, sponsor4Note);
                    }
                    if (sponsor5Phone != string.Empty)
                    {
                        sponsor5Phone = sponsor5Phone.Substring(0, sponsor5Phone.Length - 1);
                        sponsor5Note = sponsor5Note.Substring(0, sponsor5Note.Length - 1);
                        sentSMS(sponsor5Phone, sponsor5Note);
                    }


                }
                // Shown only when every row finished without an exception.
                MessageBox.Show("پیامک با موفقیت ارسال گردید\nبرای مشاهده گزارش ارسال ها به پنل سامانه مراجعه فرمایید", "حله");
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
                return;
            }
            finally
            {
                excel_con.Close();
                // Closes the shared connection in case a lookup threw while it was open, so the
                // next run does not find it already open.
                sqliteCon.Close();
            }
        }
        #endregion MethodBtn

        #region Method
        /// <summary>
        /// Builds the message text for one recipient. setSmsInfo first reloads both templates from
        /// tbl_sms, which matters because the Replace calls below overwrite the template fields,
        /// and without the reload later recipients would reuse the previous person's values.
        /// Returns an empty string when no tbl_users row matches userCode, or when type is neither
        /// "sponsor" nor "borrower".
        /// </summary>
        string selectSMScontent(string userCode,string type,string faciNumber) {
            setSmsInfo();
            string x = string.Empty;
            // Opens the shared field connection. The caller must not already have it open.
            sqliteCon.Open();
            string userInfo = "SELECT * FROM `tbl_users` WHERE `user_code` = @userCode LIMIT 0, 1";
            SQLiteCommand cmdUserInfo = new SQLiteCommand(userInfo, sqliteCon);
            cmdUserInfo.Parameters.AddWithValue("@userCode", userCode);
            cmdUserInfo.ExecuteNonQuery();
            SQLiteDataReader readerUserInfo = cmdUserInfo.ExecuteReader();
            // LIMIT 0, 1 gives at most one row, so this loop runs once or not at all.
            while (readerUserInfo.Read())
            {
                string userName = readerUserInfo["user_name"].ToString();
                string user_nationalcode = readerUserInfo["user_nationalcode"].ToString();
                string user_tell = readerUserInfo["user_tell"].ToString();
                string user_phone = readerUserInfo["user_phone"].ToString();
                string user_address = readerUserInfo["user_address"].ToString();
                string user_desc = readerUserInfo["user_desc"].ToString();
         
                // Sponsor and borrower templates accept the same seven placeholders for the
                // recipient's name, national code, tell, phone, address, desc and the facility
                // number. Only the sponsor template also accepts the borrower-name placeholder.
                if(type == "sponsor")
                {
                    if (sponsor.Contains("[نام]"))
                    {
                        sponsor = sponsor.Replace("[نام]", userName);
                    }
                    if (sponsor.Contains("[کد ملی]"))
                    {
                        sponsor = sponsor.Replace("[کد ملی]", user_nationalcode);
                    }
                    if (sponsor.Contains("[شماره تلفن]"))
                    {
                        sponsor = sponsor.Replace("[شماره تلفن]", user_tell);
                    }
                    if (sponsor.Contains("[موبایل]"))
                    {
                        sponsor = sponsor.Replace("[موبایل]", user_phone);
                    }
                    if (sponsor.Contains("[آدرس]"))
                    {
                        sponsor = sponsor.Replace("[آدرس]", user_address);
                    }
                    if (sponsor.Contains("[توضیحات]"))
                    { 
                        sponsor = sponsor.Replace("[توضیحات]", user_desc);
                    }
                    if (sponsor.Contains("[شماره تسهیلات]"))
                    { 
                        sponsor = sponsor.Replace("[شماره تسهیلات]", faciNumber);
                    }
                    // The sponsor message can name the borrower, which needs two more queries on
                    // the same open connection.
                    if (sponsor.Contains("[نام وام گیرنده]"))
                    {
                        try
                        {
                            string borrowerCode = string.Empty;
                            string borrowerInfo = "SELECT * FROM `tbl_facilities` WHERE  `faci_number` = @faciNumber LIMIT 0, 1";
                            SQLiteCommand cmdBorrowerInfo = new SQLiteCommand(borrowerInfo, sqliteCon);
                            cmdBorrowerInfo.Parameters.AddWithValue("@faciNumber", faciNumber);
                            cmdBorrowerInfo.ExecuteNonQuery();
                            SQLiteDataReader readerBorrowerInfo = cmdBorrowerInfo.ExecuteReader();
                            // Leaves borrowerCode empty when the facility has no row.
                            while (readerBorrowerInfo.Read())
                            {
                                borrowerCode = readerBorrowerInfo["faci_borrower"].ToString();
                            }
                            string borrowerName = string.Empty;
                            // The subquery requires both the facility number and the borrower code
                            // to match. If nothing matches, borrowerName stays empty and the
                            // placeholder is replaced with empty text.
                            string borrowerUser = "SELECT `user_name` FROM `tbl_users` WHERE user_code = (SELECT faci_borrower FROM `tbl_facilities` WHERE faci_number = @faciNumber AND faci_borrower = @borrowerCode );";
                            SQLiteCommand cmdBorrowerUser = new SQLiteCommand(borrowerUser, sqliteCon);
                            cmdBorrowerUser.Parameters.AddWithValue("@faciNumber", faciNumber);
                            cmdBorrowerUser.Parameters.AddWithValue("@borrowerCode", borrowerCode);
                            cmdBorrowerUser.ExecuteNonQuery();
                            SQLiteDataReader readerBorrowerUser = cmdBorrowerUser.ExecuteReader();
                            while (readerBorrowerUser.Read())
                            {
                                borrowerName = readerBorrowerUser["user_name"].ToString();
                            }
                            sponsor = sponsor.Replace("[نام وام گیرنده]", borrowerName);
                        }catch(Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                    x = sponsor;
                }
                else if (type == "borrower")
                {

                    if (borrower.Contains("[نام]"))
                    {
                        borrower = borrower.Replace("[نام]", userName);
                    }
                    if (borrower.Contains("[کد ملی]"))
                    {
                        borrower = borrower.Replace("[کد ملی]", user_nationalcode);
                    }
                    if (borrower.Contains("[شماره تلفن]"))
                    {
                        borrower = borrower.Replace("[شماره تلفن]", user_tell);
                    }
                    if (borrower.Contains("[موبایل]"))
                    {
                        borrower = borrower.Replace("[موبایل]", user_phone);
                    }
                    if (borrower.Contains("[آدرس]"))
                    {
                        borrower = borrower.Replace("[آدرس]", user_address);
                    }
                    if (borrower.Contains("[توضیحات]"))
                    {
                        borrower = borrower.Replace("[توضیحات]", user_desc);
                    }
                    if (borrower.Contains("[شماره تسهیلات]"))
                    {
                        borrower = borrower.Replace("[شماره تسهیلات]", faciNumber);
                    }
                    x = borrower;
                }
            }
            // Closed here on the normal path only. An exception above leaves it open until the
            // send handler's finally closes it.
            sqliteCon.Close();
            return x;
        }
        /// <summary>
        /// Returns the given field from the first row matching the WHERE clause, or an empty string
        /// when no row matches. Table name and WHERE text are spliced into the SQL, so callers pass
        /// fixed text and put values in parameters. It opens and closes the shared connection, so
        /// it must not be called while that connection is open.
        /// </summary>
        string selectSQLITE(string table,string where,string field, params SQLiteParameter[] parameters)
        {
            string value = string.Empty;
            sqliteCon.Open();
            string query = "SELECT * FROM `"+table+"` WHERE  "+ where + " LIMIT 0, 1";
            SQLiteCommand cmd = new SQLiteCommand(query, sqliteCon);
            cmd.Parameters.AddRange(parameters);
            cmd.ExecuteNonQuery();
            SQLiteDataReader reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                value = reader[field].ToString();
            }
            sqliteCon.Close();

            return value;
        }
        /// <summary>
        /// Sends one SMS through a GET request. smsContent must already be in
        /// "note_arr[]=&lt;escaped text&gt;" form, because it is inserted unescaped right after the
        /// "?".
        /// </summary>
        void sentSMS(string phoneUsers,string smsContent)
        {
            setSmsInfo();
            String text = null;
            string url = "http://kaviyansms.com/webservice/rest/sms_send?"+smsContent+"&login_username=" + encodeQuery(user) + "&login_password=" + encodeQuery(pass) + "&receiver_number="+encodeQuery(phoneUsers)+"&sender_number="+encodeQuery(phone);
            using (var webClient = new System.Net.WebClient())
            {
                text = webClient.DownloadString(url);
            }
            JObject json = JObject.Parse(text);
            // Any reply other than success becomes an exception carrying the service's error text,
            // which aborts the calling send loop.
            if (json["result"].ToString() != "True")
            {
                throw new Exception("ارسال نا موفق" + json["error"]);
            }
        }

        /// <summary>
        /// Maps null to an empty string, then percent-escapes the value for a URL query. For
        /// example, "a b&amp;c" becomes "a%20b%26c".
        /// </summary>
        internal static string encodeQuery(string value)
        {
            return value == null ? string.Empty : Uri.EscapeDataString(value);
        }

        /// <summary>
        /// Loads credentials and both templates from the first tbl_sms row into the fields. It uses
        /// its own local connection, which hides the shared field, so it can run while that field
        /// is open, as it does at the start of selectSMScontent. If no row exists, the fields keep
        /// their previous values. Errors are shown and not thrown, so callers go on with the old
        /// values.
        /// </summary>
        public void setSmsInfo()
        {
            SQLiteConnection sqliteCon = new SQLiteConnection(dbConnectionString);
            try
            {
                sqliteCon.Open();
                string sql = "SELECT * FROM  `tbl_sms` LIMIT 0, 1;";
                SQLiteCommand cmd = new SQLiteCommand(sql, sqliteCon);
                cmd.ExecuteNonQuery();
                SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    user = reader["sms_user"].ToString();
                    pass = reader["sms_pass"].ToString();
                    api = reader["sms_api"].ToString();
                    phone = reader["sms_phone"].ToString();
                    borrower = reader["sms_borrower"].ToString();
                    sponsor = reader["sms_sponsor"].ToString();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                sqliteCon.Close();
            }
        }
        #endregion Method
    }
}
