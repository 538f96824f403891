/*
 * A WPF control that manages a local SQLite database of users and facilities. It can open a sample
 * workbook, preview an Excel file, and import the first sheet into tbl_users while skipping codes
 * already stored. It can also back up the live database to a chosen path with a date suffix,
 * replace it with a copied file, or empty two tables. Every action reports through log, which
 * appends coloured, time-stamped entries to logBx. The filename field is shared by the preview,
 * backup and restore handlers, and each handler sets it from its own dialog before using it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.IO;
using Newtonsoft.Json;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Reflection;

namespace jallelix
{
    /// <summary>
    /// Interaction logic for Database_UserControl.xaml
    /// </summary>
    public partial class Database_UserControl : System.Windows.Controls.UserControl
    {
        public Database_UserControl()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Holds the last path picked in a preview, backup or restore dialog. Each handler
        /// overwrites it before reading it, so a value left over from an earlier action is never
        /// used.
        /// </summary>
        string filename;
        /// <summary>
        /// This relative Data Source resolves against the process working directory. Restore writes
        /// next to the assembly instead, so the two point at the same file only when the working
        /// directory is the executable's folder.
        /// </summary>
        string dbConnectionString = "Data Source=database.sqlite;Version=3;";
        /// <summary>
        /// Used only by rowCount. ExecuteScalar needs this connection open, and nothing in this
        /// control opens it.
        /// </summary>
        SQLiteConnection sqliteCon = new SQLiteConnection("Data Source=database.sqlite;Version=3;");
        /// <summary>
        /// Supplies the Persian-calendar year, month, day and time parts used in backup names and
        /// log timestamps.
        /// </summary>
        System.Globalization.PersianCalendar pc = new System.Globalization.PersianCalendar();

        private void btnCsvSample_Click(object sender, RoutedEventArgs e)
        {
            // Launches the sample workbook from the sample folder beside the assembly with the
            // system's associated application, purely as a format reference.
            System.Diagnostics.Process.Start(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "sample/users.xlsx"));
            log("فایل نمونه اکسل اجرا شد", "#4EC9B0");
            log("دقت نمایید که فایل های اکسل شما باید طبق نمونه باشد", "#4EC9B0");
            
        }
        public int rowCount()
        {
            // COUNT(user_id) counts rows whose user_id is not null. Convert narrows SQLite's
            // 64-bit result to int.
            return Convert.ToInt32(new SQLiteCommand("SELECT COUNT(`user_id`) FROM `tbl_users`;", sqliteCon).ExecuteScalar());
        }

        private void btnShowExcell_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.DefaultExt = ".xlsx";
            dialog.Filter = "Excel Files|*.xls;*.xlsx;*.xlsm";
            if (dialog.ShowDialog() == true)
            {
                filename = dialog.FileName;
                log("مسیر انتخاب شده شما: " + filename, "#FED14B");
                // Only opens the workbook for viewing. Nothing here reads it into the database.
                System.Diagnostics.Process.Start(filename);
            }
            else
            {
                log("عملیات متوقف شد", "#EA3939");
            }
        }

        private void btnImportExcel_MouseDown(object sender, MouseButtonEventArgs e)
        {

            // A separate connection from sqliteCon. It is opened and closed once per spreadsheet
            // row for the duplicate lookup, then opened again for the batch insert.
            SQLiteConnection con = new SQLiteConnection(dbConnectionString);
            String FilePath = String.Empty;
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.DefaultExt = ".xlsx";
            dialog.Filter = "Excel Files|*.xls;*.xlsx;*.xlsm";
            if (dialog.ShowDialog() == true)
            {
                FilePath = dialog.FileName;
            }
            else { return; }
            // Needs the ACE OLE DB provider installed. HDR=Yes treats the first sheet row as
            // headers, so data starts on row two, and IMEX=1 reads mixed-type columns as text.
            System.Data.OleDb.OleDbConnection cn =
                new System.Data.OleDb.OleDbConnection(
                    @"Provider=Microsoft.ACE.OLEDB.12.0;" +
                        "Data Source=" + FilePath + ";" +
                        "Extended Properties=\"Excel 12.0;" +
                        "HDR=Yes;" +
                        "IMEX=1\""
                    );
            // Only a worksheet named exactly Sheet1 is read; other sheets are ignored.
            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand("select * from [Sheet1$]", cn);
            
            try
            {

                cn.Open();
                OleDbDataReader dr = cmd.ExecuteReader();

                List<string[]> rows = new List<string[]>();

                // Columns 0 to 6 map by position to code, name, national code, tell, phone,
                // address and description. A sheet with fewer than seven columns throws, and the
                // exception reaches the message box below.
                while (dr.Read())
                {
                    string user_code = dr[0].ToString();
                    int counter = 0;
                    con.Open();
                    // Checks the database only, not the pending rows list. Two new rows in the
                    // same file sharing a code therefore both pass and are both inserted.
                    SQLiteCommand scmd = new SQLiteCommand("SELECT COUNT(user_id) AS cnt FROM  `tbl_users` WHERE `user_code` = @user_code LIMIT 0, 1;", con);
                    scmd.Parameters.AddWithValue("@user_code", user_code);
                    scmd.ExecuteNonQuery();
                    SQLiteDataReader srdr = scmd.ExecuteReader();
                    while (srdr.Read())
                    {
                        counter = int.Parse(srdr["cnt"].ToString());
                    }
                    con.Close();
                    if (counter == 0)
                    {
                        // An empty or DBNull first cell gives an empty string, so rows without a
                        // code are dropped.
                        if (user_code != string.Empty)
                        {
                            rows.Add(new string[] { dr[0].ToString(), dr[1].ToString(), dr[2].ToString(), dr[3].ToString(), dr[4].ToString(), dr[5].ToString(), dr[6].ToString() });
                        }
                    }

                }

                // Returning here skips the inserts, but the finally block still closes both
                // connections.
                if (rows.Count == 0)
                {
                    log("اطلاعات اضافه نگردید", "#EA4335");
                    log("فایل انتخاب شده خالی می باشد یا تکراری", "#439A00");
                    return;
                }
                con.Open();
                // All inserts share one transaction. If any insert throws before Commit, disposing
                // the transaction rolls it back, so the database keeps none of this file's rows.
                using (SQLiteTransaction tran = con.BeginTransaction())
                {
                    foreach (string[] row in rows)
                    {
                        SQLiteCommand cmdd = new SQLiteCommand("INSERT INTO `tbl_users` " +
                        "('user_code', 'user_name', 'user_nationalcode', 'user_tell', 'user_phone', 'user_address', 'user_desc') " +
                        "VALUES (@code, @name, @nationalcode, @tell, @phone, @address, @desc);", con, tran);
                        cmdd.Parameters.AddWithValue("@code", row[0]);
                        cmdd.Parameters.AddWithValue("@name", row[1]);
                        cmdd.Parameters.AddWithValue("@nationalcode", row[2]);
                        cmdd.Parameters.AddWithValue("@tell", row[3]);
                        cmdd.Parameters.AddWithValue("@phone", row[4]);
                        cmdd.Parameters.AddWithValue("@address", row[5]);
                        cmdd.Parameters.AddWithValue("@desc", row[6]);
                        cmdd.ExecuteNonQuery();
                    }
                    tran.Commit();
                }
                con.Close();
                cn.Close();
                log("فایل انتخاب شده با موفقیت به لیست اضافه گردید", "#006621");
            }

            catch (Exception x)
            {
                // Import errors appear in a message box, unlike the other handlers, which write
                // them to the log.
                System.Windows.MessageBox.Show(x.Message);
            }
            finally
            {
                cn.Close();
                con.Close();
            }
        }

        private void btnBackup_MouseDown(object sender, MouseButtonEventArgs e)
        {

            try{

                // Builds a zero-padded Persian date; for example, year 1402, month 7, day 3
                // becomes "1402-07-03".
                string dateNow = String.Format("{0:0000}-{1:00}-{2:00}", pc.GetYear(DateTime.Now), pc.GetMonth(DateTime.Now), pc.GetDayOfMonth(DateTime.Now));
                var savefile = new Microsoft.Win32.SaveFileDialog();
                if (savefile.ShowDialog() == true)
                {
                    filename = savefile.FileName;
                    log("مسیر انتخاب شده شما: " + filename,"#FED14B");
                    log("لطفا کمی صبر کنید...","#4EC9B0");
                }
                else
                {
                    log("عملیات متوقف شد","#EA3939");
                    return;
                }
                using (var con = new SQLiteConnection(dbConnectionString))
                {
                    using (var cn = new SQLiteConnection("Data Source=" + filename + dateNow + ".sqlite; Version=3;"))
                    {
                        con.Open();
                        cn.Open();
                        // Copies the live "main" schema into the target's "main". The -1 page
                        // count copies every page in one step, with no progress callback and no
                        // retry delay.
                        con.BackupDatabase(cn, "main", "main", -1, null, 0);
                        con.Close();
                        log("فایل پشتیبان با موفقیت ایجاد و ذخیره شد","#3FA641");
                    }
                }
            }catch (Exception x) {
                log(x.Message, "#EA3939");
            }
        }

        private void btnRestore_MouseDown(object sender, MouseButtonEventArgs e)
        {

            var openFile = new Microsoft.Win32.OpenFileDialog();
            openFile.Filter = ("Sqlite Files|*.sqlite");
            if (openFile.ShowDialog() == true)
            {
                filename = openFile.FileName;
                log("مسیر انتخاب شده شما: " + filename,"#FED14B");
                log("لطفا کمی صبر کنید...","#4EC9B0");
            }
            else
            {
                log("عملیات متوقف شد","#EA3939");
                return;
            }

            // CodeBase is a file URI. Taking its directory and then Uri.LocalPath gives a plain
            // local path for database.sqlite beside the assembly.
            var serverDatabase = new Uri(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + "\\database.sqlite").LocalPath;
            // Its time to overwrite old user db with new one!
            System.Windows.MessageBox.Show(serverDatabase);
            // The selected file replaces the live database with a raw file copy, and overwrite is
            // allowed. No connection from this control stays open here, but a connection left open
            // elsewhere can make the copy fail with an IOException, which is logged.
            try
            {
                System.IO.File.Copy(filename, serverDatabase, true);
                log("بانک اطلاعاتی با موفقیت تغییر یافت","#3FA641");
            }
            catch (Exception x)
            {
                log(x.Message, "#EA3939");
            }
        }

        public void log(String str,string colorText)
        {
            System.Windows.Controls.ListBoxItem Item = new System.Windows.Controls.ListBoxItem();
            // Time parts are not padded, so 9 h 5 min 3 s prints as "9:5:3".
            Item.Content = pc.GetHour(DateTime.Now) + ":" + pc.GetMinute(DateTime.Now) + ":" + pc.GetSecond(DateTime.Now) + "=> " + str;
            // colorText must be a string BrushConverter can parse, such as "#RRGGBB" or a named
            // colour. An unparsable value throws here, before the item is added.
            SolidColorBrush brush = (SolidColorBrush)new BrushConverter().ConvertFrom(colorText);
            Item.Foreground = brush;
            logBx.Items.Add(Item);
            // Keeps the newest entry visible by scrolling to the last item just added.
            logBx.ScrollIntoView(logBx.Items[logBx.Items.Count - 1]);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Deletion needs two Yes answers, and both dialogs default to No so that pressing
            // Enter cancels.
            if (System.Windows.MessageBox.Show("آیا از حذف کلیه مشتریان مطمئن هستید؟", "تایید حذف بیمه نامه ها", MessageBoxButton.YesNo, MessageBoxImage.Information, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                if (System.Windows.MessageBox.Show("یاد آور می شویم در صورت حذف ، اطلاعات برای همیشه پاک خواهد شد و قابل بازیابی نیستند، مسئولیست کلیه آن بر عهده خودتان می باشد", "تایید مجدد حذف بیمه نامه ها", MessageBoxButton.YesNo, MessageBoxImage.Error, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    try
                    {
                        using (SQLiteConnection c = new SQLiteConnection(dbConnectionString))
                        {
                            c.Open();
                            // Both statements run through one command and empty tbl_users and
                            // tbl_facilities. The table definitions remain, so imports can
                            // continue afterwards.
                            new SQLiteCommand("DELETE FROM tbl_users;DELETE FROM tbl_facilities", c).ExecuteNonQuery();
                            c.Close();
                        }
                        log("کلیه مشتریان حذف شد", "#ff00ff");
                    }
                    catch (Exception x)
                    {
                        log("خطا در حذف" + x.Message, "#ff00ff");
                    }
                }
            }
        }


    }
}
