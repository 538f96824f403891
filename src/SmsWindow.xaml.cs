/*
 * Sends one text message through an HTTP web service and shows a live character and part count as
 * it is typed. The constructor reads sms_user, sms_pass, sms_api and sms_phone from the first row
 * of the local SQLite table tbl_sms into fields that the send button later puts into its request.
 * The receiver comes from lbl_phoneNumber, the body from txt_sms, and the JSON reply decides which
 * message box appears.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Net;

namespace jallelix
{
    /// <summary>
    /// Interaction logic for SmsWindow.xaml
    /// </summary>
    public partial class SmsWindow : Window
    {
        /// <summary>
        /// Set only by setSmsInfo; they stay null if tbl_sms has no rows, because the read loop
        /// then never runs.
        /// </summary>
        String user, pass, phone, api;
        private string dbConnectionString = "Data Source=database.sqlite;Version=3;";

        public SmsWindow()
        {
            InitializeComponent();
            setSmsInfo();
            txt_sms.Focus();
        }
        public void setSmsInfo() 
        {
            using (SQLiteConnection conn = new SQLiteConnection(dbConnectionString))
            {
                try
                {
                    conn.Open();
                   
                    // LIMIT 0, 1 returns at most the first row, so at most one set of values is
                    // read.
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM  `tbl_sms` LIMIT 0, 1;", conn))
                    {
                        cmd.ExecuteNonQuery();     
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                user = reader["sms_user"].ToString();
                                pass = reader["sms_pass"].ToString();
                                api = reader["sms_api"].ToString();
                                phone = reader["sms_phone"].ToString();
                            }
                        }
                    }
                    conn.Close();
                }
                catch (Exception w)
                {
                    // Any failure to open or query, such as a missing table, is shown to the user
                    // and leaves the fields unset.
                    MessageBox.Show(w.Message);
                }
            }
        }

        /// <summary>
        /// The checks run in order and each later match overwrites lblCount, so the last threshold
        /// passed wins. For 140 characters, &gt;70 and &gt;132 pass and &gt;198 fails, giving 3. At
        /// zero characters no check passes and lblCount keeps its earlier value.
        /// </summary>
        private void txt_sms_TextChanged(object sender, TextChangedEventArgs e)
        {
            int charCount = txt_sms.Text.Length;

            if (charCount > 0 && charCount <= 70)
            {
                lblCount.Content = 1;
            }
            if (charCount > 70)
            {
                lblCount.Content = 2;
            }
            if (charCount > 132)
            {
                lblCount.Content = 3;
            }
            if (charCount > 198)
            {
                lblCount.Content = 4;
            }
            if (charCount > 264)
            {
                lblCount.Content = 5;
            }
            if (charCount > 330)
            {
                lblCount.Content = 6;
            }
            lblChar.Content = charCount;
        }

        /// <summary>
        /// Repeats the count logic of txt_sms_TextChanged so the labels also refresh when a command
        /// is checked on the text box; any change to the thresholds must be made in both places.
        /// </summary>
        private void txt_sms_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            int charCount = txt_sms.Text.Length;

            if (charCount > 0 && charCount <= 70) {
                lblCount.Content = 1;
            }
            if (charCount > 70)
            {
                lblCount.Content = 2;
            }
            if (charCount > 132) {
                lblCount.Content = 3;
            }
            if (charCount > 198) {
                lblCount.Content = 4;
            }
            if (charCount > 264)
            {
                lblCount.Content = 5;
            }
            if (charCount > 330){
                lblCount.Content = 6;
            }

            lblChar.Content = charCount;
        }

        private void btn_sendSms_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string note = txt_sms.Text;
                string phoneNumb = lbl_phoneNumber.Content.ToString();

                string json = null;

                // Every value travels in the query string: the body is escaped with
                // Uri.EscapeDataString and the other values pass through
                // Sms_UserControl.encodeQuery.
                string url = "http://kaviyansms.com/webservice/rest/sms_send?note_arr[]=" + Uri.EscapeDataString(note) + "&login_username=" + Sms_UserControl.encodeQuery(user) + "&login_password=" + Sms_UserControl.encodeQuery(pass) + "&receiver_number=" + Sms_UserControl.encodeQuery(phoneNumb) + "&sender_number=" + Sms_UserControl.encodeQuery(phone);

                using (var client = new WebClient())
                {
                    // Blocking call: the window stays unresponsive until the reply arrives or the
                    // request fails into the catch below.
                    json = client.DownloadString(url);
                }

                JObject obj = JObject.Parse(json);

                // The result is compared as text. If the field is missing, ToString on null throws
                // and the catch shows the error. Any value other than True or False shows nothing.
                if (((obj["result"].ToString()) == "True"))
                {
                    // On success, the reply's list field becomes the message box caption.
                    MessageBox.Show("پیامک با موفقیت ارسال گردید", (obj["list"].ToString()));
                }
                else if ((obj["result"].ToString()) == "False") 
                {
                    MessageBox.Show("ارسال نا موفق" + obj["error"]);
                }
            }
            catch (Exception w)
            {
                MessageBox.Show(w.Message);
            }
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
