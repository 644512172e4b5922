/*
 * Sends invoice batches, client extraction status and receipt (PJSB) records with their image
 * files to the server, and updates local SQLite flags from the outcome. UploadInvoice,
 * UploadLastExtractionTime and UploadPJSB post form values through an HttpClientManager that has
 * this object as its delegate and a tag string, and ReceiveResponse and HandleFailureResponse
 * branch on that tag. UploadPjsbFile posts the image synchronously and, on success, saves the
 * returned file name and then starts UploadPJSB. The invoiceKeys list is shared, so the invoice
 * callbacks flag whatever keys the most recent ConverterInvoiceRequest call left in it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Common.Model;
using Common.Service;
using DalmeVel.Utilities;
using MelreMex.Model;
using MelreMex.Sqlite;
using JsonSerializer = MelreMex.Utilities.JsonSerializer;

namespace MelreMex.NetworkService
{
    /// <summary>
    /// Acts as its own HTTP callback target. Each async request sets one of the short *_TAG strings
    /// as TagId, and both callbacks compare against those strings, so every tag has to stay
    /// distinct.
    /// </summary>
    public class UploadService : IHttpClientDelegate
    {
        /// <summary>
        /// Filled by ConverterInvoiceRequest for the current batch (it is cleared there first) and
        /// read by both callbacks to flag rows.
        /// </summary>
        List<InvoiceKey> invoiceKeys = new List<InvoiceKey>();
        List<string> xfshList = new List<string>();
        /// <summary>
        /// 前台传入的票据识别接口 后台“发票登记”后调用
        /// </summary>
        private const string API_INVOICE_UPLOAD_TAG = "sap/fpxx/xxfp/importFpXxFromKhd";
        /// <summary>
        /// The invoice upload tag.
        /// </summary>
        private const string INVOICE_UPLOAD_TAG = "invoiceupload";

        /// <summary>
        /// 前台传入的客户端采集更新接口
        /// </summary>
        private const string API_LASTEXTRACTIONTIME_TAG = "sap/djxx/qdtz/savekhfpcj";
        /// <summary>
        /// The Upload last extraction time tag.
        /// </summary>
        private const string LASTEXTRACTIONTIME_TAG = "savekhfpcj";


        /// <summary>
        /// The receipt upload API.
        /// </summary>
        private const string API_UPLOAD_PJSB_TAG = "sap/djxx/pjsb/savepjsb";
        /// <summary>
        /// The receipt upload tag.
        /// </summary>
        private const string UPLOAD_PJSB_TAG = "savepjsb";


        /// <summary>
        /// The receipt file upload API.
        /// </summary>
        private const string API_UPLOAD_PJSB_FILE_TAG = "sdp/wjxx/wjgl/upload";

        /// <summary>
        /// The receipt file upload tag.
        /// </summary>
        private const string UPLOAD_PJSB_FILE_TAG = "upload";
  

        /// <summary>
        /// Runs when an async request fails. Only the invoice branch changes stored data; the other
        /// branches log the error message, and the PJSB branches read pjsbInfo.imagepath, so they
        /// need the record that was passed with the request.
        /// </summary>
        public void HandleFailureResponse(Exception error,string tagId,PjsbInfo pjsbInfo)
        {
            if (tagId == INVOICE_UPLOAD_TAG)
            {
  
                // Every key from the batch currently in flight is marked failed, not just one
                // invoice, because the whole batch went in a single request.
                foreach (var i in invoiceKeys)
                {
                    DALSQLiteFactory.Instance.CreateInvoiceStorageInstance().SetFailUploadFlag(i);
                }
                Util.WriteLog("上传失败：" + error.Message);
            }
            else if (tagId == LASTEXTRACTIONTIME_TAG)
            {
                Util.WriteLog("客户端提取状态更新失败：" + error.Message);

            }
            else if (tagId == UPLOAD_PJSB_FILE_TAG)
            {
                Util.WriteLog(pjsbInfo.imagepath + "票据附件上传失败：" + error.Message);

            }
            else if (tagId == UPLOAD_PJSB_TAG)
            {
                Util.WriteLog(pjsbInfo.imagepath + "票据识别上传失败：" + error.Message);
            }
  
        }

        /// <summary>
        /// Runs when an async request returns a body. In every branch success needs both a non-null
        /// deserialized ResponseBase and success set to true; the raw body is logged afterwards
        /// either way.
        /// </summary>
        public void ReceiveResponse(string receivedData,string tagId,PjsbInfo pjsbInfo)
        {
            if (tagId == INVOICE_UPLOAD_TAG)
            {
                var responseModel = JsonSerializer.Deserialize<ResponseBase>(receivedData.ToString());
                if (responseModel != null && responseModel.success)
                {

                    // Each invoice in the batch is marked uploaded, and its seller tax number is
                    // collected in xfshList.
                    foreach (var i in invoiceKeys)
                    {
                        DALSQLiteFactory.Instance.CreateInvoiceStorageInstance().SetSuccessUploadFlag(i);
                        xfshList.Add(i.xfsh);
                    }
                    Util.WriteLog("上传发票数：" + invoiceKeys.Count);
                }
                else
                {
                    // A null model or success false counts as failure for the whole batch,
                    // matching HandleFailureResponse.
                    foreach (var i in invoiceKeys)
                    {
                        DALSQLiteFactory.Instance.CreateInvoiceStorageInstance().SetFailUploadFlag(i);
                    }
                    Util.WriteLog("上传失败!");
                }
 
                Util.WriteLog(receivedData.ToString());
            }
            else if (tagId == LASTEXTRACTIONTIME_TAG)
            {
                // The extraction status branch only logs; nothing is stored locally for either
                // outcome.
                var responseModel = JsonSerializer.Deserialize<ResponseBase>(receivedData.ToString());
                if (responseModel != null && responseModel.success)
                {
                    Util.WriteLog("客户端采集更新成功!");
                 
                }
                Util.WriteLog(receivedData.ToString());
            }
            else if (tagId == UPLOAD_PJSB_FILE_TAG)
            {
                var responseModel = JsonSerializer.Deserialize<ResponseBase>(receivedData.ToString());
                if (responseModel != null && responseModel.success)
                {
                    Util.WriteLog(pjsbInfo.imagepath + "--票据附件上传成功!");
                }
                Util.WriteLog(receivedData.ToString());
            }
            else if (tagId == UPLOAD_PJSB_TAG)
            {
                var responseModel = JsonSerializer.Deserialize<ResponseBase>(receivedData.ToString());
                if (responseModel != null && responseModel.success)
                {
                    var filePath = pjsbInfo.imagepath;
                    var newFilepath = AppData.PjsbPath + "\\" + DateTime.Now.ToString("yyyy-MM-dd") + "\\" + pjsbInfo.filename;
                    // Upload state "1" and the current timestamp are written back to the same
                    // record that was sent in UploadPJSB.
                    pjsbInfo.sczt = "1";
                    pjsbInfo.imagepath = pjsbInfo.imagepath;
                    pjsbInfo.uploaddate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    // Update is expected to change exactly one row; any other count is logged as a
                    // failed status change, and sczt is not rolled back in memory.
                    if (DALSQLiteFactory.Instance.CreatePJSBStorage().Update(pjsbInfo)==1)
                    {
                        Util.WriteLog(pjsbInfo.imagepath + "--票据识别上传成功!");
                    }
                    else
                    {
                        Util.WriteLog(pjsbInfo.imagepath + "--更改识别状态失败!");
                    }
                }
                Util.WriteLog(receivedData.ToString());
            }
        }

        /// <summary>
        /// Uploads the invoice.
        /// </summary>
        public void UploadInvoice()
        {
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = INVOICE_UPLOAD_TAG;
            // With no untreated invoices the method returns before any request is made, and
            // invoiceKeys keeps its previous contents.
            var invoices = DALSQLiteFactory.Instance.CreateInvoiceStorageInstance().GetUntreatedInvoices();
            if (invoices.Count <= 0)
                return;
            // Conversion has to run before the flag loop below, because it clears and refills
            // invoiceKeys with the batch being sent; it can also delete invoices, which are then
            // left out of both the list and the keys.
            var lstInvoice = ConverterInvoiceRequest(invoices);
            var param = new NameValueCollection();
            param.Add("fpxxVOList", JsonSerializer.Serialize(lstInvoice));

            Uri uri = new Uri(AppData.BaseUrl + API_INVOICE_UPLOAD_TAG);
            Util.WriteLog(AppData.BaseUrl + API_INVOICE_UPLOAD_TAG);
            // Invoices are marked as uploading before the request starts, so the state is already
            // set when a callback later marks them uploaded or failed.
            foreach (var i in invoiceKeys)
            {
                DALSQLiteFactory.Instance.CreateInvoiceStorageInstance().SetUploadingFlag(i);
            }
            // No PjsbInfo is passed, so the callbacks receive none for this tag and do not read
            // one.
            httpClientManager.CreateHttpClientForResponse(uri, HttpClientOperation.UploadValueAsync, null, param, null, null, true);
        }

        /// <summary>
        /// Uploads the last extraction time.
        /// </summary>
        public void UploadLastExtractionTime(SoftwarePathInfo path, string ycfpDate, 
            Common.Model.FpkcInfo gpsjInfo = null, bool isLock = false)
        {
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = LASTEXTRACTIONTIME_TAG;
            var param = new NameValueCollection();
            // The request combines values from the SoftwarePathInfo with version and OS values
            // held in AppData.
            var request = new LastExtractionRequest();
            request.nsrsbh = path.sh;
            request.kprjLx = path.kprjLx;
            request.ycfpDate = ycfpDate;
            request.spBh = path.skpbh;
            //上传客户端采集信息
            request.cszsVersion = AppData.CszsVersion;
            request.kprjVersion = AppData.KprjVersion;
            request.os = AppData.OS;
            request.swjgdm = path.swjgdm;
            request.swjgmc = path.swjgmc;
            request.nsrdLx = path.nsrxz;

            // Counts from gpsjInfo are copied only when they are non-null; the others stay null in
            // the serialized request.
            if (gpsjInfo != null)
            {
                if (gpsjInfo.zpNum != null)
                {
                    request.zpNum = gpsjInfo.zpNum;
                }
                if (gpsjInfo.ppNum != null)
                {
                    request.ppNum = gpsjInfo.ppNum;
                }
                if (gpsjInfo.dzfpNum != null)
                {
                    request.dzfpNum = gpsjInfo.dzfpNum;
                }
                if (gpsjInfo.jdcfpNum != null)
                {
                    request.jdcfpNum = gpsjInfo.jdcfpNum;
                }
                request.spljStatus = "1";

                // System.ini keeps a '|'-separated list of tax numbers under
                // OnlineNsrsbhs/nsrsbhs, and path.sh is added only once. For example, "A|B"
                // becomes "A|B|C" for sh "C" but stays unchanged for sh "B", because Contains
                // compares whole split entries. A missing value is written as sh alone.
                var nsrsbhs = SafeNativeMethods.INIGetStringValue(AppDomain.CurrentDomain.BaseDirectory + "\\" + "System.ini",
                        "OnlineNsrsbhs", "nsrsbhs", string.Empty);
                if (string.IsNullOrEmpty(nsrsbhs))
                {
                    nsrsbhs = path.sh;
                    SafeNativeMethods.INIWriteValue(AppDomain.CurrentDomain.BaseDirectory + "\\" + "System.ini",
                        "OnlineNsrsbhs", "nsrsbhs", nsrsbhs);
                }
                else if (!nsrsbhs.Split('|').Contains(path.sh))
                {
                    nsrsbhs = nsrsbhs + "|" + path.sh;
                    SafeNativeMethods.INIWriteValue(AppDomain.CurrentDomain.BaseDirectory + "\\" + "System.ini",
                        "OnlineNsrsbhs", "nsrsbhs", nsrsbhs);
                }
            }
            else
            {
                // With no gpsjInfo the status is "0", and the INI list is not touched.
                request.spljStatus = "0";
            }
            // isLock is checked last, so "2" overrides both "0" and "1".
            if (isLock)
            {
                request.spljStatus = "2";
            }
            // The whole request goes as one JSON string in the khFpcj form field.
            param.Add("khFpcj", JsonSerializer.Serialize(request)); 
            Util.WriteLog(JsonSerializer.Serialize(request));
            var uri = new Uri(AppData.BaseUrl + API_LASTEXTRACTIONTIME_TAG);
            httpClientManager.CreateHttpClientForResponse(uri, HttpClientOperation.UploadValueAsync, null, param, null, null, true);
        }

        /// <summary>
        /// 上传票据附件
        /// </summary>
        /// <param name="pjsbInfo"></param>
        /// <returns></returns>
        public bool UploadPjsbFile(PjsbInfo pjsbInfo)
        {
            // Runs synchronously and returns true only when the attachment upload succeeds. Every
            // failure path sets sczt to "3", saves the record and returns false.
            var filePath = pjsbInfo.imagepath;

            try
            {
                var file = new UploadFileInfo();
                file.name = Path.GetFileName(filePath);
                // The suffix is fixed as ".jpg" whatever the actual file extension is.
                file.suffix = ".jpg";
                file.stlx = "1";
                file.mkPath = "PJSB";
                var formData = new MsMultiPartFormData();
                formData.AddFormField("file", JsonSerializer.Serialize(file));
   
                // The whole image is read into memory so it can be embedded in the multipart body.
                // A missing or unreadable file throws and ends in the general catch below.
                var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);var buffer = new byte[fs.Length];
                fs.Read(buffer, 0, buffer.Length);
                fs.Close();
                fs.Dispose();

                // PrepareFormData must run after all fields and files have been added and before
                // GetFormData is read for the body.
                formData.AddStreamFile("fileStream", file.name, buffer);
                formData.PrepareFormData();


                var uri = new Uri(AppData.BaseUrl + API_UPLOAD_PJSB_FILE_TAG);

                // The request is built directly here instead of through HttpClientManager, so this
                // upload never reaches the delegate callbacks. Authentication goes through the
                // channel, userName and token headers.
                var webRequest = WebRequest.Create(AppData.BaseUrl + API_UPLOAD_PJSB_FILE_TAG);
                webRequest.Headers["channel"] = "CHANNEL_SAP_WINDOWS_ENTERPRISE";
                webRequest.Headers["userName"] = AppData.UserName;
                webRequest.Headers["token"] = AppData.Token;
                // The Content-Type boundary has to match the one the form data was built with, or
                // the server cannot split the parts.
                webRequest.ContentType = "multipart/form-data; boundary=" + formData.Boundary;
                webRequest.Method = "POST";
                var requestStream = webRequest.GetRequestStream();
                foreach (var i in formData.GetFormData())
                {
                    requestStream.WriteByte(i);
                }
                requestStream.Close();

                // GetResponse blocks until the reply arrives, and a non-success HTTP status raises
                // a WebException that the first catch handles.
                var webResponse = webRequest.GetResponse();
                var data = string.Empty;
                using (var responseStream = webResponse.GetResponseStream())
                {
                    data = new StreamReader(responseStream, Encoding.UTF8).ReadToEnd();
                }
                var json = JsonSerializer.Deserialize<FileUploadResponse>(data.ToString());
                Util.WriteLog(data.ToString());
                if (json!=null && json.success)
                {
                    Util.WriteLog(pjsbInfo.imagepath + "--票据附件上传成功!");
                    // The server file name is saved as fileId before UploadPJSB serializes the
                    // record, so the recognition upload carries the attachment reference. If data
                    // is null this throws and the general catch marks the record failed.
                    pjsbInfo.fileId = json.data.fileName;
                    DALSQLiteFactory.Instance.CreatePJSBStorage().Update(pjsbInfo);
                    // 上传票据识别
                    UploadPJSB(pjsbInfo);
                    // True means only that the attachment is stored; the recognition upload
                    // started just above finishes later in ReceiveResponse or
                    // HandleFailureResponse.
                    return true;
                }
                else if (json != null && !json.success && !string.IsNullOrEmpty(json.errCode))
                {
                    // For these two error codes a fresh logon with the stored credentials is
                    // started before the record is marked failed. The upload itself is not retried
                    // here.
                    if (json.errCode == "00020000005" || json.errCode == "00020000008")
                    {
                        //重新登录
                        var logonService = new LogonService();
                        // The handler is attached before Logon is called, so a completion raised
                        // during that call is still logged.
                        logonService.LoginCompleted += (sender, e) =>
                        {
                            Util.WriteLog("Token 重连成功！");
                        };
                        logonService.Logon(AppData.UserName, AppData.PassWord);

                        Util.WriteLog(pjsbInfo.imagepath + "--票据附件上传失败!");
                        pjsbInfo.sczt = "3";
                        DALSQLiteFactory.Instance.CreatePJSBStorage().Update(pjsbInfo);
                        return false;

                    }
                }
                Util.WriteLog(pjsbInfo.imagepath + "--票据附件上传失败!");
                pjsbInfo.sczt = "3";
                DALSQLiteFactory.Instance.CreatePJSBStorage().Update(pjsbInfo);
                return false;
            }
            catch (WebException)
            {
                // Network and HTTP-status failures are logged separately but leave the record in
                // the same state as other failures.
                Util.WriteLog(pjsbInfo.imagepath + "--网络异常--票据附件上传失败!"); 
                pjsbInfo.sczt = "3";
                DALSQLiteFactory.Instance.CreatePJSBStorage().Update(pjsbInfo);
                return false;
            }
            catch (Exception)
            {
                Util.WriteLog(pjsbInfo.imagepath + "--票据附件上传失败!");
                pjsbInfo.sczt = "3";
                DALSQLiteFactory.Instance.CreatePJSBStorage().Update(pjsbInfo);
                return false;
            }
        }
        /// <summary>
        /// 上传票据识别
        /// </summary>
        /// <param name="pjsbInfo"></param>
        public void UploadPJSB(PjsbInfo pjsbInfo)
        {
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            // The callbacks for this tag read and update the pjsbInfo passed as the sixth argument
            // below.
            httpClientManager.TagId = UPLOAD_PJSB_TAG;

            var param = new NameValueCollection();
            List<string> filePaths = new List<string>();
            filePaths.Add(pjsbInfo.imagepath); 
            // The whole record, including the fileId set by UploadPjsbFile, is sent as JSON in the
            // pjsb form field.
            param.Add("pjsb", JsonSerializer.Serialize(pjsbInfo)); 
            Util.WriteLog(JsonSerializer.Serialize(pjsbInfo));
            Uri uri = new Uri(AppData.BaseUrl + API_UPLOAD_PJSB_TAG);
            httpClientManager.CreateHttpClientForResponse(uri, HttpClientOperation.UploadValueAsync, null, param, null, pjsbInfo, true);
        }

        /// <summary>
        /// Converters the invoice request.
        /// </summary>
        /// <param name="invoices">The invoices.</param>
        /// <returns>List&lt;InvoiceRequest&gt;.</returns>
        private List<InvoiceRequest> ConverterInvoiceRequest(List<InvoiceInfo> invoices)
        {
            // The keys are cleared first, so the callbacks only ever see the batch built by the
            // latest call.
            invoiceKeys.Clear();
            var lstInvoice = new List<InvoiceRequest>();
            foreach (var i in invoices)
            {
                var invoiceRequest = new InvoiceRequest();
                invoiceRequest.fpDm = i.fpdm;
                invoiceRequest.fpHm = i.fphm;

                int fplxTemp = 0;
                // A fplx that does not parse leaves fplxTemp at 0, and a failed lookup in the
                // catch below leaves fplxCode null.
                int.TryParse(i.fplx, out fplxTemp);
                //增加判断防止TC的空票抛异常
                try
                {
                    invoiceRequest.fplxCode = Util.GetInvoiceType()[fplxTemp];
                }
                catch (Exception)
                {
                }
                invoiceRequest.fpDate = i.kprq;
                invoiceRequest.jeHj = i.kpje;
                invoiceRequest.seHj = i.kpse;
                invoiceRequest.jzjtLx = "0";

                // DateTime.Now is the fallback when every parse below fails and the invoice is not
                // deleted, so ssQj then becomes the current month.
                DateTime kprq = DateTime.Now;

                try
                {
                    // Formats are tried from most to least specific. For example, a compact
                    // yyyyMMdd value fails the first pattern and is read by the second.
                    kprq = DateTime.ParseExact(i.kprq, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);

                }
                catch
                {
                    try
                    {
                        kprq = DateTime.ParseExact(i.kprq, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);

                    }
                    catch
                    {
                        try
                        {
                            kprq = DateTime.ParseExact(i.kprq, "yyyy-MM-dd", System.Globalization.CultureInfo.CurrentCulture);
                        }
                        catch
                        {
                            try
                            {
                                // Convert.ToDateTime returns DateTime.MinValue for a null string
                                // instead of throwing, so a null kprq reaches this step and yields
                                // ssQj "000101".
                                kprq = Convert.ToDateTime(i.kprq);
                            }
                            catch
                            {
                                // Only an unparsable value longer than 50 characters on type
                                // "010007" is deleted from storage. The continue also keeps it out
                                // of invoiceKeys, so no upload flag is ever set for it.
                                if (i.kprq.Length > 50 && invoiceRequest.fplxCode == "010007")
                                {
                                    //兼容cj1.0.0 传一个超长字符串
                                    //发票类型：定额发票
                                    //删除这张发票
                                    DALSQLiteFactory.Instance.CreateInvoiceStorageInstance().DeleteInvoice(i);
                                    continue;
                                }
                            }
                        }
                    }
                }

                // The period is the invoice date as six digits, year then month.
                invoiceRequest.ssQj = kprq.ToString("yyyyMM");
                invoiceRequest.gfMc = i.gfmc;
                invoiceRequest.gfSbh = i.gfsh;
                // The paging values and empty registration fields are fixed for every invoice in
                // the batch.
                invoiceRequest.pageIndex = 1;
                invoiceRequest.pageSize = 10;
                invoiceRequest.djDjxxId = "";
                invoiceRequest.ztdh = "";
                invoiceRequest.pzNo = "";
                invoiceRequest.xfMc = i.xfmc;
                invoiceRequest.xfSbh = i.xfsh;

                // "True" maps to "1" and "False" to "0"; any other value, including null, is
                // passed through unchanged.
                if (i.zfbz == "True")
                {
                    invoiceRequest.zfZt = "1";
                }

                else if (i.zfbz == "False")
                {
                    invoiceRequest.zfZt = "0";
                }
                else
                {
                    invoiceRequest.zfZt = i.zfbz;
                }



                invoiceRequest.mxList = new List<InvoiceDetailRequest>();
                int sortNo = 0;
                foreach (var detail in i.invoiceList)
                {
                    // Summary rows for original total and discount total are skipped before sortNo
                    // is incremented, so numbering stays consecutive. For example, rows A, 原价合计, B
                    // get sortNo "1" and "2".
                    if (detail.spmc == "原价合计" || detail.spmc == "折扣额合计")
                        continue;
                    sortNo++;
                    var detailRequest = new InvoiceDetailRequest();
                    detailRequest.ztChxxId = "";
                    detailRequest.name = detail.spmc;
                    detailRequest.chMc = "";
                    detailRequest.jldw = detail.spdw;
                    detailRequest.dj = detail.spdj;
                    detailRequest.num = detail.spsl;
                    detailRequest.je = detail.spje;
                    detailRequest.sl = detail.spslv;
                    detailRequest.se = detail.spse;
                    detailRequest.sortNo = sortNo.ToString();
                    detailRequest.ggxh = detail.spgg;
                    detailRequest.ssflCode = detail.flbm;
                    detailRequest.ssflVersion = "";
                    invoiceRequest.mxList.Add(detailRequest);
                }
                // The key holds only invoice number, invoice code and seller tax number, which the
                // storage flag methods receive to identify the row.
                var invoiceKey = new InvoiceKey
                {
                    fphm = i.fphm,
                    fpdm = i.fpdm,
                    xfsh = i.xfsh
                };
                // The key is added only after the request is fully built, so keys and requests
                // stay in step, one per invoice that is not deleted.
                invoiceKeys.Add(invoiceKey);
                lstInvoice.Add(invoiceRequest);
            }
            return lstInvoice;
        }

    

    }
}
