/*
 * Pulls invoice data for one softwarePath entry as XML text, parses it into InvoiceInfo records,
 * tallies them per fplx and saves each record to the SQLite invoice store. The constructor sets
 * the fields and runs InitExtractInfo before Process. Process picks at most one of four read paths
 * from kprjLx and isReadSKP, and each path writes into ResultXML. InvoiceResultParser then reads
 * that text, sets Code and isSuccess, and returns the parsed invoices when the code is "0".
 * UploadLastUpdate reports an extraction time to the server, called either from the parser or from
 * UpdateNonConnectedStatus, and shared AppData flags and lists are read and updated along the way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Xml;
using Common.Model;
using Common.Utilities;
using DalmeVel.Utilities;
using MelreMex;
using MelreMex.Model;
using MelreMex.NetworkService;
using MelreMex.Sqlite;
using ReadAreaCode;

namespace Common
{
    /// <summary>
    /// Runs the whole extraction from its constructor. Callers read the outcome from isSuccess,
    /// hasExtractedInvoices, Code, extractInfos and ResultXML, because exceptions are logged
    /// rather than thrown.
    /// </summary>
    public class Extract
    {
        /// <summary>
        /// 提取是否成功
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool isSuccess { get; set; }
        /// <summary>
        /// XML结果
        /// </summary>
        public string ResultXML = String.Empty;
        /// <summary>
        /// 软件路径信息
        /// </summary>
        private SoftwarePathInfo softwarePath;
        /// <summary>
        /// 是否为读skp盘认证
        /// </summary>
        private bool isReadSKP;
        /// <summary>
        /// 提取开票日期
        /// </summary>
        private Tuple<string, string> startDateAndEndDate;
        /// <summary>
        /// 是否提取到发票
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool hasExtractedInvoices { get; set; }
        /// <summary>
        /// 代开票人类型
        /// </summary>
        public KPRJLX kprjLx { get; set; }
        /// <summary>
        /// 提取统计结果
        /// </summary>
        public List<ExtractInfo> extractInfos { get; set; }
        /// <summary>
        /// Set by InvoiceResultParser to the text of the response's first field: "0" is success and
        /// "-1" is logged as a failure. Stays null when no XML was read, the layout did not match,
        /// or the code text was empty.
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 提取发票
        /// </summary>
        public Extract(SoftwarePathInfo softwarePath, KPRJLX kprjLx, Tuple<string, string> startDateAndEndDate = null, bool isReadSKP = false)
        {
            try
            {
                isSuccess = false;
                this.softwarePath = softwarePath;
                this.isReadSKP = isReadSKP;
                this.startDateAndEndDate = startDateAndEndDate;
                this.kprjLx = kprjLx;
                // InitExtractInfo has to run before Process, because the tallying step in Process
                // indexes extractInfos by fplx.
                InitExtractInfo();
                Process();
            }
            catch (Exception ex)
            {
                // Only exceptions from InitExtractInfo, or ones escaping Process's own catch,
                // reach here. They are logged and not rethrown, so the caller finds isSuccess
                // still false.
                LogUtil.WriteLog(LogLevel.ERROR, ex.Message + ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Without this attribute, a corrupted-state exception raised inside the calls below would
        /// skip the catch at the end of this method and end the process.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]//允许接收AccessViolationException异常
        private void Process()
        {
            try
            {
                // The range returned by the store is derived from the last extraction recorded for
                // this sh, kprjLx and isReadSKP. The SKP read path below converts both items to
                // dates, so the store's values must parse that way.
                if (startDateAndEndDate == null)
                {
                    startDateAndEndDate = MelreMex.Sqlite.DALSQLiteFactory.Instance.CreateInvoiceStorageInstance().GetStartDateAndEndDate(softwarePath.sh, kprjLx, isReadSKP);//根据税号获取上次时间，计算提取发票时间段
                }
                // Only database extraction removes this sh from the System.ini online list. The
                // device-read runs leave that list untouched.
                if (!isReadSKP)
                {
                    UpdateNonConnectedStatus();
                }
                #region 提取代开票
                if (kprjLx == KPRJLX.JSP)
                {
                    // KprjVersion lives in shared AppData, so the value set here is still in place
                    // after this object is finished.
                    AppData.KprjVersion = AppData.JspVersion;
                    if (isReadSKP)
                    {
                        #region 读税控盘
                        // Besides the XML, Single exposes JspBh, swjgdm, swjgmc and nsrxz, which
                        // are copied onto softwarePath.
                        ReadAreaCode.Single single = new ReadAreaCode.Single(softwarePath.sh, softwarePath.path, softwarePath.extension);
                        //开始解析发票
                        ResultXML = single.ReadJS(startDateAndEndDate);
                        softwarePath.skpbh = single.JspBh;
                        softwarePath.swjgdm = single.swjgdm;
                        softwarePath.swjgmc = single.swjgmc;
                        softwarePath.nsrxz = single.nsrxz;

                        // Persists the copied values so the stored entry matches what was read.
                        // This runs even when ReadJS returned empty text.
                        MelreMex.Sqlite.DALSQLiteFactory.Instance.CreateSoftwarePathStorage().Update(softwarePath);
                        #endregion
                    }
                    else
                    {
                        // With an empty path nothing is read. ResultXML stays empty and Process
                        // stops at the empty check below.
                        if (!string.IsNullOrEmpty(softwarePath.path))
                        {
                            ReadAreaCode.Single single = new ReadAreaCode.Single(softwarePath.sh, softwarePath.path, softwarePath.extension);
                            ResultXML = single.ExtractionJS(startDateAndEndDate);
                        }
                    }
                }
                #endregion

                #region 提取税控盘发票
                if (kprjLx == KPRJLX.SKP)
                {
                    AppData.KprjVersion = AppData.SkpVersion;
                    if (isReadSKP)
                    {
                        #region 读税控盘
                        try
                        {
                            // Parsing and then re-formatting yields exactly sixteen digits for the
                            // call below: eight for the start followed by eight for the end.
                            DateTimeFormatInfo format = new DateTimeFormatInfo();
                            format.ShortDatePattern = "yyyyMMdd";
                            DateTime startDate = Convert.ToDateTime(this.startDateAndEndDate.Item1, format);
                            DateTime endDate = Convert.ToDateTime(this.startDateAndEndDate.Item2, format);
                            // ReadInvoice leaves its data in a file rather than returning it, and
                            // a positive return value is taken as success.
                            int readResult = ReadSkp.ReadInvoice(new StringBuilder(startDate.ToString("yyyyMMdd") + endDate.ToString("yyyyMMdd")), new StringBuilder(softwarePath.sh));
                            // The file is looked up in the application base directory, named after
                            // sh with an .xml extension, and is read as GB2312 text.
                            string path = AppDomain.CurrentDomain.BaseDirectory + "\\" + softwarePath.sh + ".xml";
                            // Both conditions are required. An existing file paired with a zero or
                            // negative result is ignored and only the log line is written.
                            if (readResult > 0 && File.Exists(path))
                            {
                                ResultXML = File.ReadAllText(path, Encoding.GetEncoding("gb2312"));
                            }
                            else
                            {
                                Util.WriteLog("打开税控盘成功，但是提取发票失败");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure here, including dates that do not convert, is logged and
                            // leaves ResultXML empty, so Process returns at the empty check
                            // without parsing.
                            Util.WriteLog(ex.Message + ex.StackTrace.ToString());
                        }
                        #endregion
                    }
                    else
                    {
                        // Skipped when no path is set or while AppData.IsKprjOpened is true;
                        // ResultXML then stays empty.
                        if (!string.IsNullOrEmpty(softwarePath.path) && !AppData.IsKprjOpened)
                        {
                            Property current = new Property(softwarePath.sh, softwarePath.path, softwarePath.extension);
                            ResultXML = current.ExtractionBW(startDateAndEndDate);
                        }
                    }
                }
                #endregion
                // Also reached when kprjLx matched neither kind. In that case isSuccess stays
                // false and hasExtractedInvoices keeps its default.
                if (string.IsNullOrEmpty(ResultXML))
                {
                    return;
                }
                // If parsing throws part way through, the invoices built before the failure are
                // still returned, then tallied and saved.
                List<InvoiceInfo> invoiceInfos = InvoiceResultParser();
                hasExtractedInvoices = invoiceInfos.Count > 0;
                #region 增加提取统计数据 
                foreach (InvoiceInfo invoice in invoiceInfos)
                {
                    foreach (ExtractInfo item in extractInfos)
                    {
                        if (item.fplx == invoice.fplx)
                        {
                            // The inner loop finds the entry whose fplx equals the invoice's. The
                            // index fplx − 1 points at that same entry because InitExtractInfo
                            // adds types "1" to "4" in order. An invoice with any other fplx is
                            // saved but not counted. Example: two fplx "2" invoices with kpje
                            // 100.00 and 50.00 leave extractInfos[1] with number 2 and totalkpje
                            // 150.00.
                            ++extractInfos[Convert.ToInt32(item.fplx) - 1].number;
                            // Convert.ToDecimal throws on text that is not a number. The outer
                            // catch then ends the loop, so the current and all later invoices are
                            // neither counted nor saved.
                            extractInfos[Convert.ToInt32(item.fplx) - 1].totalkpje += Convert.ToDecimal(invoice.kpje);
                            extractInfos[Convert.ToInt32(item.fplx) - 1].totalkpse += Convert.ToDecimal(invoice.kpse);
                        }
                    }
                    // Each invoice is stored once, after its tally, together with the isReadSKP
                    // flag.
                    DALSQLiteFactory.Instance.CreateInvoiceStorageInstance().Create(invoice, isReadSKP);//发票保存
                }
                #endregion
            }
            catch (Exception ex)
            {
                LogUtil.WriteLog(LogLevel.ERROR, ex.Message + ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// 节点连接顺序维护
        /// </summary>
        private void UpdateNonConnectedStatus()
        {
            try
            {
                // The nsrsbhs value is a pipe-separated list of sh values. This removes the
                // current sh from it and reports an extraction time for it. Example: "A|B|C" with
                // sh "B" calls UploadLastUpdate(null) once and writes back "A|C".
                string nsrsbhs = SafeNativeMethods.INIGetStringValue(AppDomain.CurrentDomain.BaseDirectory + "\\System.ini", "OnlineNsrsbhs", "nsrsbhs", string.Empty);//读取完成节点税号 
                if (!string.IsNullOrEmpty(nsrsbhs))
                {
                    string[] nsrsbhList = nsrsbhs.Split(new char[] { '|' });//分隔税号
                    string value = string.Empty;
                    // Each occurrence of the current sh triggers its own upload, so a repeated
                    // entry uploads more than once.
                    foreach (var item in nsrsbhList)
                    {
                        if (item == softwarePath.sh)
                        {
                            UploadLastUpdate(null);
                        }
                        else
                        {
                            if (value != string.Empty)
                            {
                                value = value + "|" + item;
                            }
                            else
                            {
                                value = item;
                            }
                        }
                    }
                    // Runs even when no entry matched, rewriting the same list. When the stored
                    // value is empty, nothing is written at all.
                    SafeNativeMethods.INIWriteValue(AppDomain.CurrentDomain.BaseDirectory + "\\System.ini", "OnlineNsrsbhs", "nsrsbhs", value);//更新保存
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, and Process carries on with extraction either way.
                Util.WriteLog(ex.Message + ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// 发票解析
        /// </summary>
        /// <returns></returns>
        private List<InvoiceInfo> InvoiceResultParser()
        {
            // This list is returned even after an exception and holds whatever was added before
            // the failure.
            List<InvoiceInfo> invoiceInfos = new List<InvoiceInfo>();
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                // Every CR, LF and tab is removed before loading, including any that appear inside
                // text values.
                xmldoc.LoadXml(ResultXML.Replace("\n", "").Replace("\t", "").Replace("\r", ""));
                XmlNode Response = xmldoc.SelectSingleNode("response");
                // Expected layout: the response's first child holds the code as its first child
                // and, when it has exactly three children, an inventory text as its third. The
                // response's second child holds one node per invoice. A missing node throws, which
                // is logged and leaves Code null.
                string code = Response.ChildNodes[0].ChildNodes[0].InnerText;
                if (!string.IsNullOrEmpty(code))
                {
                    this.Code = code;
                    if (code == "0")
                    {
                        // A zero code records this sh in today's list for the current source,
                        // either device read or database.
                        if (isReadSKP)
                            AppData.ExtractedSkpTodayList.Add(softwarePath.sh);
                        else
                            AppData.ExtractedDBTodayList.Add(softwarePath.sh);
                        FpkcInfo fpkc = null;
                        // The inventory is uploaded only when there are exactly three children;
                        // otherwise this method reports no extraction time.
                        if (Response.ChildNodes[0].ChildNodes.Count == 3)//上传发票库存
                        {
                            fpkc = Util.GetFpkcInfo(Response.ChildNodes[0].ChildNodes[2].InnerText);
                            UploadLastUpdate(fpkc);
                        }
                        // isSuccess depends only on the code, so a "0" response with no invoice
                        // nodes still counts as success.
                        isSuccess = true;
                        if (Response.ChildNodes.Count > 1)
                        {
                            if (Response.ChildNodes[1].ChildNodes.Count > 0)
                            {
                                var invoiceNodes = Response.ChildNodes[1].ChildNodes;
                                // Set as soon as the invoice container has children, even if none
                                // of them ends up in the returned list.
                                AppData.IsExtractedByToday = true;
                                foreach (XmlNode invoice in invoiceNodes)
                                {
                                    InvoiceInfo invoiceInfo = new InvoiceInfo();
                                    invoiceInfo.invoiceList = new List<InvoiceDetailInfo>();
                                    var invoiceSubNode = invoice.ChildNodes;
                                    invoiceInfo.Id = Guid.NewGuid().ToString();
                                    invoiceInfo.billCode = invoiceSubNode[0].InnerText;
                                    invoiceInfo.fpdm = invoiceSubNode[1].InnerText;
                                    // fphm is left-padded with zeros to eight characters, e.g.
                                    // "1234" becomes "00001234"; longer values are kept as they
                                    // are.
                                    invoiceInfo.fphm = invoiceSubNode[2].InnerText.PadLeft(8, '0');
                                    // Type "4" has its own positional layout, without gfdz, gfyh,
                                    // skr, fhr or qdbz. It always gets exactly one detail built
                                    // from its own fields rather than from detail nodes.
                                    if (invoiceSubNode[3].InnerText == "4")//机动车发票
                                    {
                                        invoiceInfo.fplx = invoiceSubNode[3].InnerText;
                                        invoiceInfo.gfmc = invoiceSubNode[4].InnerText;
                                        invoiceInfo.gfsh = invoiceSubNode[5].InnerText;
                                        invoiceInfo.gfdz = "";
                                        invoiceInfo.gfyh = "";
                                        invoiceInfo.kpje = invoiceSubNode[6].InnerText;
                                        invoiceInfo.kpsl = invoiceSubNode[7].InnerText;
                                        invoiceInfo.kpse = invoiceSubNode[8].InnerText;
                                        string beginTime = string.Empty;
                                        try
                                        {
                                            // A value in exact yyyyMMdd form is rewritten as
                                            // yyyy-MM-dd. Anything that fails to parse is stored
                                            // unchanged. The other branch does the same with
                                            // position 11.
                                            DateTime begin = DateTime.ParseExact(invoiceSubNode[9].InnerText, "yyyyMMdd", CultureInfo.CurrentCulture);
                                            beginTime = begin.ToString("yyyy-MM-dd");
                                        }
                                        catch
                                        {
                                            beginTime = invoiceSubNode[9].InnerText;
                                        }
                                        invoiceInfo.kprq = beginTime;
                                        invoiceInfo.skr = "";
                                        invoiceInfo.fhr = "";
                                        invoiceInfo.kpr = invoiceSubNode[10].InnerText;
                                        invoiceInfo.mw = invoiceSubNode[11].InnerText;
                                        invoiceInfo.xfmc = invoiceSubNode[12].InnerText;
                                        invoiceInfo.xfsh = invoiceSubNode[13].InnerText;
                                        invoiceInfo.xfdz = invoiceSubNode[14].InnerText;
                                        invoiceInfo.xfyh = invoiceSubNode[15].InnerText;
                                        invoiceInfo.kpjh = invoiceSubNode[16].InnerText;
                                        invoiceInfo.bz = invoiceSubNode[17].InnerText;
                                        invoiceInfo.zfbz = invoiceSubNode[18].InnerText;
                                        //生成发票中的明细
                                        var invoiceDetail = new InvoiceDetailInfo();
                                        invoiceDetail.invoiceId = invoiceInfo.Id;
                                        invoiceDetail.id = Guid.NewGuid().ToString();
                                        invoiceDetail.spmc = invoiceSubNode[19].InnerText;
                                        invoiceDetail.spgg = invoiceSubNode[20].InnerText;
                                        // The single detail has a quantity of "1" and takes its
                                        // amount, rate and tax from the invoice's own kpje, kpsl
                                        // and kpse positions.
                                        invoiceDetail.spdw = "辆";
                                        invoiceDetail.spsl = "1";
                                        invoiceDetail.spdj = "";
                                        invoiceDetail.spje = invoiceSubNode[6].InnerText;
                                        invoiceDetail.spslv = invoiceSubNode[7].InnerText;
                                        invoiceDetail.spse = invoiceSubNode[8].InnerText;
                                        // This replaces the empty spdj set above, so spdj ends up
                                        // holding the same kpje text as spje.
                                        invoiceDetail.spdj = invoiceSubNode[6].InnerText;
                                        invoiceDetail.fpmxxh = "1";

                                        invoiceInfo.invoiceList.Add(invoiceDetail);
                                        invoiceInfo.createdDate = DateTime.Now.ToString();
                                        // Parsed invoices carry status "-1" when handed back for
                                        // saving.
                                        invoiceInfo.status = "-1";
                                        invoiceInfos.Add(invoiceInfo);
                                    }
                                    else
                                    {
                                        invoiceInfo.fplx = invoiceSubNode[3].InnerText;
                                        invoiceInfo.gfmc = invoiceSubNode[4].InnerText;
                                        invoiceInfo.gfsh = invoiceSubNode[5].InnerText;
                                        invoiceInfo.gfdz = invoiceSubNode[6].InnerText;
                                        invoiceInfo.gfyh = invoiceSubNode[7].InnerText;
                                        invoiceInfo.kpje = invoiceSubNode[8].InnerText;
                                        invoiceInfo.kpsl = invoiceSubNode[9].InnerText;
                                        invoiceInfo.kpse = invoiceSubNode[10].InnerText;
                                        string beginTime = string.Empty;
                                        try
                                        {
                                            DateTime begin = DateTime.ParseExact(invoiceSubNode[11].InnerText, "yyyyMMdd", CultureInfo.CurrentCulture);
                                            beginTime = begin.ToString("yyyy-MM-dd");
                                        }
                                        catch
                                        {
                                            beginTime = invoiceSubNode[11].InnerText;
                                        }
                                        invoiceInfo.kprq = beginTime;
                                        invoiceInfo.skr = invoiceSubNode[12].InnerText;
                                        invoiceInfo.fhr = invoiceSubNode[13].InnerText;
                                        invoiceInfo.kpr = invoiceSubNode[14].InnerText;
                                        invoiceInfo.mw = invoiceSubNode[15].InnerText;
                                        invoiceInfo.xfmc = invoiceSubNode[16].InnerText;
                                        invoiceInfo.xfsh = invoiceSubNode[17].InnerText;
                                        invoiceInfo.xfdz = invoiceSubNode[18].InnerText;
                                        invoiceInfo.xfyh = invoiceSubNode[19].InnerText;
                                        invoiceInfo.kpjh = invoiceSubNode[20].InnerText;
                                        invoiceInfo.bz = invoiceSubNode[21].InnerText;
                                        invoiceInfo.zfbz = invoiceSubNode[22].InnerText;
                                        invoiceInfo.qdbz = invoiceSubNode[23].InnerText;
                                        //生成发票中的明细
                                        foreach (XmlNode item in invoiceSubNode[invoiceSubNode.Count - 1])
                                        {
                                            // Details come from the invoice's last child. An item
                                            // with exactly 14 children is one detail. An item with
                                            // more than 14 holds extra children from position 14
                                            // on, each read as a full detail, so 16 children give
                                            // two details. An item with fewer than 14 is skipped.
                                            var detailList = item.ChildNodes;
                                            if (detailList.Count == 14)
                                            {
                                                var result = GetInvoiceDetail(detailList, invoiceInfo);
                                                invoiceInfo.invoiceList.Add(result);
                                            }
                                            else if (detailList.Count > 14)
                                            {
                                                for (int i = 14; i < detailList.Count; i++)
                                                {
                                                    var result = GetInvoiceDetail(detailList[i].ChildNodes, invoiceInfo);
                                                    invoiceInfo.invoiceList.Add(result);
                                                }
                                            }
                                        }
                                        // The invoice is kept only if child 24 has children;
                                        // otherwise it is parsed and then dropped. With 25
                                        // children, child 24 is also the last child that the
                                        // detail loop read.
                                        if (invoiceSubNode[24].ChildNodes.Count != 0)
                                        {
                                            invoiceInfo.createdDate = DateTime.Now.ToString();
                                            invoiceInfo.status = "-1";
                                            invoiceInfos.Add(invoiceInfo);
                                        }

                                    }
                                }
                                // The logged count excludes invoices dropped by the child-24
                                // check.
                                Util.WriteLog("提取成功发票数量为：" + invoiceInfos.Count);
                            }
                        }
                    }
                    // Codes other than "0" and "-1" are only stored in Code, and the returned list
                    // is then empty.
                    if (code == "-1")
                    {
                        Util.WriteLog("提取失败，税号" + softwarePath.sh);
                        Util.WriteLog(ResultXML);
                    }
                }

            }
            catch (Exception ex)
            {
                LogUtil.WriteLog(LogLevel.ERROR, ex.Message + ex.StackTrace.ToString());
            }
            return invoiceInfos;
        }

        /// <summary>
        /// 调用api上传提取时间和库存
        /// </summary>
        private void UploadLastUpdate(FpkcInfo fpkcInfo)
        {
            // Without a token, it logs on first and uploads inside LoginCompleted. That handler is
            // attached before Logon is called, and a new LogonService is created on each call. The
            // time sent is the local clock at upload, not the extracted date range.
            if (AppData.Token == null)
            {
                var logonService = new LogonService();
                logonService.LoginCompleted += (sender, e) =>
                {
                    UploadService uploadService = new UploadService();
                    // fpkcInfo is null when this is called from UpdateNonConnectedStatus.
                    uploadService.UploadLastExtractionTime(softwarePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), fpkcInfo, false);
                };
                logonService.Logon(AppData.UserName, AppData.PassWord);
            }
            else
            {
                var uploadService = new UploadService();
                uploadService.UploadLastExtractionTime(softwarePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), fpkcInfo, false);
            }
        }

        /// <summary>
        /// 发票明细取得
        /// </summary>
        /// <param name="detailList"></param>
        /// <returns>发票明细</returns>
        private InvoiceDetailInfo GetInvoiceDetail(XmlNodeList detailList, InvoiceInfo invoice)
        {
            // Reads the fourteen children by position, from spbm at index 0 to fpmxxh at index 13.
            // Each detail links to its invoice through invoice.Id and gets a fresh GUID. A "0" in
            // spsl or spdj is stored as empty text. Fewer than fourteen children throws, which
            // ends the whole parse.
            return new InvoiceDetailInfo()
            {
                invoiceId = invoice.Id,
                id = Guid.NewGuid().ToString(),
                spbm = detailList[0].InnerText,
                spmc = detailList[1].InnerText,
                spgg = detailList[2].InnerText,
                spdw = detailList[3].InnerText,
                spsm = detailList[4].InnerText,
                spsl = detailList[5].InnerText == "0" ? "" : detailList[5].InnerText,
                spslv = detailList[6].InnerText,
                spje = detailList[7].InnerText,
                spse = detailList[8].InnerText,
                spdj = detailList[9].InnerText == "0" ? "" : detailList[9].InnerText,
                hsjbj = detailList[10].InnerText,
                zkhbj = detailList[11].InnerText,
                flbm = detailList[12].InnerText,
                fpmxxh = detailList[13].InnerText,
            };
        }

        /// <summary>
        /// 初始化提取统计
        /// </summary>
        private void InitExtractInfo()
        {
            // The four entries get fplx "1" to "4" at positions 0 to 3, and Process relies on that
            // order when it indexes by fplx minus one. Every counter starts at zero, so a type
            // with no invoices reports zero.
            var item0 = new ExtractInfo();
            item0.fplx = "1";
            item0.number = 0;
            item0.totalkpje = 0.00m;
            item0.totalkpse = 0.00m;
            item0.name = "增值税专用发票";
            var item1 = new ExtractInfo();
            item1.fplx = "2";
            item1.number = 0;
            item1.totalkpje = 0.00m;
            item1.totalkpse = 0.00m;
            item1.name = "增值税普通发票";
            var item2 = new ExtractInfo();
            item2.fplx = "3";
            item2.number = 0;
            item2.totalkpje = 0.00m;
            item2.totalkpse = 0.00m;
            item2.name = "增值税电子普通发票";
            var item3 = new ExtractInfo();
            item3.fplx = "4";
            item3.number = 0;
            item3.totalkpje = 0.00m;
            item3.totalkpse = 0.00m;
            item3.name = "机动车销售统一发票";
            // A new list replaces any earlier one, so the statistics cover only this run.
            extractInfos = new List<ExtractInfo>();
            extractInfos.Add(item0);
            extractInfos.Add(item1);
            extractInfos.Add(item2);
            extractInfos.Add(item3);
        }
    }
}
