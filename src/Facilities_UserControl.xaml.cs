/*
 * A WPF control that lists the rows of tbl_facilities from a local SQLite file in a grid and lets
 * the user add, edit and delete them. Each row's edit button copies that row into the text boxes,
 * puts its id in txtIdHidden and swaps the New button for the Edit button. btnNew_Click and
 * btnEdit_Click both go through save, which refuses a duplicate facility number and then inserts
 * or updates. Delete and save both refill the grid through loadFacilities. Every database method
 * opens its own connection from dbConnectionString.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;

namespace jallelix
{
    /// <summary>
    /// Interaction logic for Facilities_UserControl.xaml
    /// </summary>
    public partial class Facilities_UserControl : UserControl
    {
        /// <summary>
        /// A relative path, so the SQLite file is looked up from the process working directory.
        /// </summary>
        private string dbConnectionString = "Data Source=database.sqlite;Version=3;";

        public Facilities_UserControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The grid is filled once the control is loaded rather than in the constructor.
            loadFacilities();
        }

        /// <summary>
        /// Binds every facility to the grid, newest id first. Borrower and sponsors are customer
        /// codes (user_code).
        /// </summary>
        private void loadFacilities()
        {
            SQLiteConnection sqlite_connection = new SQLiteConnection(dbConnectionString);
            try
            {
                sqlite_connection.Open();
                // All columns are selected so the edit and delete handlers can read faci_id and
                // the other fields from the row views.
                SQLiteCommand sqlite_command = new SQLiteCommand("SELECT * FROM `tbl_facilities` ORDER BY `faci_id` DESC", sqlite_connection);
                SQLiteDataAdapter adapter1 = new SQLiteDataAdapter();
                DataTable dt = new DataTable("tbl_facilities");
                adapter1.SelectCommand = sqlite_command;
                adapter1.Fill(dt);
                // Binding the DefaultView makes each grid row's DataContext a DataRowView, which
                // the edit and delete buttons cast back.
                datagrid.ItemsSource = dt.DefaultView;
                sqlite_connection.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btn_edit_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's row, so no grid selection is needed.
            DataRowView catRowView = (DataRowView)((FrameworkElement)sender).DataContext;
            // The id goes into the hidden box so btnEdit_Click can pass it to save. ToString turns
            // a null cell into an empty string.
            txtIdHidden.Text = catRowView["faci_id"].ToString();
            txtNumber.Text = catRowView["faci_number"].ToString();
            txtBorrower.Text = catRowView["faci_borrower"].ToString();
            txtSponsor1.Text = catRowView["faci_sponsor1"].ToString();
            txtSponsor2.Text = catRowView["faci_sponsor2"].ToString();
            txtSponsor3.Text = catRowView["faci_sponsor3"].ToString();
            txtSponsor4.Text = catRowView["faci_sponsor4"].ToString();
            txtSponsor5.Text = catRowView["faci_sponsor5"].ToString();
            // This swap puts the form in edit mode. Pressing New instead would call save(0) and
            // insert a second row.
            btnNew.Visibility = Visibility.Hidden;
            btnEdit.Visibility = Visibility.Visible;
        }

        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            DataRowView catRowView = (DataRowView)((FrameworkElement)sender).DataContext;
            // Any answer but Yes leaves the row in place, and No is the default button.
            if (MessageBox.Show("آیا مطمئن به حذف تسهیلات مورد نظر هستید؟", "تایید حذف رکورد", MessageBoxButton.YesNo, MessageBoxImage.Asterisk, MessageBoxResult.No) != MessageBoxResult.Yes)
            {
                return;
            }
            SQLiteConnection sqlite_connection = new SQLiteConnection(dbConnectionString);
            try
            {
                sqlite_connection.Open();
                SQLiteCommand sqlite_cmd = new SQLiteCommand("DELETE FROM `tbl_facilities` WHERE `faci_id` = @id;", sqlite_connection);
                // The id comes from the row view as it stood when the grid was last filled.
                sqlite_cmd.Parameters.AddWithValue("@id", catRowView["faci_id"]);
                sqlite_cmd.ExecuteNonQuery();
                sqlite_connection.Close();
                // Reloading rebuilds the DataTable so the deleted row leaves the grid.
                loadFacilities();
            }
            catch (Exception ex)
            {
                MessageBox.Show("خطا در حذف تسهیلات" + ex.Message);
            }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            // An id of 0 makes save insert rather than update.
            save(0);
        }

        /// <summary>
        /// Saves the facility whose id btn_edit_Click put in txtIdHidden, then returns the form to
        /// adding.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // txtIdHidden must hold an integer here; btn_edit_Click sets it before it makes this
            // button visible. The form is cleared only when save reports success, so a refused
            // duplicate keeps the entered values for correction.
            if (save(int.Parse(txtIdHidden.Text)))
            {
                btnCls_Click(sender, e);
            }
        }

        /// <summary>
        /// Inserts the form as a new facility when id is 0, else updates the row with that id.
        /// A facility number that another row already holds is refused.
        /// </summary>
        private bool save(int id)
        {
            SQLiteConnection sqlite_connection = new SQLiteConnection(dbConnectionString);
            try
            {
                sqlite_connection.Open();
                // Example: editing row 7 while keeping its number 1001 excludes row 7 itself, so
                // the count is 0 and the update goes ahead. If row 3 also holds 1001, the count is
                // 1 and the save stops. With id 0, every row whose id is not 0 is checked.
                SQLiteCommand SQLITE_command = new SQLiteCommand("SELECT COUNT(*) FROM `tbl_facilities` WHERE `faci_number` = @number AND `faci_id` != @id;", sqlite_connection);
                SQLITE_command.Parameters.AddWithValue("@number", txtNumber.Text);
                SQLITE_command.Parameters.AddWithValue("@id", id);
                if (Convert.ToInt32(SQLITE_command.ExecuteScalar()) > 0)
                {
                    MessageBox.Show("شماره تسهیلات وارد شده تکراری می باشد\nلطفا شماره تسهیلات را تغییر دهید", "خطای سیستم", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                SQLiteCommand sqlite_cmd = sqlite_connection.CreateCommand();
                // One parameter set serves both statements. @id is bound even for the insert,
                // whose text does not use it.
                sqlite_cmd.CommandText = id == 0
                    ? "INSERT INTO `tbl_facilities` (`faci_number`, `faci_borrower`, `faci_sponsor1`, `faci_sponsor2`, `faci_sponsor3`, `faci_sponsor4`, `faci_sponsor5`) VALUES (@number, @borrower, @sponsor1, @sponsor2, @sponsor3, @sponsor4, @sponsor5);"
                    : "UPDATE `tbl_facilities` SET `faci_number` = @number, `faci_borrower` = @borrower, `faci_sponsor1` = @sponsor1, `faci_sponsor2` = @sponsor2, `faci_sponsor3` = @sponsor3, `faci_sponsor4` = @sponsor4, `faci_sponsor5` = @sponsor5 WHERE `faci_id` = @id;";
                sqlite_cmd.Parameters.AddWithValue("@number", txtNumber.Text);
                sqlite_cmd.Parameters.AddWithValue("@borrower", txtBorrower.Text);
                sqlite_cmd.Parameters.AddWithValue("@sponsor1", txtSponsor1.Text);
                sqlite_cmd.Parameters.AddWithValue("@sponsor2", txtSponsor2.Text);
                sqlite_cmd.Parameters.AddWithValue("@sponsor3", txtSponsor3.Text);
                sqlite_cmd.Parameters.AddWithValue("@sponsor4", txtSponsor4.Text);
                sqlite_cmd.Parameters.AddWithValue("@sponsor5", txtSponsor5.Text);
                sqlite_cmd.Parameters.AddWithValue("@id", id);
                sqlite_cmd.ExecuteNonQuery();
                // The grid is refilled through a second connection while this one is still open;
                // this one closes in finally.
                loadFacilities();
                MessageBox.Show(id == 0 ? "اطلاعات تسهیلات جدید با موفقیت ذخیره گردید" : "اطلاعات با موفقیت به روز رسانی گردید");
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "خطا");
                return false;
            }
            finally
            {
                // Closes the connection on every path, including the early return for a duplicate
                // number.
                sqlite_connection.Close();
            }
        }

        /// <summary>
        /// Empties the fields and returns the form from editing to adding.
        /// </summary>
        private void btnCls_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the id goes together with hiding the Edit button below, because
            // btnEdit_Click parses this text.
            txtIdHidden.Text = "";
            txtNumber.Text = "";
            txtBorrower.Text = "";
            txtSponsor1.Text = "";
            txtSponsor2.Text = "";
            txtSponsor3.Text = "";
            txtSponsor4.Text = "";
            txtSponsor5.Text = "";
            // Back in add mode, New inserts through save(0) again.
            btnNew.Visibility = Visibility.Visible;
            btnEdit.Visibility = Visibility.Hidden;
        }
    }
}
