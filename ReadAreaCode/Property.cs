using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;

namespace ReadAreaCode
{
    /// <summary>
    /// Reads one taxpayer's invoice tables from the tax-disk database and turns them into a single
    /// XML response string.
    /// </summary>
    public class Property
    {
        private string nsrsbh;
        private string path;
        private string extension;
        private string databasePath;

        public Property(string nsrsbh, string path, string extension)
        {
            this.nsrsbh = nsrsbh;
            this.path = path;
            this.extension = extension;
            // The database file is found by searching the folder named after the taxpayer number
            // under the given path for "*.dat" files, so that folder must exist before
            // construction.
            this.databasePath = Helper.Getskpbh(new DirectoryInfo(this.path + "\\" + this.nsrsbh), "*.dat");
        }

        /// <summary>
        /// 发票主表
        /// </summary>
        /// <param name="extractPeriod"></param>
        /// <returns></returns>
        private DataTable GetInvoiceMain(Tuple<string, string> extractPeriod)
        {
            DataTable dt;
            string strFromDate = extractPeriod.Item1;
            DateTime fromDate;
            DateTime.TryParse(strFromDate, out fromDate);
            // Dates are compared as OLE Automation day numbers, the same form the kprq column is
            // read back with below. For example, 2020-01-01 gives 43831.
            double fromDatenum = fromDate.ToOADate();
            string strToDate = extractPeriod.Item2;
            DateTime toDate;
            DateTime.TryParse(strToDate, out toDate);
            // The end day is read whole: the range stops before the midnight that follows it.
            double toDatenum = toDate.AddDays(1).ToOADate();

            try
            {
                // The connection is opened and closed around each query, so every call reads the
                // file afresh rather than sharing an open handle.
                Constants.OpenDatabase(databasePath, nsrsbh, path);
                // The start is included; the end is the midnight after the to-date, so invoices
                // issued during the to-date's day are read too.
                dt = Constants.ExecuteQuery(string.Concat("SELECT fpdm,fphm,fpzl_dm,gf_nsrmc,gf_nsrsbh,gf_dzdh,gf_yhzh,hjje,se,kprq,skr,fhr,kpr,skm,xf_nsrmc,xf_nsrsbh,xf_dzdh,xf_yhzh,kpjh,bz,fpzt,qdbz FROM zzs_fpkj where kprq >= '", fromDatenum, "' and kprq < '", toDatenum, "'"));
            }
            catch (Exception e)
            {
                // Any failure reaches the caller. ExtractionBW then turns it into a -1 result.
                throw e;
            }
            finally
            {
                Constants.CloseDatabase();
            }
            return dt;
        }

        /// <summary>
        /// 发票清单和明细
        /// </summary>
        /// <param name="fpdm">发票代码</param>
        /// <param name="fphm">发票号码</param>
        /// <param name="hasQHQD">发票清单标志</param>
        /// <returns></returns>
        private DataTable GetInvoiceDetails(string fpdm, string fphm, bool hasQHQD)
        {
            DataTable dt;
            try
            {
                Constants.OpenDatabase(databasePath, nsrsbh, path);
                if (hasQHQD)
                {
                    // When the list flag is set, lines come from the _qd table; otherwise from the
                    // _mx table. Both have the same columns, so the converter reads either one the
                    // same way.
                    dt = Constants.ExecuteQuery("SELECT fpdm,fphm,spbm,spmc,ggxh,jldw,spsm,spsl,sl,je,se,spdj,hsbz,fpmxxh FROM zzs_fpkj_qd");
                }
                else
                {
                    dt = Constants.ExecuteQuery("SELECT fpdm,fphm,spbm,spmc,ggxh,jldw,spsm,spsl,sl,je,se,spdj,hsbz,fpmxxh FROM zzs_fpkj_mx");
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                Constants.CloseDatabase();
            }
            // The whole detail table is loaded and then filtered in memory by invoice code and
            // number. A pair with no rows gives null rather than an empty table.
            DataRow[] drows = dt.Select("fphm = '" + fphm + "' and fpdm = '" + fpdm + "'");
            if (drows == null || drows.Length == 0)
                return null;

            // Clone copies only the schema, so the result holds just the matched rows. ImportRow
            // is used because a DataRow cannot belong to two tables.
            DataTable dtResult = drows[0].Table.Clone();
            foreach (DataRow dr in drows)
            {
                dtResult.ImportRow(dr);
            }
            return dtResult;
        }
          
        /// <summary>
        /// 机动车发票
        /// </summary>
        /// <param name="extractPeriod"></param>
        /// <returns></returns>
        private DataTable GetInvoiceJDC(Tuple<string, string> extractPeriod)
        {
            DataTable dt;
            string strFromDate = extractPeriod.Item1;
            DateTime fromDate;
            DateTime.TryParse(strFromDate, out fromDate);
            double fromDatenum = fromDate.ToOADate();
            string strToDate = extractPeriod.Item2;
            DateTime toDate;
            DateTime.TryParse(strToDate, out toDate);
            // The end day is read whole: the range stops before the midnight that follows it.
            double toDatenum = toDate.AddDays(1).ToOADate();
            try
            {
                Constants.OpenDatabase(databasePath, nsrsbh, path);
                // The motor-vehicle table uses its own column names for buyer, amount and tax.
                // JDCInvoicesConverter maps them onto the same output element names as VAT
                // invoices.
                dt = Constants.ExecuteQuery(string.Concat("SELECT fpdm,fphm,ghdw,gfnsrsbh,bhsj,zzssl,zzsse,kprq,kpr,skm,xf_nsrmc,xf_nsrsbh,xf_dz,xf_khyh,bz,fpzt,cllx,cpxh,fdjhm FROM jdc_fpkj where kprq >= '", fromDatenum, "' and kprq < '", toDatenum, "'"));
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                Constants.CloseDatabase();
            }

            return dt;
        }

        /// <summary>
        /// 百望地区的发票提取
        /// </summary>
        /// <param name="extractPeriod">提取日期期间</param>
        /// <returns></returns>
        public string ExtractionBW(Tuple<string, string> extractPeriod)
        {
            // Builds the response as: response/result(code, message), then an optional data node
            // holding one Inv_Info per invoice. VAT invoices come first, then motor-vehicle
            // invoices.
            //1.创建XML文档
            XmlDocument xmlDoc = new XmlDocument();
            // The working directory is switched to the data path before the queries run. The
            // database helpers are given this path as well.
            Environment.CurrentDirectory = path;
            // The declaration says GBK, but OuterXml returns a .NET string. The declared encoding
            // only matters if the caller writes the string out in that encoding.
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "GBK", null));
            XmlElement xmlResponse = xmlDoc.CreateElement("response");
            XmlElement xmlResult = xmlDoc.CreateElement("result");

            try
            {
                //增值税发票主表
                DataTable dtMain = GetInvoiceMain(extractPeriod);

                //机动车发票
                DataTable dtJDC = GetInvoiceJDC(extractPeriod);

                //判断是否提取成功
                if ((dtMain != null && dtMain.Columns.Count > 0) || (dtJDC != null && dtJDC.Columns.Count > 0))
                {
                    // Success is judged by whether either query returned a table with columns, not
                    // by whether rows came back. An empty period therefore still gives code 0.
                    xmlResult.AppendChild(xmlDoc.CreateElement("code")).InnerText = "0";
                    xmlResult.AppendChild(xmlDoc.CreateElement("message")).InnerText = "提取成功";
                    xmlResponse.AppendChild(xmlResult);

                    XmlElement xmlData = xmlDoc.CreateElement("data");

                    //增值税发票转换
                    InvoicesConverter(xmlDoc, dtMain, xmlData);
                    //机动车发票转换
                    JDCInvoicesConverter(xmlDoc, dtJDC, xmlData);

                    // The data element is left out entirely when neither table produced an
                    // invoice.
                    if (xmlData.ChildNodes.Count > 0)
                        xmlResponse.AppendChild(xmlData);
                }
                else
                {
                    // RemoveAll clears any earlier code and message, so the result holds exactly
                    // one pair.
                    xmlResult.RemoveAll();
                    xmlResult.AppendChild(xmlDoc.CreateElement("code")).InnerText = "-1";
                    xmlResult.AppendChild(xmlDoc.CreateElement("message")).InnerText = "提取失败";
                    xmlResponse.AppendChild(xmlResult);
                }
            }
            catch (Exception ex)
            {
                xmlResult.RemoveAll();
                xmlResult.AppendChild(xmlDoc.CreateElement("code")).InnerText = "-1";
                // On an exception the message carries the stack trace, not the exception text.
                xmlResult.AppendChild(xmlDoc.CreateElement("message")).InnerText = ex.StackTrace;
                xmlResponse.AppendChild(xmlResult);
            }
            // The response is appended last, so it is the document's single root in every branch.
            xmlDoc.AppendChild(xmlResponse);
            return xmlDoc.OuterXml;
        }

        /// <summary>
        /// 机动车发票转换，用于地税接收
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="dtJDC"></param>
        /// <param name="data"></param>
        private static void JDCInvoicesConverter(XmlDocument xmlDoc, DataTable dtJDC, XmlElement data)
        {
            // Each row becomes one Inv_Info. It carries no Inv_Detail and no qdbz, and its invoice
            // type is always "4".
            if (dtJDC != null && dtJDC.Rows.Count > 0)
            {
                foreach (DataRow dr in dtJDC.Rows)
                {
                    XmlElement xmlInvInfo = xmlDoc.CreateElement("Inv_Info");

                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("billcode")).InnerText = string.Empty;
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("fpdm")).InnerText = dr["fpdm"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("fphm")).InnerText = dr["fphm"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("fplx")).InnerText = "4";
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("gfmc")).InnerText = dr["ghdw"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("gfsh")).InnerText = dr["gfnsrsbh"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("kpje")).InnerText = dr["bhsj"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("kpsl")).InnerText = dr["zzssl"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("kpse")).InnerText = dr["zzsse"].ToString();
                    // kprq is stored as an OLE Automation day number; only the date part is
                    // emitted.
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("kprq")).InnerText = DateTime.FromOADate(double.Parse(dr["kprq"].ToString())).ToString("yyyy-MM-dd");
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("kpr")).InnerText = dr["kpr"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("mw")).InnerText = dr["skm"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("xfmc")).InnerText = dr["xf_nsrmc"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("xfsh")).InnerText = dr["xf_nsrsbh"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("xfdz")).InnerText = dr["xf_dz"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("xfyh")).InnerText = dr["xf_khyh"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("kpjh")).InnerText = string.Empty;
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("bz")).InnerText = dr["bz"].ToString();
                    // fpzt values "0" and "1" give zfbz "0". Any other value, including empty,
                    // gives "1".
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("zfbz")).InnerText = (dr["fpzt"].ToString() == "0" || dr["fpzt"].ToString() == "1") ? "0" : "1";
                    // The goods name is the vehicle type followed directly by the model, with no
                    // separator.
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("spmc")).InnerText = dr["cllx"].ToString() + dr["cpxh"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("spgg")).InnerText = dr["fdjhm"].ToString();

                    data.AppendChild(xmlInvInfo);
                }
            }                    
        }
        
        /// <summary>
        /// 增值税发票转换，用于地税接收
        /// </summary>
        /// <param name="xmlDoc">XML文档</param>
        /// <param name="dtMain">增值税发票数据表</param>
        /// <param name="data">数据节点</param>
        private void InvoicesConverter(XmlDocument xmlDoc, DataTable dtMain, XmlElement data)
        {
            // For each VAT invoice this writes the header fields, then looks up its lines by code
            // and number. The tax rate in kpsl is filled in after the lines are read.
            if (dtMain != null && dtMain.Rows.Count > 0)
            {
                foreach (DataRow dr in dtMain.Rows)
                {
                    string spsl = string.Empty;
                    XmlElement xmlInvInfo = xmlDoc.CreateElement("Inv_Info");

                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("billcode")).InnerText = string.Empty;
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("fpdm")).InnerText = dr["fpdm"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("fphm")).InnerText = dr["fphm"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("fplx")).InnerText = ConvertFPLX(dr["fpzl_dm"].ToString());
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("gfmc")).InnerText = dr["gf_nsrmc"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("gfsh")).InnerText = dr["gf_nsrsbh"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("gfdz")).InnerText = dr["gf_dzdh"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("gfyh")).InnerText = dr["gf_yhzh"].ToString();
                    // Amounts are parsed as double and written with "G". This drops trailing
                    // zeros: for example 100.50 becomes "100.5".
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("kpje")).InnerText = Convert.ToDouble(dr["hjje"]).ToString("G");
                    // kpsl is written empty here as a placeholder, and is overwritten once the
                    // detail rows are known.
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("kpsl")).InnerText = spsl;
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("kpse")).InnerText = Convert.ToDouble(dr["se"]).ToString("G");
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("kprq")).InnerText = DateTime.FromOADate(double.Parse(dr["kprq"].ToString())).ToString("yyyy-MM-dd");
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("skr")).InnerText = dr["skr"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("fhr")).InnerText = dr["fhr"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("kpr")).InnerText = dr["kpr"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("mw")).InnerText = dr["skm"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("xfmc")).InnerText = dr["xf_nsrmc"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("xfsh")).InnerText = dr["xf_nsrsbh"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("xfdz")).InnerText = dr["xf_dzdh"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("xfyh")).InnerText = dr["xf_yhzh"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("kpjh")).InnerText = dr["kpjh"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("bz")).InnerText = dr["bz"].ToString();
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("zfbz")).InnerText = (dr["fpzt"].ToString() == "0" || dr["fpzt"].ToString() == "1") ? "0" : "1";
                    xmlInvInfo.AppendChild(xmlDoc.CreateElement("qdbz")).InnerText = dr["qdbz"].ToString();

                    XmlElement xmlInvDetail = xmlDoc.CreateElement("Inv_Detail");

                    //清单标志
                    bool hasQHQD = (dr["qdbz"].ToString() == "1");
                    // This reopens the database once per invoice, and each time reads the whole
                    // detail table.
                    DataTable dtDetail = GetInvoiceDetails(dr["fpdm"].ToString(), dr["fphm"].ToString(), hasQHQD);
                    if (dtDetail != null && dtDetail.Rows.Count > 0)
                    {
                        foreach (DataRow detailDr in dtDetail.Rows)
                        {
                            XmlElement xmlDetail = xmlDoc.CreateElement("Detail");
                            xmlDetail.AppendChild(xmlDoc.CreateElement("spbm")).InnerText = detailDr["spbm"].ToString();
                            xmlDetail.AppendChild(xmlDoc.CreateElement("spmc")).InnerText = detailDr["spmc"].ToString();
                            xmlDetail.AppendChild(xmlDoc.CreateElement("spgg")).InnerText = detailDr["ggxh"].ToString();
                            xmlDetail.AppendChild(xmlDoc.CreateElement("spdw")).InnerText = detailDr["jldw"].ToString();
                            xmlDetail.AppendChild(xmlDoc.CreateElement("spsm")).InnerText = detailDr["spsm"].ToString();
                            xmlDetail.AppendChild(xmlDoc.CreateElement("spsl")).InnerText = detailDr["spsl"].ToString();
                            xmlDetail.AppendChild(xmlDoc.CreateElement("spslv")).InnerText = detailDr["sl"].ToString();
                            xmlDetail.AppendChild(xmlDoc.CreateElement("spje")).InnerText = Convert.ToDouble(detailDr["je"]).ToString("G");
                            xmlDetail.AppendChild(xmlDoc.CreateElement("spse")).InnerText = Convert.ToDouble(detailDr["se"]).ToString("G");
                            xmlDetail.AppendChild(xmlDoc.CreateElement("spdj")).InnerText = detailDr["spdj"].ToString();
                            xmlDetail.AppendChild(xmlDoc.CreateElement("hsjbj")).InnerText = detailDr["hsbz"].ToString();
                            // zkhbj and flbm are always written empty.
                            xmlDetail.AppendChild(xmlDoc.CreateElement("zkhbj")).InnerText = string.Empty;
                            xmlDetail.AppendChild(xmlDoc.CreateElement("flbm")).InnerText = string.Empty;
                            xmlDetail.AppendChild(xmlDoc.CreateElement("pfmxxh")).InnerText = detailDr["fpmxxh"].ToString();

                            xmlInvDetail.AppendChild(xmlDetail);

                            // After the loop, spsl holds the rate of the last detail row. An
                            // invoice with no detail rows keeps an empty kpsl.
                            spsl = detailDr["sl"].ToString();
                        }
                    }
                    xmlInvInfo["kpsl"].InnerText = spsl;
                    // Inv_Detail is appended even when it has no Detail children.
                    xmlInvInfo.AppendChild(xmlInvDetail);

                    data.AppendChild(xmlInvInfo);
                }
            }
        }

        /// <summary>
        /// 转换发票类型，用于地税接收
        /// </summary>
        /// <param name="fplx"></param>
        /// <returns></returns>
        private string ConvertFPLX(string fplx)
        {
            string newType = "2";
            switch (fplx)
            {
                case "004": newType = "1"; break;
                case "007": newType = "2"; break;
                case "026": newType = "3"; break;
                default: newType = "2"; break;
            }
            return newType;
        }
    }
}
