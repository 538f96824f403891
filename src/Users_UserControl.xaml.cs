/*
 * Manages customer records in the SQLite table tbl_users through a WPF grid and an entry form. The
 * grid shows 15 rows at a time, newest user_id first. The paging window lives both in the min and
 * max fields and in the lblmin and lblmax labels. The paging handlers read the labels back, and
 * records and loadCustomer read the fields. Adding checks for a duplicate customer code before
 * inserting. Editing is a two-step flow: a row is first copied into the form with the save buttons
 * swapped, then a second click saves it. Saving rewrites the customer code in tbl_facilities
 * before updating the user row. Deleting is refused while any facility names the customer as
 * borrower or sponsor. The control also imports customers from an Excel sheet in one transaction,
 * runs a live search across all text columns, and opens an SMS window for a row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Data.SQLite;
using System.Data;
using System.Data.OleDb;
using Microsoft.Win32;
namespace jallelix
{
    /// <summary>
    /// Interaction logic for Users_UserControl.xaml
    /// </summary>
    public partial class Users_UserControl : UserControl
    {
        /// <summary>
        /// A relative path, so the database file is resolved against the process working directory.
        /// Every method builds its own connection from this string rather than sharing one.
        /// </summary>
        private string dbConnectionString = "Data Source=database.sqlite;Version=3;";

        /// <summary>
        /// Offset of the first row on the current page, starting at 0. The next and previous
        /// handlers move it in steps of 15.
        /// </summary>
        private int min;
        /// <summary>
        /// End of the current page window, always min plus 15 after paging. loadCustomer takes max
        /// minus min as the row count.
        /// </summary>
        private int max = 15;
        /// <summary>
        /// Last total set by countRow. btn_next_Click compares it against the proposed window.
        /// </summary>
        private int RowCount;
        /// <summary>
        /// Starts at 0 and is set to 1 by records once its query has run. The paging handlers only
        /// move the labels when it is non-zero.
        /// </summary>
        private int result;

        public Users_UserControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The fields still hold 0 and 15 here, so the first page is loaded and then mirrored
            // into the labels.
            loadCustomer();
            lblmax.Content = max.ToString();
            lblmin.Content = min.ToString();
        }
        private void datagrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Numbers rows by their position in the current page, not by user_id, so each page and
            // each search result restarts at 1.
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }
        #region operators
        private void btn_show_Click(object sender, RoutedEventArgs e)
        {
            int id = 0;
            //تعریف رشته ها
            string code = string.Empty;
            string name = string.Empty;
            string nationalcode = string.Empty;
            string tell = string.Empty;
            string phone = string.Empty;
            string address = string.Empty;
            string desc = string.Empty;
            try
            {

                // Throws when nothing is selected. The catch below turns that into a message box,
                // and the form stays unchanged.
                DataRowView catRowView = (DataRowView)datagrid.SelectedItems[0];
                if (catRowView != null)
                {
                    // The grid is bound to a DataView, so each selected item is a DataRowView that
                    // can be indexed by column name.
                    id = int.Parse(catRowView["user_id"].ToString());
                    code = catRowView["user_code"].ToString();
                    name = catRowView["user_name"].ToString();
                    nationalcode = catRowView["user_nationalcode"].ToString();
                    tell = catRowView["user_tell"].ToString();
                    phone = catRowView["user_phone"].ToString();
                    address = catRowView["user_address"].ToString();
                    desc = catRowView["user_desc"].ToString();
                }
                // The hidden id box is what btnEdit_Click later parses to know which row to
                // update.
                txtIdHidden.Text = id.ToString();
                txtCode.Text = code;
                txtName.Text = name;
                txtNationalcode.Text = nationalcode;
                txtTell.Text = tell;
                txtPhone.Text = phone;
                txtAddress.Text = address;
                txtDesc.Text = desc;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        private void btn_edit_Click(object sender, RoutedEventArgs e)
        {
            int id = 0;
            //تعریف رشته ها
            string code = string.Empty;
            string name = string.Empty;
            string nationalcode = string.Empty;
            string tell = string.Empty;
            string phone = string.Empty;
            string address = string.Empty;
            string desc = string.Empty;
            try
            {

                // Same selection handling as btn_show_Click. With no selection the exception is
                // shown and the buttons are not swapped.
                DataRowView catRowView = (DataRowView)datagrid.SelectedItems[0];
                if (catRowView != null)
                {
                    id = int.Parse(catRowView["user_id"].ToString());
                    code = catRowView["user_code"].ToString();
                    name = catRowView["user_name"].ToString();
                    nationalcode = catRowView["user_nationalcode"].ToString();
                    tell = catRowView["user_tell"].ToString();
                    phone = catRowView["user_phone"].ToString();
                    address = catRowView["user_address"].ToString();
                    desc = catRowView["user_desc"].ToString();
                }
                txtIdHidden.Text = id.ToString();
                txtCode.Text = code;
                txtName.Text = name;
                txtNationalcode.Text = nationalcode;
                txtTell.Text = tell;
                txtPhone.Text = phone;
                txtAddress.Text = address;
                txtDesc.Text = desc;
                // Switches the form into edit mode: the insert button is hidden and the edit
                // button shown until btnEdit_Click swaps them back.
                btnNew.Visibility = Visibility.Hidden;
                btnEdit.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void delete(int id, string userCode)
        {
            int count = 0;
            SQLiteConnection sqlite_connection = new SQLiteConnection(dbConnectionString);
            sqlite_connection.Open();
            // Counts facilities that reference the code in the borrower slot or in any of the five
            // sponsor slots. Any match blocks the delete.
            SQLiteCommand SQLITE_command = new SQLiteCommand("SELECT COUNT(*) AS total FROM tbl_facilities WHERE "
                + "`faci_borrower` = @userCode OR "
                + "`faci_sponsor1` = @userCode OR "
                + "`faci_sponsor2` = @userCode OR "
                + "`faci_sponsor3` = @userCode OR "
                + "`faci_sponsor4` = @userCode OR "
                + "`faci_sponsor5` = @userCode", sqlite_connection);
            SQLITE_command.Parameters.AddWithValue("@userCode", userCode);
            SQLITE_command.ExecuteNonQuery();
            SQLiteDataReader sqlite_datareader = SQLITE_command.ExecuteReader();
            while (sqlite_datareader.Read())
            {
                count = Convert.ToInt32(sqlite_datareader["total"].ToString());
            }
            sqlite_datareader.Close();
            // The empty-code test keeps a customer with no code from being blocked by facilities
            // whose slots are empty strings. Such a customer goes straight to the confirmation.
            if (count > 0 && userCode != string.Empty)
            {
                MessageBox.Show("این مشتری به عنوان وام گیرنده یا ضامن در تسهیلات تعریف شده است\nبرای حذف این مشتری ابتدار تسهیلات مربوطه را ویرایش نمائید", "هشدار", MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
                // This early return closes the connection itself, because the close at the end of
                // the method is skipped.
                sqlite_connection.Close();
                return;
            }
            // The default button is No, so pressing Enter cancels the delete.
            MessageBoxResult result1 = MessageBox.Show("آیا مطمئن به حذف کاربر مورد نظر هستید؟",
                                          "تایید حذف رکورد",
                                          MessageBoxButton.YesNo,
                                          MessageBoxImage.Asterisk,
                                          MessageBoxResult.No);
            if (result1 == MessageBoxResult.Yes)
            {
                try
                {
                    SQLiteCommand sqlite_cmd = sqlite_connection.CreateCommand();
                    // id is an int parsed from the row, so only a number is concatenated into the
                    // statement.
                    sqlite_cmd.CommandText = "DELETE FROM tbl_users WHERE `user_id`=" + id + " ";
                    sqlite_cmd.ExecuteNonQuery();
                    // Reloads with the current min and max, so the grid stays on the same page
                    // window after the row is removed.
                    loadCustomer();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("خطا در حذف کاربر" + ex.Message);
                }
            }
            // Reached both after a confirmed delete and after No, so the connection opened at the
            // top is closed on both paths.
            sqlite_connection.Close();
        }
        private void btn_smssend_Click(object sender, RoutedEventArgs e)
        {
            string phone = string.Empty;
            string name = string.Empty;
            // The row is the one whose button was clicked, so no selection is needed.
            DataRowView catRowView = ((FrameworkElement)sender).DataContext as DataRowView;
            // If the sender is not bound to a row, the window still opens, with empty name and
            // phone.
            if (catRowView != null)
            {
                name = catRowView["user_name"].ToString();
                phone = catRowView["user_phone"].ToString();
            }
            // The nested initializers set Content on label fields that already exist on the new
            // window. ShowDialog then blocks until that window closes.
            SmsWindow sms = new SmsWindow()
            {
                lbl_nickname = { Content = name },
                lbl_phoneNumber = { Content = phone }
            };
            sms.ShowDialog();
        }
        #endregion

        #region PrivateFunctions
        /// <summary>
        /// Binds a fresh DataTable to the grid. In SQLite, "LIMIT a,b" means skip a rows and take b
        /// rows. With min 15 and max 30 this shows up to 15 rows starting at offset 15. With the
        /// initial 0 and 15 it shows the first 15.
        /// </summary>
        private void loadCustomer()
        {            
            SQLiteConnection sqlite_connection = new SQLiteConnection(dbConnectionString);
            try
            {
                sqlite_connection.Open();
                // ORDER BY user_id DESC puts the highest ids first, so a newly inserted customer
                // appears at the top of the first page.
                SQLiteCommand sqlite_command = new SQLiteCommand("SELECT * FROM  `tbl_users` ORDER BY `user_id` DESC limit " + min + "," + (max - min) + "", sqlite_connection);
                sqlite_command.ExecuteNonQuery();
                SQLiteDataAdapter adapter1 = new SQLiteDataAdapter();
                DataTable dt = new DataTable("tbl_users");
                adapter1.SelectCommand = sqlite_command;
                adapter1.Fill(dt);
                // Replaces the grid source on each call. The grid always shows a fresh copy and
                // never edits the table in place.
                datagrid.ItemsSource = dt.DefaultView;
                adapter1.Update(dt);
                sqlite_connection.Close();
            }
            catch (Exception ex)
            {
                // On failure the message is shown and the grid keeps its previous contents.
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// Reads the id and customer code from the clicked row. The delete guard works on the
        /// code, not the national ID.
        /// </summary>
        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            DataRowView catRowView = ((FrameworkElement)sender).DataContext as DataRowView;
            if (catRowView != null)
            {
                // The DataContext of the clicked button is its row's DataRowView, so this deletes
                // the row the button sits in, whatever the selection is.
                int id = int.Parse(catRowView["user_id"].ToString());
                string customerCode = catRowView["user_code"].ToString();
                delete(id, customerCode);

            }
        }
        #region Operations

        private void btn_next_Click(object sender, RoutedEventArgs e)
        {
            // Refreshes RowCount before the bounds check below.
            countRow();
            // The labels, not the fields, are the source of the current window. For example,
            // labels 0 and 15 give min 15 and max 30.
            min = int.Parse(lblmax.Content.ToString());
            max = int.Parse(lblmax.Content.ToString()) + 15;
            // Because max is min plus 15, this holds exactly when the new offset is below the row
            // count. With 40 rows, windows 15/30 and 30/45 are allowed, the second showing 10
            // rows, but 45/60 is refused since 60 is not below 55.
            if (max < RowCount + 15)
            {
                records(min, max);
                // The labels only advance after records has run its query, so a failed load leaves
                // the displayed window unchanged.
                if (result != 0)
                {
                    lblmin.Content = min;
                    lblmax.Content = max;
                }
            }
            else
            {
                // There is no next page, so the fields go back to the page still shown.
                min = int.Parse(lblmin.Content.ToString());
                // Both fields are restored from the unchanged labels, so min and max again match
                // the page on screen.
                max = int.Parse(lblmax.Content.ToString());
            }
        }

        private void btn_previus_Click(object sender, RoutedEventArgs e)
        {
            countRow();
            // Reads the window back from the labels, in the same way as btn_next_Click.
            min = int.Parse(lblmin.Content.ToString());
            max = int.Parse(lblmax.Content.ToString());
            // On the first page, where min is 0, nothing happens. Otherwise the window steps back
            // one page, for example 30/45 becomes 15/30.
            if (min != 0)
            {
                max = min;
                min = min - 15;

                records(min, max);
                if (result != 0)
                {
                    lblmin.Content = min;
                    lblmax.Content = max;
                }
            }
        }
        #endregion
        #region pagination-functions
        public int countRow()
        {
            SQLiteConnection sqlite_connection = new SQLiteConnection(dbConnectionString);
            sqlite_connection.Open();
            // COUNT(user_id) counts rows with a non-null user_id. It is not wrapped in a try, so a
            // database error reaches the calling click handler.
            SQLiteCommand cmd = new SQLiteCommand("select count(user_id) from `tbl_users`", sqlite_connection);
            RowCount = Convert.ToInt32(cmd.ExecuteScalar());
            sqlite_connection.Close();
            return RowCount;
        }
        public void records(int min, int max)
        {
            SQLiteConnection sqlite_connection = new SQLiteConnection(dbConnectionString);
            try
            {
                sqlite_connection.Open();
                // The page is always 15 rows starting at offset min, taken in the same descending
                // id order as loadCustomer.
                SQLiteCommand sqlite_command = new SQLiteCommand("SELECT * FROM `tbl_users` ORDER BY `user_id` DESC limit 15 OFFSET " + min + "", sqlite_connection);
                sqlite_command.ExecuteNonQuery();
                // The flag is set only after the query has executed. If Open or the query throws,
                // result keeps its previous value.
                result = 1;
                SQLiteDataAdapter adapter1 = new SQLiteDataAdapter();
                DataTable dt = new DataTable("tbl_users");
                adapter1.SelectCommand = sqlite_command;
                adapter1.Fill(dt);
                // The grid is detached from the old view and refreshed before the new DataView is
                // bound.
                datagrid.ItemsSource = null;
                datagrid.Items.Refresh();
                datagrid.ItemsSource = dt.DefaultView;
                adapter1.Update(dt);
                sqlite_connection.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            // The form values are passed on as typed. Nothing is trimmed or required, so an empty
            // code is checked and stored like any other value.
            string code = txtCode.Text;
            string name = txtName.Text;
            string nationalcode = txtNationalcode.Text;
            string tell = txtTell.Text;
            string phone = txtPhone.Text;
            string address = txtAddress.Text;
            string desc = txtDesc.Text;            
            insert(code, name, nationalcode, tell, phone, address, desc);
        }
        private void insert(string code, string name, string nationalcode, string tell, string phone, string address, string desc)
        {
            SQLiteConnection sqlite_connection = new SQLiteConnection(dbConnectionString);
            try
            {
                int count = 0;
                sqlite_connection.Open();
                // Only user_code must be unique. A second customer with the same code is rejected,
                // including a second one with an empty code.
                SQLiteCommand SQLITE_command = new SQLiteCommand("SELECT COUNT(*) AS total FROM tbl_users WHERE `user_code` = @code", sqlite_connection);
                SQLITE_command.Parameters.AddWithValue("@code", code);
                SQLITE_command.ExecuteNonQuery();
                SQLiteDataReader sqlite_datareader = SQLITE_command.ExecuteReader();
                while (sqlite_datareader.Read())
                {
                    count = Convert.ToInt32(sqlite_datareader["total"].ToString());
                }
                sqlite_datareader.Close();
                if (count > 0)
                {
                    MessageBox.Show("شماره مشتری وارد شده تکراری می باشد\nلطفا شماره مشتری را تغییر دهید", "خطای سیستم", MessageBoxButton.OK, MessageBoxImage.Error);
                    // This duplicate path closes the connection before returning. The success path
                    // closes it after the reload.
                    sqlite_connection.Close();
                    return;
                }
                var SQLITE_commandInsert = sqlite_connection.CreateCommand();
                // Every value goes through a parameter. user_id is not listed, so the database
                // assigns it.
                SQLITE_commandInsert.CommandText = "INSERT INTO tbl_users ('user_code', 'user_name', 'user_nationalcode', 'user_tell', 'user_phone', 'user_address', 'user_desc' ) VALUES(@code, @name, @nationalcode, @tell, @phone, @address, @desc);";
                SQLITE_commandInsert.Parameters.AddWithValue("@code", code);
                SQLITE_commandInsert.Parameters.AddWithValue("@name", name);
                SQLITE_commandInsert.Parameters.AddWithValue("@nationalcode", nationalcode);
                SQLITE_commandInsert.Parameters.AddWithValue("@tell", tell);
                SQLITE_commandInsert.Parameters.AddWithValue("@phone", phone);
                SQLITE_commandInsert.Parameters.AddWithValue("@address", address);
                SQLITE_commandInsert.Parameters.AddWithValue("@desc", desc);
                SQLITE_commandInsert.ExecuteNonQuery();
                // The grid reloads on the current page window. The form is not cleared after a
                // successful insert.
                loadCustomer();
                sqlite_connection.Close();
                MessageBox.Show("اطلاعات کاربر جدید با موفقیت ذخیره گردید", "#006621");
            }
            catch (Exception ex)
            {
                // ex.ToString shows the full exception, including the stack trace, rather than
                // just its message.
                MessageBox.Show(ex.ToString(), "خطا");

            }

        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            SQLiteConnection sqlite_connection = new SQLiteConnection(dbConnectionString);
            // Parses the id that btn_edit_Click or btn_show_Click left in the hidden box. This is
            // not inside a try, so an empty or non-numeric box throws here.
            int id = int.Parse(txtIdHidden.Text);
            string code = txtCode.Text;
            string name = txtName.Text;
            string nationalcode = txtNationalcode.Text;
            string tell = txtTell.Text;
            string phone = txtPhone.Text;
            string address = txtAddress.Text;
            string desc = txtDesc.Text;
            int count = 0;
            sqlite_connection.Open();
            // Excluding the row's own id lets a customer keep its current code. Only a code held
            // by another customer counts as a duplicate.
            SQLiteCommand SQLITE_command = new SQLiteCommand("SELECT COUNT(*) AS total FROM tbl_users WHERE `user_code` = @code AND `user_id` != @id;", sqlite_connection);
            SQLITE_command.Parameters.AddWithValue("@code", code);
            SQLITE_command.Parameters.AddWithValue("@id", id);
            SQLITE_command.ExecuteNonQuery();
            SQLiteDataReader sqlite_datareader = SQLITE_command.ExecuteReader();
            while (sqlite_datareader.Read())
            {
                count = Convert.ToInt32(sqlite_datareader["total"].ToString());
            }
            sqlite_datareader.Close();
            // The connection is closed before update runs, because update opens its own.
            sqlite_connection.Close();
            if (count > 0)
            {
                MessageBox.Show("شماره مشتری وارد شده تکراری می باشد\nلطفا شماره مشتری را تغییر دهید", "خطای سیستم", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The order here is the contract with update: 0 id, 1 code, 2 name, 3 national code, 4
            // tell, 5 phone, 6 address, 7 desc.
            string[] data = { id.ToString(), code, name, nationalcode, tell, phone, address, desc };
            update(data);
            // update catches its own exceptions, so the buttons return to insert mode even when
            // the save failed.
            btnNew.Visibility = Visibility.Visible;
            btnEdit.Visibility = Visibility.Hidden; //براي دکمه ذخيره   
        }
        /// <summary>
        /// Rewrites the customer code in every facility that refers to the old one, then updates the
        /// customer row.
        /// </summary>
        private void update(string[] data)
        {
            SQLiteConnection sqlite_connection = new SQLiteConnection(dbConnectionString);
            string borrower = string.Empty;
            string sponsor1 = string.Empty;
            string sponsor2 = string.Empty;
            string sponsor3 = string.Empty;
            string sponsor4 = string.Empty;
            string sponsor5 = string.Empty;


            try
            {
                sqlite_connection.Open();

                // The old customer code must be read before the tbl_users update below overwrites
                // it. Otherwise the facility rows could not be matched.
                string oldCode = string.Empty;
                // data[0] is the id as a string. The loop below keeps the user_code of the last
                // row read, which is empty when no row matches.
                SQLiteCommand customer_cmd = new SQLiteCommand("SELECT * FROM  `tbl_users` WHERE `user_id` = @id;", sqlite_connection);
                customer_cmd.Parameters.AddWithValue("@id", data[0]);
                customer_cmd.ExecuteNonQuery();
                SQLiteDataReader customer_reader = customer_cmd.ExecuteReader();
                while (customer_reader.Read())
                {
                    oldCode = customer_reader["user_code"].ToString();
                }


                // Scans every facility. Each match issues an UPDATE over all rows holding the old
                // value in that column. If later rows match again, the same update runs again and
                // changes nothing further. A customer without an old code stands in no facility,
                // so the scan is skipped and empty slots stay empty.
                SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM  `tbl_facilities`;", sqlite_connection);
                cmd.ExecuteNonQuery();
                SQLiteDataReader sqlite_datareader = cmd.ExecuteReader();
                while (oldCode != string.Empty && sqlite_datareader.Read())
                {
                    borrower = sqlite_datareader["faci_borrower"].ToString();
                    sponsor1 = sqlite_datareader["faci_sponsor1"].ToString();
                    sponsor2 = sqlite_datareader["faci_sponsor2"].ToString();
                    sponsor3 = sqlite_datareader["faci_sponsor3"].ToString();
                    sponsor4 = sqlite_datareader["faci_sponsor4"].ToString();
                    sponsor5 = sqlite_datareader["faci_sponsor5"].ToString();
                    if (oldCode == borrower)
                    {
                        SQLiteCommand faci_cmd = sqlite_connection.CreateCommand();
                        // The parameter named @nationalcode receives data[1], the new customer
                        // code. A facility that referred to old code A therefore ends up referring
                        // to the new code.
                        faci_cmd.CommandText = "UPDATE `tbl_facilities` SET " + " 'faci_borrower'=@nationalcode WHERE `faci_borrower` = @oldValue;";
                        faci_cmd.Parameters.AddWithValue("@nationalcode", data[1]);
                        faci_cmd.Parameters.AddWithValue("@oldValue", borrower);
                        faci_cmd.ExecuteNonQuery();
                    }
                    if (oldCode == sponsor1)
                    {
                        SQLiteCommand faci_cmd = sqlite_connection.CreateCommand();
                        // Same rewrite as the borrower slot, applied to sponsor slot 1.
                        faci_cmd.CommandText = "UPDATE `tbl_facilities` SET " + " 'faci_sponsor1'=@nationalcode WHERE `faci_sponsor1` = @oldValue;";
                        faci_cmd.Parameters.AddWithValue("@nationalcode", data[1]);
                        faci_cmd.Parameters.AddWithValue("@oldValue", sponsor1);
                        faci_cmd.ExecuteNonQuery();
                    }
                    if (oldCode == sponsor2)
                    {
                        SQLiteCommand faci_cmd = sqlite_connection.CreateCommand();
                        // Same rewrite, applied to sponsor slot 2.
                        faci_cmd.CommandText = "UPDATE `tbl_facilities` SET " + " 'faci_sponsor2'=@nationalcode WHERE `faci_sponsor2` = @oldValue;";
                        faci_cmd.Parameters.AddWithValue("@nationalcode", data[1]);
                        faci_cmd.Parameters.AddWithValue("@oldValue", sponsor2);
                        faci_cmd.ExecuteNonQuery();
                    }

                    if (oldCode == sponsor3)
                    {
                        SQLiteCommand faci_cmd = sqlite_connection.CreateCommand();
                        // Same rewrite, applied to sponsor slot 3.
                        faci_cmd.CommandText = "UPDATE `tbl_facilities` SET " + " 'faci_sponsor3'=@nationalcode WHERE `faci_sponsor3` = @oldValue;";
                        faci_cmd.Parameters.AddWithValue("@nationalcode", data[1]);
                        faci_cmd.Parameters.AddWithValue("@oldValue", sponsor3);
                        faci_cmd.ExecuteNonQuery();
                    }
                    if (oldCode == sponsor4)
                    {
                        SQLiteCommand faci_cmd = sqlite_connection.CreateCommand();
                        // Same rewrite, applied to sponsor slot 4.
                        faci_cmd.CommandText = "UPDATE `tbl_facilities` SET " + " 'faci_sponsor4'=@nationalcode WHERE `faci_sponsor4` = @oldValue;";
                        faci_cmd.Parameters.AddWithValue("@nationalcode", data[1]);
                        faci_cmd.Parameters.AddWithValue("@oldValue", sponsor4);
                        faci_cmd.ExecuteNonQuery();
                    }

                    if (oldCode == sponsor5)
                    {
                        SQLiteCommand faci_cmd = sqlite_connection.CreateCommand();
                        // Same rewrite, applied to sponsor slot 5.
                        faci_cmd.CommandText = "UPDATE `tbl_facilities` SET " + " 'faci_sponsor5'=@nationalcode WHERE `faci_sponsor5` = @oldValue;";
                        faci_cmd.Parameters.AddWithValue("@nationalcode", data[1]);
                        faci_cmd.Parameters.AddWithValue("@oldValue", sponsor5);
                        faci_cmd.ExecuteNonQuery();
                    }

                }

                // The user row is written only after the facility rewrites, because the old code
                // has to be read before this statement replaces it.
                SQLiteCommand cmd1 = sqlite_connection.CreateCommand();
                cmd1.CommandText = "UPDATE `tbl_users` SET "
                    + "'user_code' = @code, "
                    + "'user_name'=@name, "
                    + "'user_nationalcode'=@nationalcode, "
                    + "'user_tell'=@tell, "
                    + "'user_phone'=@phone, "
                    + "'user_address'=@address, "
                    + "'user_desc' =@desc"
                    + " WHERE `user_id` = @id;";
                cmd1.Parameters.AddWithValue("@code", data[1]);
                cmd1.Parameters.AddWithValue("@name", data[2]);
                cmd1.Parameters.AddWithValue("@nationalcode", data[3]);
                cmd1.Parameters.AddWithValue("@tell", data[4]);
                cmd1.Parameters.AddWithValue("@phone", data[5]);
                cmd1.Parameters.AddWithValue("@address", data[6]);
                cmd1.Parameters.AddWithValue("@desc", data[7]);
                cmd1.Parameters.AddWithValue("@id", data[0]);
                cmd1.ExecuteNonQuery();
                // The grid is reloaded on the current window, and only after a successful save is
                // the form cleared.
                loadCustomer();
                sqlite_connection.Close();
                MessageBox.Show("اطلاعات با موفقیت به روز رسانی گردید", "#006621");
                reset();
            }
            catch (Exception ex)
            {
                MessageBox.Show("خطا" + ex.ToString(), "#590000");
            }
        }

        private void btnCls_Click(object sender, RoutedEventArgs e)
        {
            reset();
        }
        private void reset()
        {
            // Clears the seven visible fields only. txtIdHidden keeps the last id, and the search
            // box is left alone.
            txtCode.Text = "";
            txtName.Text = "";
            txtNationalcode.Text = "";
            txtTell.Text = "";
            txtPhone.Text = "";
            txtAddress.Text = "";
            txtDesc.Text = "";
        }
        #region InportExcell
        private void btnExcell_Click(object sender, RoutedEventArgs e)
        {
            SQLiteConnection sqlite_connection = new SQLiteConnection(dbConnectionString);
            string filename = string.Empty;

            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // Cancelling the dialog returns before any connection is opened.
            dlg.DefaultExt = ".xlsx"; // Default file extension
            dlg.Filter = "Excel Files|*.xls;*.xlsx;*.xlsm"; // Filter files by extension

            // Show open file dialog box
            if (dlg.ShowDialog() == true)
            {
                filename = dlg.FileName;
            }
            else
            {
                return;
            }
            // The ACE OLE DB provider reads the workbook. HDR=YES makes the first sheet row column
            // headers, so data starts on the second row.
            OleDbConnection excelConnection = new OleDbConnection(
                  "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filename + ";"
                + "Extended Properties=\"Excel 12.0 Macro;"
                + "HDR = YES;ImportMixedTypes=Text;TypeGuessRows=0\"");


            // Only the sheet named Sheet1 is read. Columns are taken by position, 0 to 6, in the
            // same order as the insert parameters below.
            OleDbCommand cmd = new OleDbCommand("select * from [Sheet1$]", excelConnection);
            try
            {
                excelConnection.Open();
                OleDbDataReader dReader = cmd.ExecuteReader();
                List<string[]> insertRows = new List<string[]>();
                while (dReader.Read())
                {
                    // Column 0 is the customer code and column 2 the national code. These two are
                    // checked against the database.
                    string code = dReader[0].ToString();
                    string nationalCode = dReader[2].ToString();
                    int count = 0;
                    sqlite_connection.Open();
                    // A row is skipped when either its code or its national code already exists.
                    // An empty national code matches an existing customer whose national code is
                    // also empty.
                    SQLiteCommand cmd1 = new SQLiteCommand("SELECT COUNT(user_id) AS cnt FROM  `tbl_users` WHERE `user_code` = @code OR `user_nationalcode` = @nationalCode LIMIT 0, 1;", sqlite_connection);
                    cmd1.Parameters.AddWithValue("@code", code);
                    cmd1.Parameters.AddWithValue("@nationalCode", nationalCode);
                    cmd1.ExecuteNonQuery();
                    SQLiteDataReader dr = cmd1.ExecuteReader();
                    while (dr.Read())
                    {
                        count = int.Parse(dr["cnt"].ToString());
                    }
                    // The connection is opened and closed once per sheet row, so it is closed
                    // again before the transaction below reopens it.
                    sqlite_connection.Close();
                    if (count == 0)
                    {
                        // Rows with an empty code are skipped even when no duplicate was found.
                        if (code != string.Empty)
                        {
                            insertRows.Add(new string[] { dReader[0].ToString(), dReader[1].ToString(), dReader[2].ToString(), dReader[3].ToString(), dReader[4].ToString(), dReader[5].ToString(), dReader[6].ToString() });
                        }
                    }
                }
                // Covers both a sheet with no data rows and one whose rows were all skipped.
                if (insertRows.Count == 0)
                {
                    MessageBox.Show("فایل انتخاب شده خالی می باشد یا تکراری", "#439A00");
                    return;
                }
                sqlite_connection.Open();
                // All rows go in together. If any insert throws, the transaction is disposed
                // without Commit, which rolls back every row of this import before the catch shows
                // the error.
                using (SQLiteTransaction transaction = sqlite_connection.BeginTransaction())
                {
                    foreach (string[] row in insertRows)
                    {
                        SQLiteCommand sqlite_cmd = sqlite_connection.CreateCommand();
                        sqlite_cmd.Transaction = transaction;
                        sqlite_cmd.CommandText = "INSERT INTO `tbl_users` ('user_code', 'user_name', 'user_nationalcode', 'user_tell', 'user_phone', 'user_address', 'user_desc') VALUES (@code, @name, @nationalcode, @tell, @phone, @address, @desc) ;";
                        sqlite_cmd.Parameters.AddWithValue("@code", row[0]);
                        sqlite_cmd.Parameters.AddWithValue("@name", row[1]);
                        sqlite_cmd.Parameters.AddWithValue("@nationalcode", row[2]);
                        sqlite_cmd.Parameters.AddWithValue("@tell", row[3]);
                        sqlite_cmd.Parameters.AddWithValue("@phone", row[4]);
                        sqlite_cmd.Parameters.AddWithValue("@address", row[5]);
                        sqlite_cmd.Parameters.AddWithValue("@desc", row[6]);
                        sqlite_cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                sqlite_connection.Close();
                excelConnection.Close();
                MessageBox.Show("فایل انتخاب شده با موفقیت به لیست اضافه گردید");
                // The grid is reloaded only after the commit, on the current page window.
                loadCustomer();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Closes both connections on every path, including the early return when nothing
                // is to be imported and an error in the middle of the import.
                excelConnection.Close();
                sqlite_connection.Close();
            }
        }
        #endregion
        #region  search

        /// <summary>
        /// Runs on every keystroke. With empty text, loadCustomer restores the paged view and the
        /// search is skipped.
        /// </summary>
        private void _txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            var text = _txtSearch.Text.Trim();
            if (text == string.Empty)
            {
                loadCustomer();
                return;
            }
            // One @text parameter serves all seven LIKE clauses. For example, typing 12 becomes
            // %12% and matches any row with 12 anywhere in any of these columns. The results are
            // not paged.
            srchUser("user_code LIKE @text OR user_name LIKE @text OR user_nationalcode LIKE @text OR user_tell LIKE @text OR user_phone LIKE @text OR user_address LIKE @text OR user_desc LIKE @text", "%" + text + "%");
        }
        private void srchUser(string condition, string pattern)
        {
            SQLiteConnection sqlite_connection = new SQLiteConnection(dbConnectionString);
            try
            {
                sqlite_connection.Open();
                // condition is concatenated into the SQL, so callers must pass fixed text. Here
                // the typed text only ever reaches the query through @text.
                SQLiteCommand sqlite_command = new SQLiteCommand("SELECT * FROM  tbl_users WHERE " + condition + "; ", sqlite_connection);
                sqlite_command.Parameters.AddWithValue("@text", pattern);
                sqlite_command.ExecuteNonQuery();
                SQLiteDataAdapter adapter1 = new SQLiteDataAdapter();
                DataTable dt = new DataTable("tbl_users");
                adapter1.SelectCommand = sqlite_command;
                adapter1.Fill(dt);
                // Search results replace the paged view, while min, max and the labels keep their
                // values. Clearing the box reloads that same window.
                datagrid.ItemsSource = dt.DefaultView;
                adapter1.Update(dt);
                sqlite_connection.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Reloads the current page window from the fields, which discards any search results
        /// shown.
        /// </summary>
        private void refreshWrap_MouseDown(object sender, MouseButtonEventArgs e) => loadCustomer();


        private void refreshWrap_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Nudges the icon and sets the pressed background while the button is held.
            imgRefresh.Margin = new Thickness(0, 2, 4, 0);
            SolidColorBrush custom = (SolidColorBrush)new BrushConverter().ConvertFrom("#e5e5e5");
            refreshWrap.Background = custom;
        }

        private void refreshWrap_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Restores the icon margin and the resting background when the button is released.
            imgRefresh.Margin = new Thickness(0, 0, 0, 0);
            SolidColorBrush custom = (SolidColorBrush)new BrushConverter().ConvertFrom("#f5f5f5");
            refreshWrap.Background = custom;
        }
    }
}
