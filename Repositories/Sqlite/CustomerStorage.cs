/*
 * Reads and writes the SQLite customers table for ICustomerStorage, turning each DataRow into a
 * Customer by column position and each Customer back into named SQL parameters. Queries go through
 * SQLiteHelper.ExecuteQuery as a DataTable, and writes go through SQLiteHelper.ExecuteNonQuery,
 * whose affected-row count becomes the bool result. Create and Update first call GetCustomerByID,
 * so every write costs one extra lookup query, and the lookup and the write are separate calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using DalmeVel.Models;
using DalmeVel.Utilities;

namespace Repositories.Sqlite
{
    class CustomerStorage : ICustomerStorage
    {
        private const string LogFormat = "Repositories.Sqlite,CustomerStorage,";

        #region ICustomerStorage 成员

        /// <summary>
        /// Returns one Customer per row in the order SQLite gives them, since there is no ORDER BY,
        /// so callers should not rely on a sort. An empty table gives an empty list, not null,
        /// unlike GetCustomerByID, which gives null when nothing matches.
        /// </summary>
        public List<Customer> GetAllCustomers()
        {
            var Customers = new List<Customer>();
            string sql = "SELECT * FROM customers";
            var table = SQLiteHelper.ExecuteQuery(sql);
            // The columns are read by position, so this depends on the order in the customers
            // CREATE script.
            foreach (DataRow row in table.Rows)
            {
                Customer customer = new Customer();
                // id, name and gsswdjNo use ToString, which turns a DBNull cell into an empty
                // string; the other text columns go through GetDefaultString with string.Empty as
                // the fallback. Every value is trimmed, so leading or trailing spaces saved by a
                // write are not seen on read.
                customer.id = row[0].ToString().Trim();
                customer.name = row[1].ToString().Trim();
                customer.gsswdjNo = row[2].ToString().Trim();
                // Convert.ToBoolean throws if the cell is DBNull.
                customer.ExistInLocal = Convert.ToBoolean(row[3]);
                // Property names differ from column names here: QcyeState is column
                // BeginDataState, JxfpState is InInvoiceState, XxfpState is OutInvoiceState,
                // SbState is DeclarationState and KhxxState is CustomerState, as the insert
                // parameters in Create show. Keep this mapping in step with them.
                customer.IsApplyByNetwork = row[4].GetDefaultString(string.Empty).Trim();
                customer.QcyeState = row[5].GetDefaultString(string.Empty).Trim();
                customer.JxfpState = row[6].GetDefaultString(string.Empty).Trim();
                customer.XxfpState = row[7].GetDefaultString(string.Empty).Trim();
                customer.SbState = row[8].GetDefaultString(string.Empty).Trim();
                // TaxDate is stored as TEXT and kept as a string; it is not parsed into a date on
                // read.
                customer.TaxDate = row[9].GetDefaultString(string.Empty).Trim();
                customer.code = row[10].GetDefaultString(string.Empty).Trim();
                customer.KhxxState = row[11].GetDefaultString(string.Empty).Trim();
                Customers.Add(customer);
            }
            return Customers;
        }

        public Customer GetCustomerByID(string id)
        {
            Customer customer = null;
            // The id is the primary key, so there is at most one row. If there is none, the result
            // stays null.
            string sql = "SELECT * FROM customers WHERE ID = @ID";
            // The id is bound as a parameter, not joined into the SQL text, so quotes in it do not
            // change the query. SQLite matches ID to the id column because its column names are
            // not case sensitive.
            var para = new SQLiteParameter("@ID", id);
            var table = SQLiteHelper.ExecuteQuery(sql, new SQLiteParameter[] { para });
            foreach (DataRow row in table.Rows)
            {
                // This mapping repeats the one in GetAllCustomers line for line, so a change to
                // the column order or a new column has to be made in both places.
                customer = new Customer();
                customer.id = row[0].ToString().Trim();
                customer.name = row[1].ToString().Trim();
                customer.gsswdjNo = row[2].ToString().Trim();
                customer.ExistInLocal = Convert.ToBoolean(row[3]);
                customer.IsApplyByNetwork = row[4].GetDefaultString(string.Empty).Trim();
                customer.QcyeState = row[5].GetDefaultString(string.Empty).Trim();
                customer.JxfpState = row[6].GetDefaultString(string.Empty).Trim();
                customer.XxfpState = row[7].GetDefaultString(string.Empty).Trim();
                customer.SbState = row[8].GetDefaultString(string.Empty).Trim();
                customer.TaxDate = row[9].GetDefaultString(string.Empty).Trim();
                customer.code = row[10].GetDefaultString(string.Empty).Trim();
                customer.KhxxState = row[11].GetDefaultString(string.Empty).Trim();
            }
            return customer;
        }

        /// <summary>
        /// customer must not be null, since customer.id is read before anything else. The lookup
        /// and the insert are separate calls, so a row added in between is not seen here; the
        /// primary key on id still keeps a second row with the same id out of the table.
        /// </summary>
        public bool Create(Customer customer)
        {
            bool result = false;
            // A customer that already exists is refused, so Create never overwrites. Use Update
            // for that.
            if (GetCustomerByID(customer.id) != null)
            {
                return false;
            }
            // The VALUES list has no column names, so its order has to match the table's column
            // order exactly, including columns that plugins may add later.
            string sql = @"INSERT INTO customers VALUES(@ID,
                                                          @Name,
                                                          @gsswdjNo,
                                                          @ExistInLocal,
                                                          @IsApplyByNetwork,
                                                          @BeginDataState,
                                                          @InInvoiceState,
                                                          @OutInvoiceState,
                                                          @DeclarationState,
                                                          @TaxDate,
                                                          @Code,
                                                          @CustomerState)";
            // Parameters are matched to placeholders by name, so the order of this array does not
            // matter, but each name must appear in the SQL. ExistInLocal goes in as a bool for the
            // BOOL column, and the read methods turn it back with Convert.ToBoolean.
            SQLiteParameter[] paras =  { 
                                       new SQLiteParameter("@ID",customer.id),
                                       new SQLiteParameter("@Name",customer.name),
                                       new SQLiteParameter("@gsswdjNo",customer.gsswdjNo),
                                       new SQLiteParameter("@ExistInLocal",customer.ExistInLocal),
                                       new SQLiteParameter("@IsApplyByNetwork",customer.IsApplyByNetwork),
                                       new SQLiteParameter("@BeginDataState",customer.QcyeState),
                                       new SQLiteParameter("@InInvoiceState",customer.JxfpState),
                                       new SQLiteParameter("@OutInvoiceState",customer.XxfpState),
                                       new SQLiteParameter("@DeclarationState",customer.SbState),
                                       new SQLiteParameter("@TaxDate", customer.TaxDate),
                                       new SQLiteParameter("@Code",customer.code),
                                       new SQLiteParameter("@CustomerState",customer.KhxxState)
                                       };
            // Success means exactly one row was inserted. -1 from a failure also gives false.
            if (SQLiteHelper.ExecuteNonQuery(sql, paras) == 1)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// The same id is used to find, delete and re-insert the row, so Update can change every
        /// field except id; to change an id, Delete the old customer and Create the new one.
        /// </summary>
        public bool Update(Customer customer)
        {
            bool result = false;
            // Update is a delete followed by an insert, sent as one batch so that both run in one
            // transaction: if the insert fails, the delete is rolled back and the stored customer
            // stays. If the id does not exist, nothing is written.
            if (GetCustomerByID(customer.id) != null)
            {
                string sql = @"delete from customers where id = @ID;
                               INSERT INTO customers VALUES(@ID,
                                                          @Name,
                                                          @gsswdjNo,
                                                          @ExistInLocal,
                                                          @IsApplyByNetwork,
                                                          @BeginDataState,
                                                          @InInvoiceState,
                                                          @OutInvoiceState,
                                                          @DeclarationState,
                                                          @TaxDate,
                                                          @Code,
                                                          @CustomerState)";
                // @ID appears in both the delete and the insert, and this one parameter fills
                // both. The rest of the list is the same as in Create, so keep the two in step.
                SQLiteParameter[] paras =  { 
                                           new SQLiteParameter("@ID",customer.id),
                                           new SQLiteParameter("@Name",customer.name),
                                           new SQLiteParameter("@gsswdjNo",customer.gsswdjNo),
                                           new SQLiteParameter("@ExistInLocal",customer.ExistInLocal),
                                           new SQLiteParameter("@IsApplyByNetwork",customer.IsApplyByNetwork),
                                           new SQLiteParameter("@BeginDataState",customer.QcyeState),
                                           new SQLiteParameter("@InInvoiceState",customer.JxfpState),
                                           new SQLiteParameter("@OutInvoiceState",customer.XxfpState),
                                           new SQLiteParameter("@DeclarationState",customer.SbState),
                                           new SQLiteParameter("@TaxDate", customer.TaxDate),
                                           new SQLiteParameter("@Code",customer.code),
                                           new SQLiteParameter("@CustomerState",customer.KhxxState)
                                           };
                // Success means one row deleted and one inserted. -1 from a failure also gives
                // false.
                if (SQLiteHelper.ExecuteNonQuery(sql, paras) == 2)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike Create and Update, Delete does not look the customer up first; the affected-row
        /// count alone tells whether it existed.
        /// </summary>
        public bool Delete(string id)
        {
            bool result = false;
            string sql = @"delete from customers where id = @ID";
            SQLiteParameter[] paras = {
                                      new SQLiteParameter("@ID",id)
                                      };
            // Only a single deleted row counts as success. A missing id gives false.
            if (SQLiteHelper.ExecuteNonQuery(sql, paras) == 1)
            {
                result = true;
            }
            return result;
        }
        #endregion
    }
}
