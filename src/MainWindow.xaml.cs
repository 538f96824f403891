/*
 * Main window that swaps views inside a single contentControl. Each navigation button, and each
 * function-key case in Window_KeyDown, builds a new instance of a view user control and places it
 * there, so a view's state is not kept when the user switches away and back. The buttons also set
 * pgTitle; the key shortcuts leave it unchanged. On load the window shows the home view and puts
 * the number of rows in tbl_users into totalUsers; the refresh image repeats that count on demand.
 */
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace jallelix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        string dbConnectionString = "Data Source=database.sqlite;Version=3;";

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The home view runs its own read of tbl_config from its Loaded handler once it is
            // placed here.
            Home_UserControl hc = new Home_UserControl();
            contentControl.Content = hc;

            loader();

        }

        /// <summary>
        /// COUNT(*) always returns one row, so ExecuteScalar gives a number: an empty table shows
        /// "0". If the open or the query throws, the label keeps its previous value.
        /// </summary>
        private void loader()
        {
            SQLiteConnection conn = new SQLiteConnection(dbConnectionString);
            try
            {
                conn.Open();
                SQLiteCommand cmdCount = new SQLiteCommand("SELECT COUNT(*) FROM  `tbl_users`", conn);
                totalUsers.Content = cmdCount.ExecuteScalar().ToString();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Closed on every path, also when the open or the query throws.
                conn.Close();
            }


        }

        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            Home_UserControl hc = new Home_UserControl();
            contentControl.Content = hc;
            pgTitle.Content = "پیشخوان: خوش آمدید";
        }

        private void btnUsers_Click(object sender, RoutedEventArgs e)
        {
            Users_UserControl uc = new Users_UserControl();
            contentControl.Content = uc;
            pgTitle.Content = "مشتریان: دقت فرمایید که شماره مشتری تکراری نباشد ";
        }

        private void btnFacilities_Click(object sender, RoutedEventArgs e)
        {
            Facilities_UserControl uc = new Facilities_UserControl();
            contentControl.Content = uc;
            pgTitle.Content = "تسهیلات: این قسمت بر اساس شماره مشتری کار می کند";
        }

        private void brnSms_Click(object sender, RoutedEventArgs e)
        {
            Sms_UserControl uc = new Sms_UserControl();
            contentControl.Content = uc;
            pgTitle.Content = "پیامک: برای ارسال پیامک گروهی فقط شماره وام، در اکسل وارد شود";
        }

        private void btnDatabase_Click(object sender, RoutedEventArgs e)
        {
            Database_UserControl hc = new Database_UserControl();
            contentControl.Content = hc;
            pgTitle.Content = "بانک اطلاعاتی: هر ماه نسخه پشتیبان از سیستم ایجاد کنید";
        }

        private void btnExite_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application, not only this window.
            Application.Current.Shutdown();

        }

        private void tashilatbank_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.branch-help.example/");
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            

            // Matches on SystemKey, which WPF fills only when the key arrives as a system key, as
            // when Alt is held: Alt+F2 gives "F2". For a plain F2 press SystemKey is None and no
            // case matches.
            switch (e.SystemKey.ToString())
            {
                // These branches swap the view but, unlike the buttons, do not update pgTitle.
                case "F1":
                    Home_UserControl hc = new Home_UserControl();
                    contentControl.Content = hc;
                    break;
                case "F2":
                    Users_UserControl uc = new Users_UserControl();
                    contentControl.Content = uc;
                    break;
                case "F3":
                    Facilities_UserControl uc2 = new Facilities_UserControl();
                    contentControl.Content = uc2;
                    break;
                case "F5":
                    Sms_UserControl uc3 = new Sms_UserControl();
                    contentControl.Content = uc3;
                    break;
                case "F6":
                    Database_UserControl uc4 = new Database_UserControl();
                    contentControl.Content = uc4;
                    break;
                // Reached by Alt+F4 and shuts the application down in the same way as the exit
                // button.
                case "F4":
                    Application.Current.Shutdown();
                    break;

            }
        }

        /// <summary>
        /// Recounts the rows of tbl_users so totalUsers reflects rows added since the window
        /// loaded.
        /// </summary>
        private void imgRefresh_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            loader();
        }
    }
}
