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

        string dbConnectionString = "Data Source=database.sqlite;Version=3;";
        SQLiteConnection sqliteCon = new SQLiteConnection("Data Source=database.sqlite;Version=3;");
        string user;
        string pass;
        string phone;
        string api;
        string borrower;
        string sponsor;

        #region MethodBtn

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
         
            loadSmsInfo();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.loan-software.example/");
        }

        private void btnGetprice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                setSmsInfo();
                String text = null;
                string url = "http://kaviyansms.com/webservice/rest/user_info?login_username=" + encodeQuery(user) + "&login_password=" + encodeQuery(pass);
                using (var webClient = new System.Net.WebClient())
                {
                    text = webClient.DownloadString(url);
                }
                JObject json = JObject.Parse(text);
                if (json["result"].ToString() == "True")
                {
                    string t = json["list"]["cash"].ToString();
                    try
                    {
                        int intValue = Convert.ToInt32(t);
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

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (SQLiteConnection c = new SQLiteConnection(dbConnectionString))
                {
                    string x = "UPDATE `tbl_sms` SET `sms_user` = @user, `sms_pass` = @pass, `sms_api` = '', `sms_phone` = @phone WHERE `sms_id` = '1'; ";
                    c.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(x, c))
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
        private void loadSmsInfo()
        {
            try
            {
                using (SQLiteConnection c = new SQLiteConnection(dbConnectionString))
                {
                    string x = "SELECT * FROM  `tbl_sms` LIMIT 0, 1;";
                    c.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(x, c))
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
        private void saveChng(string whereSql, params SQLiteParameter[] parameters)
        {
            try
            {
                using (SQLiteConnection c = new SQLiteConnection(dbConnectionString))
                {
                    string x = "UPDATE `tbl_sms` SET " + whereSql + " WHERE `sms_id` = '1'; ";
                    c.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(x, c))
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
        private void btnSaveText_Click(object sender, RoutedEventArgs e)
        {
            string s = txtSponsor.Text.ToString();
            string b = txtBorrower.Text.ToString();

            saveChng("`sms_sponsor` = @sponsor, `sms_borrower` = @borrower", new SQLiteParameter("@sponsor", s), new SQLiteParameter("@borrower", b));
        }

        private void tagNameMain_Click(object sender, RoutedEventArgs e)
        {
            copyToClipboard(tagNameTextMain.Text);
        }

        private void btnCsvSample_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "sample/sms_group.xlsx"));
        }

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
            if (op.ShowDialog() == true)
            {
                path = op.FileName;
            }
            else
            {
                return;
            }
            #endregion Bind Select Folder
            System.Data.OleDb.OleDbConnection excel_con = new System.Data.OleDb.OleDbConnection(@"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + path + ";Extended Properties=\"Excel 12.0 Macro;HDR = YES;ImportMixedTypes=Text;TypeGuessRows=0\"");
            System.Data.OleDb.OleDbCommand oconn = new System.Data.OleDb.OleDbCommand("select * from [Sheet1$]", excel_con);
            try
            {
                excel_con.Open();
                System.Data.OleDb.OleDbDataReader dReader;
                dReader = oconn.ExecuteReader();
                string borrowerContent = string.Empty;
                string sponsor1Content = string.Empty;
                string sponsor2Content = string.Empty;
                string sponsor3Content = string.Empty;
                string sponsor4Content = string.Empty;
                string sponsor5Content = string.Empty;
                string borrowerPhone = string.Empty;
                string sponsor1Phone = string.Empty;
                string sponsor2Phone = string.Empty;
                string sponsor3Phone = string.Empty;
                string sponsor4Phone = string.Empty;
                string sponsor5Phone = string.Empty;

                while (dReader.Read())
                {
                    borrowerPhone = sponsor1Phone = sponsor2Phone = sponsor3Phone = sponsor4Phone = sponsor5Phone = string.Empty;
                    string checkExitFacilities = dReader[0].ToString();
                    string whereBorrower = string.Empty;
                    string whereSponsor1 = string.Empty;
                    string whereSponsor2 = string.Empty;
                    string whereSponsor3 = string.Empty;
                    string whereSponsor4 = string.Empty;
                    string whereSponsor5 = string.Empty;
                    if (chkBorrower.IsChecked == true)
                    {
                        borrowerContent = selectSQLITE("tbl_facilities", "`faci_number` = @faciNumber ", "faci_borrower", new SQLiteParameter("@faciNumber", checkExitFacilities));
                        if (borrowerContent != "")
                        {
                            borrowerPhone = selectSQLITE("tbl_users", "`user_code` = @userCode ", "user_phone", new SQLiteParameter("@userCode", borrowerContent)) + ",";
                            whereBorrower = "note_arr[]=" + encodeQuery(selectSMScontent(borrowerContent, "borrower", checkExitFacilities)) + "&";
                        }
                    }
                    if (chkSponsor1.IsChecked == true)
                    {
                        sponsor1Content = selectSQLITE("tbl_facilities", "`faci_number` = @faciNumber ", "faci_sponsor1", new SQLiteParameter("@faciNumber", checkExitFacilities));
                        if (sponsor1Content != "")
                        {
                            sponsor1Phone = selectSQLITE("tbl_users", "`user_code` = @userCode ", "user_phone", new SQLiteParameter("@userCode", sponsor1Content)) + ",";
                            whereSponsor1 = "note_arr[]=" + encodeQuery(selectSMScontent(sponsor1Content, "sponsor", checkExitFacilities)) + "&";
                        }
                    }
                    if (chkSponsor2.IsChecked == true)
                    {
                        sponsor2Content = selectSQLITE("tbl_facilities", "`faci_number` = @faciNumber ", "faci_sponsor2", new SQLiteParameter("@faciNumber", checkExitFacilities));
                        if (sponsor2Content != "")
                        {
                            sponsor2Phone = selectSQLITE("tbl_users", "`user_code` = @userCode ", "user_phone", new SQLiteParameter("@userCode", sponsor2Content)) + ",";
                            whereSponsor2 = "note_arr[]=" + encodeQuery(selectSMScontent(sponsor2Content, "sponsor", checkExitFacilities)) + "&";
                        }
                    }
                    if (chkSponsor3.IsChecked == true)
                    {
                        sponsor3Content = selectSQLITE("tbl_facilities", "`faci_number` = @faciNumber ", "faci_sponsor3", new SQLiteParameter("@faciNumber", checkExitFacilities));
                        if (sponsor3Content != "")
                        {
                            sponsor3Phone = selectSQLITE("tbl_users", "`user_code` = @userCode ", "user_phone", new SQLiteParameter("@userCode", sponsor3Content)) + ",";
                            whereSponsor3 = "note_arr[]=" + encodeQuery(selectSMScontent(sponsor3Content, "sponsor", checkExitFacilities)) + "&";
                        }
                    }
                    if (chkSponsor4.IsChecked == true)
                    {
                        sponsor4Content = selectSQLITE("tbl_facilities", "`faci_number` = @faciNumber ", "faci_sponsor4", new SQLiteParameter("@faciNumber", checkExitFacilities));
                        if (sponsor4Content != "")
                        {
                            sponsor4Phone = selectSQLITE("tbl_users", "`user_code` = @userCode ", "user_phone", new SQLiteParameter("@userCode", sponsor4Content)) + ",";
                            whereSponsor4 = "note_arr[]=" + encodeQuery(selectSMScontent(sponsor4Content, "sponsor", checkExitFacilities)) + "&";
                        }
                    }
                    if (chkSponsor5.IsChecked == true)
                    {
                        sponsor5Content = selectSQLITE("tbl_facilities", "`faci_number` = @faciNumber ", "faci_sponsor5", new SQLiteParameter("@faciNumber", checkExitFacilities));
                        if (sponsor5Content != "")
                        {
                            sponsor5Phone = selectSQLITE("tbl_users", "`user_code` = @userCode ", "user_phone", new SQLiteParameter("@userCode", sponsor5Content)) + ",";
                            whereSponsor5 = "note_arr[]=" + encodeQuery(selectSMScontent(sponsor5Content, "sponsor", checkExitFacilities)) + "&";
                        }
                    }

                    if (borrowerPhone != string.Empty)
                    {
                        borrowerPhone = borrowerPhone.Substring(0, borrowerPhone.Length - 1);
                        whereBorrower = whereBorrower.Substring(0, whereBorrower.Length - 1);
                        sentSMS(borrowerPhone, whereBorrower);
                    }
                    if (sponsor1Phone != string.Empty)
                    {
                        sponsor1Phone = sponsor1Phone.Substring(0, sponsor1Phone.Length - 1);
                        whereSponsor1 = whereSponsor1.Substring(0, whereSponsor1.Length - 1);
                        sentSMS(sponsor1Phone, whereSponsor1);
                    }
                    if (sponsor2Phone != string.Empty)
                    {
                        sponsor2Phone = sponsor2Phone.Substring(0, sponsor2Phone.Length - 1);
                        whereSponsor2 = whereSponsor2.Substring(0, whereSponsor2.Length - 1);
                        sentSMS(sponsor2Phone, whereSponsor2);
                    }
                    if (sponsor3Phone != string.Empty)
                    {
                        sponsor3Phone = sponsor3Phone.Substring(0, sponsor3Phone.Length - 1);
                        whereSponsor3 = whereSponsor3.Substring(0, whereSponsor3.Length - 1);
                        sentSMS(sponsor3Phone, whereSponsor3);
                    }
                    if (sponsor4Phone != string.Empty)
                    {
                        sponsor4Phone = sponsor4Phone.Substring(0, sponsor4Phone.Length - 1);
                        whereSponsor4 = whereSponsor4.Substring(0, whereSponsor4.Length - 1);
                        sentSMS(sponsor4Phone, whereSponsor4);
                    }
                    if (sponsor5Phone != string.Empty)
                    {
                        sponsor5Phone = sponsor5Phone.Substring(0, sponsor5Phone.Length - 1);
                        whereSponsor5 = whereSponsor5.Substring(0, whereSponsor5.Length - 1);
                        sentSMS(sponsor5Phone, whereSponsor5);
                    }


                }
                MessageBox.Show("پیامک با موفقیت ارسال گردید\nبرای مشاهده گزارش ارسال ها به پنل سامانه مراجعه فرمایید", "حله");
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString(), "Error");
                return;
            }
            finally
            {
                excel_con.Close();
                sqliteCon.Close();
            }
        }
        #endregion MethodBtn

        #region Method
        string selectSMScontent(string nationalcode,string type,string faciNumber) {
            setSmsInfo();
            string x = string.Empty;
            sqliteCon.Open();
            string userInfo = "SELECT * FROM `tbl_users` WHERE `user_code` = @userCode LIMIT 0, 1";
            SQLiteCommand cmdUserInfo = new SQLiteCommand(userInfo, sqliteCon);
            cmdUserInfo.Parameters.AddWithValue("@userCode", nationalcode);
            cmdUserInfo.ExecuteNonQuery();
            SQLiteDataReader readerUserInfo = cmdUserInfo.ExecuteReader();
            while (readerUserInfo.Read())
            {
                string userName = readerUserInfo["user_name"].ToString();
                string user_nationalcode = readerUserInfo["user_nationalcode"].ToString();
                string user_tell = readerUserInfo["user_tell"].ToString();
                string user_phone = readerUserInfo["user_phone"].ToString();
                string user_address = readerUserInfo["user_address"].ToString();
                string user_desc = readerUserInfo["user_desc"].ToString();
         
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
                            while (readerBorrowerInfo.Read())
                            {
                                borrowerCode = readerBorrowerInfo["faci_borrower"].ToString();
                            }
                            string borrowerName = string.Empty;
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
            sqliteCon.Close();
            return x;
        }
        string selectSQLITE(string table,string where,string field, params SQLiteParameter[] parameters)
        {
            string x = string.Empty;
            sqliteCon.Open();
            string userInfo = "SELECT * FROM `"+table+"` WHERE  "+ where + " LIMIT 0, 1";
            SQLiteCommand cmdUserInfo = new SQLiteCommand(userInfo, sqliteCon);
            cmdUserInfo.Parameters.AddRange(parameters);
            cmdUserInfo.ExecuteNonQuery();
            SQLiteDataReader readerUserInfo = cmdUserInfo.ExecuteReader();
            while (readerUserInfo.Read())
            {
                x = readerUserInfo[field].ToString();
            }
            sqliteCon.Close();

            return x;
        }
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
            if (json["result"].ToString() != "True")
            {
                throw new Exception("ارسال نا موفق" + json["error"]);
            }
        }

        internal static string encodeQuery(string value)
        {
            return value == null ? string.Empty : Uri.EscapeDataString(value);
        }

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
