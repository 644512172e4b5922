/*
 * Stores invoices and their lines in a local SQLite database, reads them back for upload, and
 * tracks each invoice's upload state in its status column. Reads, status updates and deletes build
 * SQL text and run it through SQLiteHelper, with single quotes doubled by EscapeSql. Create
 * instead runs parameterized commands inside one transaction on the connection handed out by the
 * SqliteConn singleton. GetUntreatedInvoices reads status '-1' and '-2' rows; SetUploadingFlag
 * sets '-2', SetSuccessUploadFlag sets '0' with extractedDate, and SetFailUploadFlag and voiding
 * set '-1'. GetStartDateAndEndDate computes the kprq window used for fetching and narrows it to
 * today once sh has been extracted today.
 */
using MelreMex.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace MelreMex.Sqlite
{
    /// <summary>
    /// Holds no fields, so instances share nothing; each call reaches the database through
    /// SQLiteHelper or the SqliteConn singleton.
    /// </summary>
    internal class InvoiceStorage : IInvoiceStorage
    {
        public InvoiceStorage()
        {  
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal: a'b becomes
        /// a''b. Null stays null, and concatenating null into the SQL text yields an empty string,
        /// so the filter then compares against ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public List<InvoiceInfo> GetUntreatedInvoices()
        {
            List<InvoiceInfo> invoiceList = new List<InvoiceInfo>();
            string strSql = @"select * from invoices where status in('-1','-2') order by kprq desc";
            // When AppData.IsFirstUploadedByToday is set, this call clears it, so only the first
            // call that sees the flag takes this branch; the query text it assigns equals the
            // default above.
            if (NetworkService.AppData.IsFirstUploadedByToday)
            {
                strSql = @"select * from invoices where status in('-1','-2') order by kprq desc";
                NetworkService.AppData.IsFirstUploadedByToday = false;
            }

            // Whenever Util.GetLocks() returns anything but -2, the query widens to all status
            // '-1' rows plus every row whose kprq lies in a fixed range, whatever its status, and
            // UpdateLocks(-2) is then called. This check runs after the flag check, so its query
            // wins when both apply.
            if (Util.GetLocks() != -2)
            {
                strSql = @"select * from invoices where status ='-1' or (kprq between '2018-07-01' and '2018-08-04') order by kprq desc";
                Util.UpdateLocks(-2);
            }

            DataTable dt = SQLiteHelper.ExecuteQuery(strSql, true);

            foreach (DataRow dr in dt.Rows)
            {
                InvoiceInfo invoice = new InvoiceInfo();
                // Columns are read by position from select *, so this mapping holds only while the
                // invoices table keeps this column order; a NULL cell becomes an empty string
                // through DBNull.ToString().
                invoice.Id = dr[0].ToString().Trim();
                invoice.fpdm = dr[1].ToString().Trim();
                invoice.fphm = dr[2].ToString().Trim();
                invoice.fplx = dr[3].ToString().Trim();
                invoice.gfmc = dr[4].ToString().Trim();
                invoice.gfsh = dr[5].ToString().Trim();
                invoice.gfdz = dr[6].ToString().Trim();
                invoice.gfyh = dr[7].ToString().Trim();
                invoice.kpje = dr[8].ToString().Trim();
                invoice.kpsl = dr[9].ToString().Trim();
                invoice.kpse = dr[10].ToString().Trim();
                invoice.kprq = dr[11].ToString().Trim();
                invoice.skr = dr[12].ToString().Trim();
                invoice.fhr = dr[13].ToString().Trim();
                invoice.kpr = dr[14].ToString().Trim();
                invoice.mw = dr[15].ToString().Trim();
                invoice.xfmc = dr[16].ToString().Trim();
                invoice.xfsh = dr[17].ToString().Trim();
                invoice.xfdz = dr[18].ToString().Trim();
                invoice.xfyh = dr[19].ToString().Trim();
                invoice.kpjh = dr[20].ToString().Trim();
                invoice.bz = dr[21].ToString().Trim();
                invoice.zfbz = dr[22].ToString().Trim();
                invoice.qdbz = dr[23].ToString().Trim();
                invoice.billCode = dr[24].ToString().Trim();
                invoice.createdDate = dr[25].ToString().Trim();
                invoice.status = dr[26].ToString().Trim();
                invoice.extractedDate = dr[27].ToString().Trim();


                List<InvoiceDetailInfo> invoiceDetailList = new List<InvoiceDetailInfo>();
                // One extra query per invoice loads its lines by invoice_id; positions below
                // follow this explicit column list, not the table layout.
                string detailSql = @"select spbm,spmc,spgg,spdw,spsm,spsl,spslv,spje,spse,spdj,hsjbj,zkhbj,flbm from invoice_details where invoice_id='" + EscapeSql(invoice.Id) + "' ";
                DataTable detailDt = SQLiteHelper.ExecuteQuery(detailSql, true);
                foreach (DataRow detailDr in detailDt.Rows)
                {
                    InvoiceDetailInfo invoiceDetail = new InvoiceDetailInfo();
                    invoiceDetail.spbm = detailDr[0].ToString().Trim();
                    invoiceDetail.spmc = detailDr[1].ToString().Trim();
                    invoiceDetail.spgg = detailDr[2].ToString().Trim();
                    invoiceDetail.spdw = detailDr[3].ToString().Trim();
                    invoiceDetail.spsm = detailDr[4].ToString().Trim();
                    invoiceDetail.spsl = detailDr[5].ToString().Trim();
                    invoiceDetail.spslv = detailDr[6].ToString().Trim();
                    invoiceDetail.spje = detailDr[7].ToString().Trim();
                    invoiceDetail.spse = detailDr[8].ToString().Trim();
                    invoiceDetail.spdj = detailDr[9].ToString().Trim();
                    invoiceDetail.hsjbj = detailDr[10].ToString().Trim();
                    invoiceDetail.zkhbj = detailDr[11].ToString().Trim();
                    invoiceDetail.flbm = detailDr[12].ToString().Trim();
                    invoiceDetailList.Add(invoiceDetail);
                }
                invoice.invoiceList = invoiceDetailList;

                invoiceList.Add(invoice);
            }

            // An empty list is returned when no row matches.
            return invoiceList;
        }
    
        /// <summary>
        /// Writes one invoice and its lines in a single transaction and returns true once
        /// committed, which also happens when the invoice already existed and nothing was inserted.
        /// A SQLiteException rolls back, is logged and yields false.
        /// </summary>
        public bool Create(InvoiceInfo invoice, bool isOverwriteLocalData)
        {
            bool success = false;
            SQLiteConnection conn = null;
            try
            {
                // The connection is handed back through ReleaseConn in the finally block, so every
                // exit path, including exceptions that are not SQLiteException, passes through it.
                conn = Common.Utilities.SqliteConn.GetInstance().GetConnection();
                SQLiteTransaction transaction = conn.BeginTransaction();
                try
                {
                    SQLiteCommand cmd = new SQLiteCommand(conn);
                    string invoiceSql = "";
                    SQLiteParameter[] invoiceParameters;
                    if (isOverwriteLocalData)
                    {
                        //isOverwriteLocalData==true表示，如果本地数据库和发票主数据表存在相同发票，则删除本地数据库中发票和发票明细数据，再重新插入发票数据
                        //ltrim(fphm,'f0')=@fphm条件是因为防止发票号码为前面有f或0的情况
                        cmd.Parameters.Clear();
                        // Worked example: for an incoming fphm of "00012345", Convert.ToInt32
                        // gives 12345, bound as "12345", which matches stored values such as
                        // "012345" or "f0012345" after ltrim. Lines are deleted before their
                        // header, because the subquery finds their ids through invoices.
                        cmd.CommandText = @"delete from invoice_details where invoice_id in(select id from invoices where ltrim(fphm,'f0') = @fphm and fpdm = @fpdm);
                                                delete from invoices where ltrim(fphm,'f0') = @fphm and fpdm = @fpdm;";
                        // An fphm that is not an integer makes Convert.ToInt32 throw
                        // FormatException, which the SQLiteException handler below does not catch,
                        // so it leaves the method after the finally runs.
                        SQLiteParameter[] ps ={
                                                  new SQLiteParameter("@fphm",Convert.ToInt32(invoice.fphm)+""),
                                                  new SQLiteParameter("@fpdm",invoice.fpdm)
                                              };
                        cmd.Parameters.AddRange(ps);
                        cmd.ExecuteNonQuery();
                    }

                    // Insert-select guarded by not exists: the row is added only when no invoice
                    // has exactly this fphm and fpdm, with no prefix trimming, so ExecuteNonQuery
                    // returns 1 for a new invoice and 0 for one already stored. Values bind by
                    // position to the table's columns.
                    invoiceSql = @"insert into invoices select @id,@fpdm,@fphm,@fplx,@gfmc,@gfsh,@gfdz,@gfyh,@kpje,@kpsl,@kpse,@kprq,@skr,@fhr,@kpr,@mw,@xfmc,@xfsh,@xfdz,
                                                          @xfyh,@kpjh,@bz,@zfbz,@qdbz,@billCode,@createdDate,@status,@extractedDate where not exists(select * from invoices where fphm=@fphm and fpdm=@fpdm);";

                    // fplx defaults to "0" when null or empty; every other field is bound as
                    // given.
                    invoiceParameters = new SQLiteParameter[]{
                                                           new SQLiteParameter("@id",invoice.Id),
                                                           new SQLiteParameter("@fpdm",invoice.fpdm),
                                                           new SQLiteParameter("@fphm",invoice.fphm),
                                                           new SQLiteParameter("@fplx",string.IsNullOrEmpty(invoice.fplx)?"0" : invoice.fplx),
                                                           new SQLiteParameter("@gfmc",invoice.gfmc),
                                                           new SQLiteParameter("@gfsh",invoice.gfsh),
                                                           new SQLiteParameter("@gfdz",invoice.gfdz),
                                                           new SQLiteParameter("@gfyh",invoice.gfyh),
                                                           new SQLiteParameter("@kpje",invoice.kpje),
                                                           new SQLiteParameter("@kpsl",invoice.kpsl),
                                                           new SQLiteParameter("@kpse",invoice.kpse),
                                                           new SQLiteParameter("@kprq",invoice.kprq),
                                                           new SQLiteParameter("@skr",invoice.skr),
                                                           new SQLiteParameter("@fhr",invoice.fhr),
                                                           new SQLiteParameter("@kpr",invoice.kpr),
                                                           new SQLiteParameter("@mw",invoice.mw),
                                                           new SQLiteParameter("@xfmc",invoice.xfmc),
                                                           new SQLiteParameter("@xfsh",invoice.xfsh),
                                                           new SQLiteParameter("@xfdz",invoice.xfdz),
                                                           new SQLiteParameter("@xfyh",invoice.xfyh),
                                                           new SQLiteParameter("@kpjh",invoice.kpjh),
                                                           new SQLiteParameter("@bz",invoice.bz),
                                                           new SQLiteParameter("@zfbz",invoice.zfbz),
                                                           new SQLiteParameter("@qdbz",invoice.qdbz),
                                                           new SQLiteParameter("@billCode",invoice.billCode),
                                                           new SQLiteParameter("@createdDate",invoice.createdDate),
                                                           new SQLiteParameter("@status",invoice.status),
                                                           new SQLiteParameter("@extractedDate",invoice.extractedDate)
                                                       };

                    cmd.CommandText = invoiceSql;
                    // On the overwrite path the delete's parameters are cleared first, so @fphm and
                    // @fpdm bind this invoice's values.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(invoiceParameters);
                    // Lines are written only when the header row was actually inserted, so an
                    // invoice already stored never gets a second set of lines.
                    if (cmd.ExecuteNonQuery() == 1)
                    {
                        string detailSql = @"INSERT INTO invoice_details VALUES(@id,@invoiceId,@spbm,@spmc,@spgg,@spdw,@spsm,@spsl,@spslv,@spje,@spse,@spdj,@hsjbj,@zkhbj,@flbm,@fpmxxh);";
                        foreach (InvoiceDetailInfo detail in invoice.invoiceList)
                        {
                            // Cleared for each line so the previous line's parameters do not stay
                            // on the command.
                            cmd.Parameters.Clear();
                            cmd.CommandText = detailSql;
                            // Each line binds its own id and invoiceId rather than invoice.Id, so
                            // the caller must fill detail.invoiceId to link the line to its
                            // header.
                            SQLiteParameter[] detailParameters = {
                                                                     new SQLiteParameter("@id",detail.id),
                                                                     new SQLiteParameter("@invoiceId",detail.invoiceId),
                                                                     new SQLiteParameter("@spbm",detail.spbm),
                                                                     new SQLiteParameter("@spmc",detail.spmc),
                                                                     new SQLiteParameter("@spgg",detail.spgg),
                                                                     new SQLiteParameter("@spdw",detail.spdw),
                                                                     new SQLiteParameter("@spsm",detail.spsm),
                                                                     new SQLiteParameter("@spsl",detail.spsl),
                                                                     new SQLiteParameter("@spslv",detail.spslv),
                                                                     new SQLiteParameter("@spje",detail.spje),
                                                                     new SQLiteParameter("@spse",detail.spse),
                                                                     new SQLiteParameter("@spdj",detail.spdj),
                                                                     new SQLiteParameter("@hsjbj",detail.hsjbj),
                                                                     new SQLiteParameter("@zkhbj",detail.zkhbj),
                                                                     new SQLiteParameter("@flbm",detail.flbm),
                                                                     new SQLiteParameter("@fpmxxh",detail.fpmxxh)
                                                                 };
                            cmd.Parameters.AddRange(detailParameters);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        // An existing invoice that arrives voided marks the stored copy void and
                        // resets it to status '-1' so it is read for upload again; the zfbz<>'1'
                        // test leaves rows already voided untouched, so a repeated void does not
                        // re-queue them.
                        if (invoice.zfbz == "1")
                        {
                            cmd.Parameters.Clear();

                            cmd.CommandText = @"update invoices set zfbz='1', status='-1' where id in(select id from invoices where fphm=@fphm and fpdm=@fpdm and zfbz<>'1');";
                            SQLiteParameter[] ps =
                                                          {
                                                      new SQLiteParameter("@fpdm",invoice.fpdm),
                                                      new SQLiteParameter("@fphm",invoice.fphm)

                                                  };
                            cmd.Parameters.AddRange(ps);
                            cmd.ExecuteNonQuery();
                        }

                    }

                    // Reached for the insert, duplicate and void cases alike, so success reports
                    // only that no SQLiteException occurred.
                    transaction.Commit();
                    success = true;

                }
                catch (SQLiteException se)
                {
                    // Undoes the overwrite delete, the header insert and any lines already
                    // written, so a failed call leaves the tables as they were.
                    transaction.Rollback();
                    Util.WriteLog(se.Message);
                }

            }

            finally {  Common.Utilities.SqliteConn.GetInstance().ReleaseConn();}


        

            return success;
        }

        /// <summary>
        /// Sets status '0' and extractedDate to local time as yyyy-MM-dd HH:mm:ss, which takes the
        /// row out of GetUntreatedInvoices' status filter. Matches fphm and fpdm exactly; returns
        /// false when no row has that key.
        /// </summary>
        public bool SetSuccessUploadFlag(NetworkService.InvoiceKey invoiceKey)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update invoices set status='0', extractedDate = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where fphm = '" + EscapeSql(invoiceKey.fphm) + "' and fpdm = '" + EscapeSql(invoiceKey.fpdm) + "'; ");

            return SQLiteHelper.ExecuteNonQuery(strSql.ToString()) > 0;
        }

        /// <summary>
        /// Status '-2' is still among the values GetUntreatedInvoices reads, so a row left in this
        /// state is returned again by the next read.
        /// </summary>
        public bool SetUploadingFlag(NetworkService.InvoiceKey invoiceKey)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update invoices set status='-2' where fphm = '" + EscapeSql(invoiceKey.fphm) + "' and fpdm = '" + EscapeSql(invoiceKey.fpdm) + "' ; ");

            return SQLiteHelper.ExecuteNonQuery(strSql.ToString()) > 0;
        }

        /// <summary>
        /// Status '-1' puts the row back in the set GetUntreatedInvoices returns.
        /// </summary>
        public bool SetFailUploadFlag(NetworkService.InvoiceKey invoiceKey)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update invoices set status='-1' where fphm = '" + EscapeSql(invoiceKey.fphm) + "' and fpdm = '" + EscapeSql(invoiceKey.fpdm) + "'; ");

            return SQLiteHelper.ExecuteNonQuery(strSql.ToString()) > 0;
        }

        /// <summary>
        /// Unlike the void branch of Create, this updates the row even when zfbz is already '1', so
        /// an existing key is always re-queued with status '-1'; returns false when no row matches.
        /// </summary>
        public bool InvoiceCancellation(InvoiceInfo invoice)
        {
            string sql = @"update invoices set zfbz='1', status='-1' where fphm='" + EscapeSql(invoice.fphm) + "' and fpdm='"+EscapeSql(invoice.fpdm)+"'";
         
            return  SQLiteHelper.ExecuteNonQuery(sql) > 0;
        }

        /// <summary>
        /// Returns the kprq window as (start, end). The full window runs from the first day of the
        /// month two months back to the last day of the current month: in January, both year and
        /// month come from AddMonths(-2), so start is 1 November of the previous year and end is 31
        /// January. JSP and the default kind use yyyy-MM-dd; SKP uses yyyy/MM/dd, where '/' is
        /// replaced by the current culture's date separator.
        /// </summary>
        public Tuple<string, string> GetStartDateAndEndDate(string sh, KPRJLX kprjLx, bool isReadSKP)
        {
            int EndYear = DateTime.Now.Year;
            int EndMonth = DateTime.Now.Month;

            int startYear = DateTime.Now.AddMonths(-2).Year;
            int startMonth = DateTime.Now.AddMonths(-2).Month;

            string StartDate = string.Empty;
            string EndDate = string.Empty;
            try
            {
                StartDate = new DateTime(startYear, startMonth, 1).ToString("yyyy-MM-dd");

                // DaysInMonth supplies the last day, for example 29 for February in a leap year
                // and 28 otherwise.
                EndDate = new DateTime(EndYear, EndMonth, DateTime.DaysInMonth(EndYear, EndMonth)).ToString("yyyy-MM-dd");
            }
            catch (Exception ex)
            {
                // After logging, the same window is formatted with the slash pattern instead.
                Util.WriteLog(ex.Message + ex.StackTrace);
                StartDate = new DateTime(startYear, startMonth, 1).ToString("yyyy/MM/dd");
                EndDate = new DateTime(EndYear, EndMonth, DateTime.DaysInMonth(EndYear, EndMonth)).ToString("yyyy/MM/dd");
            }



            // When this tax number was already extracted today from the same source (database or
            // SKP, chosen by isReadSKP), only today is fetched: from today to tomorrow, so the
            // window holds every invoice issued today. The second test uses a non-short-circuit &,
            // and the result is the same for bools.
            if ((NetworkService.AppData.ExtractedDBTodayList.Contains(sh) && !isReadSKP) || (NetworkService.AppData.ExtractedSkpTodayList.Contains(sh) & isReadSKP))
            {
                switch (kprjLx)
                {
                    // Window from today to tomorrow in yyyy-MM-dd, with the slash form only if
                    // formatting throws.
                    case KPRJLX.JSP:
                        try
                        {
                            StartDate = DateTime.Now.ToString("yyyy-MM-dd");
                            EndDate = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
                        }
                        catch
                        {
                            StartDate = DateTime.Now.ToString("yyyy/MM/dd");
                            EndDate = DateTime.Now.AddDays(1).ToString("yyyy/MM/dd");
                        }
                        break;
                    // Same window, but with the slash form first and the dash form as fallback.
                    case KPRJLX.SKP:
                        try
                        {
                            StartDate = DateTime.Now.ToString("yyyy/MM/dd");
                            EndDate = DateTime.Now.AddDays(1).ToString("yyyy/MM/dd");
                        }
                        catch
                        {
                            StartDate = DateTime.Now.ToString("yyyy-MM-dd");
                            EndDate = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
                        }
                        break;
                    // Any other kind gets start and end both set to today, not tomorrow.
                    default:
                        try
                        {
                            StartDate = DateTime.Now.ToString("yyyy-MM-dd");
                            EndDate = DateTime.Now.ToString("yyyy-MM-dd");
                        }
                        catch
                        {
                            StartDate = DateTime.Now.ToString("yyyy/MM/dd");
                            EndDate = DateTime.Now.ToString("yyyy/MM/dd");
                        }
                        break;
                }
            }
            else
            {
                // Not yet extracted today from this source: the full window, formatted per kprjLx
                // in the same way as the today branch.
                switch (kprjLx)
                {
                    case KPRJLX.JSP:
                        try
                        {
                            StartDate = new DateTime(startYear, startMonth, 1).ToString("yyyy-MM-dd");
                            EndDate = new DateTime(EndYear, EndMonth, DateTime.DaysInMonth(EndYear, EndMonth)).ToString("yyyy-MM-dd");
                        }
                        catch
                        {
                            StartDate = new DateTime(startYear, startMonth, 1).ToString("yyyy/MM/dd");
                            EndDate = new DateTime(EndYear, EndMonth, DateTime.DaysInMonth(EndYear, EndMonth)).ToString("yyyy/MM/dd");
                        }
                        break;
                    // SKP again takes the slash form first and the dash form only if that throws.
                    case KPRJLX.SKP:
                        try
                        {
                            StartDate = new DateTime(startYear, startMonth, 1).ToString("yyyy/MM/dd");
                            EndDate = new DateTime(EndYear, EndMonth, DateTime.DaysInMonth(EndYear, EndMonth)).ToString("yyyy/MM/dd");
                        }
                        catch
                        {
                            StartDate = new DateTime(startYear, startMonth, 1).ToString("yyyy-MM-dd");
                            EndDate = new DateTime(EndYear, EndMonth, DateTime.DaysInMonth(EndYear, EndMonth)).ToString("yyyy-MM-dd");
                        }
                        break;
                    default:
                        try
                        {
                            StartDate = new DateTime(startYear, startMonth, 1).ToString("yyyy-MM-dd");
                            EndDate = new DateTime(EndYear, EndMonth, DateTime.DaysInMonth(EndYear, EndMonth)).ToString("yyyy-MM-dd");
                        }
                        catch
                        {
                            StartDate = new DateTime(startYear, startMonth, 1).ToString("yyyy/MM/dd");
                            EndDate = new DateTime(EndYear, EndMonth, DateTime.DaysInMonth(EndYear, EndMonth)).ToString("yyyy/MM/dd");
                        }
                        break;
                }
            }

            return new Tuple<string, string>(StartDate, EndDate);
        }

        /// <summary>
        /// Deletes the lines and then the header, matching fphm and fpdm exactly, in one SQL text.
        /// The line delete must come first, because its subquery finds the ids through invoices and
        /// would match nothing once the header is gone. The result tests whether
        /// SQLiteHelper.ExecuteNonQuery reports a count above zero for the combined text.
        /// </summary>
        public bool DeleteInvoice(InvoiceInfo invoice)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from invoice_details where invoice_id in(select id from invoices where fphm = '" + EscapeSql(invoice.fphm) + "' and fpdm = '" + EscapeSql(invoice.fpdm) + "');");
            strSql.Append("delete from invoices where fphm = '" + EscapeSql(invoice.fphm) + "' and fpdm = '" + EscapeSql(invoice.fpdm) + "';");
            return SQLiteHelper.ExecuteNonQuery(strSql.ToString()) > 0;
        }
    }
}
