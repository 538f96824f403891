/*
 * Shows and edits the single configuration record stored in the local SQLite file. On load, loader
 * reads tbl_config into both the display labels and the editable text boxes. The save button
 * writes the text boxes back to the row with config_id 1, then calls loader again so the labels
 * show what was stored. Database errors on either path appear in a message box instead of
 * propagating. Three grid handlers open a web page or show a contact message.
 */
using System;
using System.Data.SQLite;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;

namespace jallelix
{
    /// <summary>
    /// Interaction logic for Home_UserControl.xaml
    /// </summary>
    public partial class Home_UserControl : UserControl
    {
        /// <summary>
        /// Relative path, so the file is resolved against the process's current directory;
        /// MainWindow uses the same string to reach the same file.
        /// </summary>
        string dbConnectionString = "Data Source=database.sqlite;Version=3;";
        public Home_UserControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            loader();
        }

        /// <summary>
        /// Public, and runs both from the Loaded handler and after each successful save.
        /// </summary>
        public void loader()
        {
            try
            {
                SQLiteConnection conn = new SQLiteConnection(dbConnectionString);
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand("select * from `tbl_config`", conn);
                cmd.ExecuteNonQuery();
                SQLiteDataReader dr = cmd.ExecuteReader();
                // Each row overwrites all eight controls, so with several rows the last one read
                // stays on screen; with no rows the controls keep their earlier content.
                while (dr.Read())
                {

                    lblCode.Content = dr["config_code"].ToString();
                    lblName.Content = dr["config_name"].ToString();
                    lblTell.Content = dr["config_tell"].ToString();
                    lblAddress.Content = dr["config_address"].ToString();
                    txtCode.Text = dr["config_code"].ToString();
                    txtName.Text = dr["config_name"].ToString();
                    txtTell.Text = dr["config_tell"].ToString();
                    txtAddress.Text = dr["config_address"].ToString();


                }
                dr.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(dbConnectionString))
                {
                    // The target row is fixed to config_id 1; if that row does not exist the
                    // update matches nothing and no error is raised.
                    String query = "UPDATE `tbl_config` SET `config_code`=@code, `config_name`=@name, `config_tell`=@tell, `config_address`=@address WHERE `config_id` = '1'; ";


                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                    {
                        // Parameters carry the typed text as values, so quotes in a name or
                        // address do not alter the SQL.
                        cmd.Parameters.AddWithValue("@code", txtCode.Text);
                        cmd.Parameters.AddWithValue("@name", txtName.Text);
                        cmd.Parameters.AddWithValue("@tell", txtTell.Text);
                        cmd.Parameters.AddWithValue("@address", txtAddress.Text);

                        cmd.ExecuteNonQuery();
                        // Reloads so the labels match the stored values; loader opens its own
                        // connection while this one is still open.
                        loader();
                    }//End using query


                }


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }//End function

        private void gridIncrement_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Process.Start with a web address hands it to the shell, which opens it in the
            // default browser.
            Process.Start("http://www.kaviyansms.com/");
        }

        private void gridHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start("http://www.branch-help.example/");
        }

        private void gridSupport_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Shows a fixed contact message with its own caption; nothing is read from the
            // database.
            MessageBox.Show("0900-0000-000-پشتیبانی فنی نرم افزار نمونه \n09000000000-پشتیبانی سامانه پیامکی خانم نمونه", "ارتباط با ما");
        }
    }
}
