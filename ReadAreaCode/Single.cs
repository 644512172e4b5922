/*
 * Reads one taxpayer's issued invoices from a SQLite file and returns them as an XML response that
 * carries a result code and message. ExtractionJS drives this: GetInvoiceMain loads the main rows
 * for a date range, and InvoicesConverter writes one Inv_Info element per row. For types other
 * than "j", InvoicesConverter also calls GetInvoiceDetail to get each invoice's lines. Each query
 * opens its own connection from the string built in the constructor, so the constructor's three
 * arguments decide which file is read. ReadJS is a separate route that fetches invoice JSON
 * through an SDK object and fills the public properties.
 */
using System;
using System.Linq;
using System.Xml;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace ReadAreaCode
{
    /// <summary>
    /// Each instance is bound to one taxpayer folder. Its fields are set only in the constructor,
    /// and the four properties are written only by ReadJS.
    /// </summary>
    public class Single
    {
        private string nsrsbh;
        private string path;
        private string extension;
        private string connectionString;

        public string JspBh { get; set; }

        public string swjgdm { get; set; }

        public string swjgmc { get; set; }

        public string nsrxz { get; set; }

        public Single(string nsrsbh, string path, string extension)
        {
            this.nsrsbh = nsrsbh;
            this.path = path;
            this.extension = extension;
            // With path "C:/T", nsrsbh "A1" and extension "e", the data source is
            // "C:/T/A1.e\bin\cc3268.dll". Because FailIfMissing=false, a missing file is created
            // empty instead of failing at open, and the later query errors then surface as
            // SQLiteException.
            connectionString = "Data Source=" + path + "/" + nsrsbh + "." + extension + "\\bin\\cc3268.dll" + ";Version=3;Pooling=true;FailIfMissing=false;Password=YOUR_DB_PASSWORD";
        }

        /// <summary>
        /// Item1 and Item2 are the start and end days. The method always returns an XML string:
        /// code 0 with the data, or code -1 when nothing is read or anything throws.
        /// </summary>
        public string ExtractionJS(Tuple<string, string> extractPeriod)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // The declaration only names GBK. OuterXml returns a .NET string, so the caller must
            // encode the bytes.
            XmlDeclaration xmlDecl = xmlDoc.CreateXmlDeclaration("1.0", "GBK", null);
            xmlDoc.AppendChild(xmlDecl);
            
            XmlElement response = xmlDoc.CreateElement("response");
            XmlElement result = xmlDoc.CreateElement("result");

            try
            {
                DataTable dtMain = GetInvoiceMain(extractPeriod);
                DirectoryInfo recordDirectoryInfo = new DirectoryInfo(path + "/" + nsrsbh + "." + extension + "\\bin\\cc3268.dll");
                // The success branch runs when this path exists as a directory or when the main
                // query returned a table. Only the table supplies rows to the converter.
                if (recordDirectoryInfo.Exists || dtMain != null)
                {
                    result.AppendChild(xmlDoc.CreateElement("code")).InnerText = "0";
                    result.AppendChild(xmlDoc.CreateElement("message")).InnerText = "提取成功";
                    // result is appended before the data element, so it comes first inside
                    // response.
                    response.AppendChild(result);
                    InvoicesConverter(xmlDoc,response,dtMain);
                }
                else
                {
                    result.AppendChild(xmlDoc.CreateElement("code")).InnerText = "-1";
                    result.AppendChild(xmlDoc.CreateElement("message")).InnerText = "提取失败";
                    response.AppendChild(result);
                }
            }
            catch (Exception)
            {
                result.AppendChild(xmlDoc.CreateElement("code")).InnerText = "-1";
                result.AppendChild(xmlDoc.CreateElement("message")).InnerText = "提取失败";
                response.AppendChild(result);
            }

            // response becomes the document element after the declaration. Both the success path
            // and the failure path reach this line.
            xmlDoc.AppendChild(response);
            return xmlDoc.OuterXml;
        }

        /// <summary>
        /// 读取发票信息的方法
        /// </summary>
        public string ReadJS(Tuple<string, string> extractPeriod)
        {
            // Both ends must parse as dates, or FormatException leaves this method before the SDK
            // is touched.
            DateTime begintime = Convert.ToDateTime(extractPeriod.Item1);
            DateTime endtime = Convert.ToDateTime(extractPeriod.Item2);
            string fpjson = string.Empty;
            Aisino.JSPSdk jspsdk = new Aisino.JSPSdk();
            bool taxCardOpen = jspsdk.TaxCardOpen(nsrsbh);
            // When the card does not open, an empty string is returned and the four properties
            // keep their earlier values.
            if (taxCardOpen)
            {
                fpjson = jspsdk.getJspFpxx(begintime, endtime);
                JspBh = jspsdk.getJspBh();
                nsrxz = jspsdk.Nsrlx;
                swjgdm = jspsdk.Swjgdm;
                swjgmc = jspsdk.Swjgmc;
            }
            return fpjson;
        }
        /// <summary>
        /// 把提取的发票信息转换成标准的XML格式
        /// </summary>
        /// <param name="xmlDoc">XML文档</param>
        /// <param name="response">响应节点</param>
        /// <param name="dtMain">发票主表</param>
        private void InvoicesConverter(XmlDocument xmlDoc, XmlElement response, DataTable dtMain)
        {
            // An empty main table adds no data element, so the response holds only the result.
            if (dtMain.Rows.Count > 0)
            {
                XmlElement data = xmlDoc.CreateElement("data");
                foreach (DataRow mainRow in dtMain.Rows)
                {
                    XmlElement Inv_Info = xmlDoc.CreateElement("Inv_Info");
                    DateTime kprq;
                    // A value that does not parse leaves kprq at DateTime.MinValue, which formats
                    // as "0001-01-01".
                    DateTime.TryParse(mainRow["KPRQ"].ToString(), out kprq);
                    string kprqstr = kprq.ToString("yyyy-MM-dd");
                    string lastslv = string.Empty;
                    // Type "j" invoices are written from the main row alone, with no Inv_Detail.
                    // Their tax rate comes directly from the main SLV column.
                    if (mainRow["FPZL"].ToString() == "j")
                    {
                        Inv_Info.AppendChild(xmlDoc.CreateElement("billcode")).InnerText = "";
                        Inv_Info.AppendChild(xmlDoc.CreateElement("fpdm")).InnerText = mainRow["FPDM"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("fphm")).InnerText = mainRow["FPHM"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("fplx")).InnerText = ConvertFPLX(mainRow["FPZL"].ToString());
                        Inv_Info.AppendChild(xmlDoc.CreateElement("gfmc")).InnerText = mainRow["GFMC"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("gfsh")).InnerText = mainRow["GFSH"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("kpje")).InnerText = mainRow["HJJE"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("kpsl")).InnerText = mainRow["SLV"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("kpse")).InnerText = mainRow["HJSE"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("kprq")).InnerText = kprqstr;
                        Inv_Info.AppendChild(xmlDoc.CreateElement("kpr")).InnerText = mainRow["KPR"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("mw")).InnerText = mainRow["MW"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("xfmc")).InnerText = mainRow["XFMC"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("xfsh")).InnerText = mainRow["XFSH"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("xfdz")).InnerText = mainRow["XFDZDH"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("xfyh")).InnerText = mainRow["XFYHZH"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("kpjh")).InnerText = mainRow["KPJH"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("bz")).InnerText = mainRow["BZ"].ToString();
                        // Only the text "True" maps to "1"; DBNull, "False" and any other value
                        // map to "0".
                        Inv_Info.AppendChild(xmlDoc.CreateElement("zfbz")).InnerText = mainRow["ZFBZ"].ToString() == "True" ? "1" : "0";
                        // The goods name here joins the GFDZDH and XFDZ columns in that order.
                        Inv_Info.AppendChild(xmlDoc.CreateElement("spmc")).InnerText = mainRow["GFDZDH"].ToString() + mainRow["XFDZ"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("spgg")).InnerText = mainRow["ZHD"].ToString();
                    }
                    else
                    {
                        Inv_Info.AppendChild(xmlDoc.CreateElement("billcode")).InnerText = "";
                        Inv_Info.AppendChild(xmlDoc.CreateElement("fpdm")).InnerText = mainRow["FPDM"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("fphm")).InnerText = mainRow["FPHM"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("fplx")).InnerText = ConvertFPLX(mainRow["FPZL"].ToString());
                        Inv_Info.AppendChild(xmlDoc.CreateElement("gfmc")).InnerText = mainRow["GFMC"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("gfsh")).InnerText = mainRow["GFSH"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("gfdz")).InnerText = mainRow["GFDZDH"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("gfyh")).InnerText = mainRow["GFYHZH"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("kpje")).InnerText = mainRow["HJJE"].ToString();
                        // This starts empty and is overwritten after the detail loop once the line
                        // rates are known.
                        Inv_Info.AppendChild(xmlDoc.CreateElement("kpsl")).InnerText = lastslv;
                        Inv_Info.AppendChild(xmlDoc.CreateElement("kpse")).InnerText = mainRow["HJSE"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("kprq")).InnerText = kprqstr;
                        Inv_Info.AppendChild(xmlDoc.CreateElement("skr")).InnerText = mainRow["SKR"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("fhr")).InnerText = mainRow["FHR"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("kpr")).InnerText = mainRow["KPR"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("mw")).InnerText = mainRow["MW"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("xfmc")).InnerText = mainRow["XFMC"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("xfsh")).InnerText = mainRow["XFSH"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("xfdz")).InnerText = mainRow["XFDZ"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("xfyh")).InnerText = mainRow["XFYHZH"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("kpjh")).InnerText = mainRow["KPJH"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("bz")).InnerText = mainRow["BZ"].ToString();
                        Inv_Info.AppendChild(xmlDoc.CreateElement("zfbz")).InnerText = mainRow["ZFBZ"].ToString() == "True" ? "1" : "0";
                        Inv_Info.AppendChild(xmlDoc.CreateElement("qdbz")).InnerText = mainRow["QDBZ"].ToString() == "True" ? "1" : "0";
                        XmlElement Inv_Detail = xmlDoc.CreateElement("Inv_Detail");
                        // The detail lookup is keyed only by invoice number; the invoice code is
                        // not part of it.
                        DataTable dtDetail = GetInvoiceDetail(mainRow["fphm"].ToString());
                        foreach (DataRow detailRow in dtDetail.Rows)
                        {
                            XmlElement Detail = xmlDoc.CreateElement("Detail");
                            Detail.AppendChild(xmlDoc.CreateElement("spbm")).InnerText = detailRow["SPBH"].ToString();
                            Detail.AppendChild(xmlDoc.CreateElement("spmc")).InnerText = detailRow["SPMC"].ToString();
                            Detail.AppendChild(xmlDoc.CreateElement("spgg")).InnerText = detailRow["GGXH"].ToString();
                            Detail.AppendChild(xmlDoc.CreateElement("spdw")).InnerText = detailRow["JLDW"].ToString();
                            Detail.AppendChild(xmlDoc.CreateElement("spsm")).InnerText = detailRow["SPSM"].ToString();
                            Detail.AppendChild(xmlDoc.CreateElement("spsl")).InnerText = detailRow["SL"].ToString();
                            Detail.AppendChild(xmlDoc.CreateElement("spslv")).InnerText = detailRow["SLV"].ToString();
                            Detail.AppendChild(xmlDoc.CreateElement("spje")).InnerText = detailRow["JE"].ToString();
                            Detail.AppendChild(xmlDoc.CreateElement("spse")).InnerText = detailRow["SE"].ToString();
                            Detail.AppendChild(xmlDoc.CreateElement("spdj")).InnerText = detailRow["DJ"].ToString();
                            Detail.AppendChild(xmlDoc.CreateElement("hsjbj")).InnerText = detailRow["HSJBZ"].ToString() == "True" ? "1" : "0";
                            Detail.AppendChild(xmlDoc.CreateElement("zkhbj")).InnerText = "";
                            Detail.AppendChild(xmlDoc.CreateElement("flbm")).InnerText = detailRow["FLBM"].ToString();
                            Detail.AppendChild(xmlDoc.CreateElement("pfmxxh")).InnerText = detailRow["FPMXXH"].ToString();
                            Inv_Detail.AppendChild(Detail);
                            // Lines arrive ordered by FPMXXH, so after the loop this holds the
                            // rate of the highest-numbered line. For rates 0.13 then 0.06, kpsl
                            // ends as "0.06".
                            lastslv = detailRow["SLV"].ToString();
                        }
                        // This selects the first child named kpsl, which was added above. If the
                        // invoice has no lines, kpsl stays empty.
                        Inv_Info["kpsl"].InnerText = lastslv;
                        Inv_Info.AppendChild(Inv_Detail);
                    }

                    data.AppendChild(Inv_Info);
                }
                response.AppendChild(data);
            }
        }

        /// <summary>
        /// Returns every XXFP row in the period as a fresh table, or null when the query throws
        /// SQLiteException. Other exceptions propagate to ExtractionJS.
        /// </summary>
        private DataTable GetInvoiceMain(Tuple<string, string> extractPeriod)
        {
            DataTable dt = null;
            // KPRQ carries the time of issue, so the range stops before the midnight after the end
            // day, and invoices issued during that day are read too.
            string sql = "select * from XXFP where kprq >= @begin and kprq < @end";
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                // The read runs inside a transaction that is committed after loading and rolled
                // back on a SQLite error.
                SQLiteTransaction transaction = connection.BeginTransaction();

                try
                {
                    using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                    {
                        // Item1 is bound unchanged as text and is not normalized to a date format.
                        command.Parameters.AddWithValue("@begin", extractPeriod.Item1);
                        // For end day D, @end is D+1 formatted as yyyy-MM-dd, which makes the
                        // bound exclusive.
                        command.Parameters.AddWithValue("@end", Convert.ToDateTime(extractPeriod.Item2).AddDays(1).ToString("yyyy-MM-dd"));
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            dt = new DataTable();
                            CustomLoadDataTable(dt, reader);
                            transaction.Commit();
                        }
                    }
                }
                catch (SQLiteException)
                {
                    // The query failed before the table was made, or while loading it: no table,
                    // not a partial one, is returned.
                    if (dt != null)
                    {
                        dt.Dispose();
                        dt = null;
                    }
                    transaction.Rollback();
                }
            }
            return dt;
        }

        /// <summary>
        /// Returns the lines of one invoice. It uses the list table XXFP_XHQD when that yields
        /// rows, and otherwise XXFP_MX. It returns null only if the XXFP_MX query fails.
        /// </summary>
        private DataTable GetInvoiceDetail(string fphm)
        {
            DataTable dt = null;
            DataTable dt1 = null;
            DataTable dt2 = null;
            // Ascending FPMXXH keeps the XML lines in line-number order, and InvoicesConverter
            // relies on that order for kpsl.
            string sql = "select * from XXFP_XHQD where fphm=@fphm order by FPMXXH asc";
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                SQLiteTransaction transaction = connection.BeginTransaction();

                try
                {
                    using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                    {
                        command.Parameters.AddWithValue("@fphm", fphm);
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            dt1 = new DataTable();
                            CustomLoadDataTable(dt1, reader);
                            transaction.Commit();
                        }
                    }
                }
                catch (SQLiteException)
                {
                    // Without the list's rows the lines are read from XXFP_MX below.
                    if (dt1 != null)
                    {
                        dt1.Dispose();
                        dt1 = null;
                    }
                    transaction.Rollback();
                }
            }
            // A failed query or an empty result from the list table both fall through to XXFP_MX.
            if (dt1 != null && dt1.Rows.Count>0)
            {
                dt = dt1;
            }
            else
            {
                string sql1 = "select * from XXFP_MX where fphm=@fphm order by FPMXXH asc";
                using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();
                    SQLiteTransaction transaction = connection.BeginTransaction();
                    try
                    {
                        using (SQLiteCommand command = new SQLiteCommand(sql1, connection))
                        {
                            command.Parameters.AddWithValue("@fphm", fphm);
                            using (SQLiteDataReader reader = command.ExecuteReader())
                            {
                                dt2 = new DataTable();
                                CustomLoadDataTable(dt2, reader);
                                transaction.Commit();
                            }
                        }
                    }
                    catch (SQLiteException)
                    {
                        if (dt2 != null)
                        {
                            dt2.Dispose();
                            dt2 = null;
                        }
                        transaction.Rollback();
                    }
                }
                // dt2 may be an empty table or null here, and either is returned as is.
                dt = dt2;
            }
            return dt;
        }

        /// <summary>
        /// Fills dataTable from the reader's current result set. It adds one column per field using
        /// that field's name and type, then one row per record, and closes the reader when done.
        /// The table must not already hold a column with one of those names, or Columns.Add throws.
        /// </summary>
        public static void CustomLoadDataTable(DataTable dataTable, IDataReader reader)
        {
            //加载列名
            int fieldCount = reader.FieldCount;
            for (int i = 0; i < fieldCount; i++)
            {
                dataTable.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
            }
            // BeginLoadData suspends notifications, index maintenance and constraints until
            // EndLoadData, which speeds up bulk loading.
            dataTable.BeginLoadData();
            object[] values = new object[fieldCount];
            while (reader.Read())
            {
                // The same buffer is reused for every record, because LoadDataRow copies the
                // values into the new row.
                reader.GetValues(values);
                // Passing true accepts the changes, so loaded rows are Unchanged rather than
                // Added.
                dataTable.LoadDataRow(values, true);
            }
            // The reader is closed here, so the callers' using blocks only dispose a reader that
            // is already closed.
            reader.Close();
            dataTable.EndLoadData();
        }
        /// <summary>
        /// Maps the one-letter invoice type to the numeric code written to fplx. The match is
        /// case-sensitive: "s" gives "1", "c" gives "2", "p" gives "3" and "j" gives "4".
        /// </summary>
        private string ConvertFPLX(string fplx)
        {
            string returnfplx = "2";
            switch (fplx)
            {
                case "s":
                    returnfplx = "1";
                    break;
                case "c":
                    returnfplx = "2";
                    break;
                case "p":
                    returnfplx = "3";
                    break;
                case "j":
                    returnfplx = "4";
                    break;
                // Any other letter, an empty string or null falls here and gives "2", the same
                // code as "c".
                default:
                    returnfplx = "2";
                    break;
            }
            return returnfplx;
        }
    }
}
