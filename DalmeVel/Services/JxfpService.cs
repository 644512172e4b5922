/*
 * Sends incoming-invoice lists to a remote service and fetches them back, then reports each
 * outcome to subscribers through events. Each public call builds a fresh HttpClientManager,
 * registers this instance as its delegate and stamps a tag, so the reply later lands in
 * ReceiveResponse or HandleFailureResponse with that tag. ReceiveResponse uses the tag to pick the
 * matching post-processing and event. The import path also reads and may update the stored
 * Customer record. The query path overwrites the static list, which every instance shares.
 */
using DalmeVel.Communication;
using DalmeVel.Models;
using DalmeVel.Services.Models;
using DalmeVel.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace DalmeVel.Services
{
    /// <summary>
    /// 进项发票服务
    /// </summary>
    public class JxfpService : IHttpClientDelegate
    {        
        #region 字段,属性        
        /// <summary>
        /// Prefix for every log line this class writes; the per-operation tags below are appended
        /// after it, followed by the payload.
        /// </summary>
        private const string LOG_FORMAT_TAG = "DalmeVel.Services,JxfpService,";   // 日志
        private const string LOG_IMPORT_JXFP_ASYNC_TAG = @" ImportAsync + sap/fpxx/cgfp/importbykhid ";
        private const string LOG_SEARCH_JXFP_ASYNC_TAG = @" SearchAsync + sap/fpxx/cgfp/querybykhid ";
        private const string LOG_QUERY_JXFP_ASYNC_TAG = @" QueryAsync + sap/fpxx/cgfp/querybykhid ";
        /// <summary>
        /// These values are both the TagId handed to HttpClientManager and the case labels in
        /// ReceiveResponse, so they must stay distinct and in step.
        /// </summary>
        private const string IMPORT_JXFP_ASYNC_TAG = "ImportAsync";                   // 导入进项发票接口标记
        private const string SEARCH_JXFP_ASYNC_TAG = "SearchAsync";                   // 查询进项发票接口标记
        private const string QUERY_JXFP_ASYNC_TAG = "QueryAsync";                     // 查询客户端进项发票接口标记
        /// <summary>
        /// Fixed text handed to WebErrorOccurred subscribers in place of the real exception
        /// message.
        /// </summary>
        private const string WEB_ERROR_INFO_TAG = "服务器繁忙，请稍候重试";             // 服务器错误信息
        private const string API_IMPORT_JXFP_ASYNC_TAG = "sap/fpxx/cgfp/importbykhid";
        /// <summary>
        /// Search and query post to the same path; only their tags differ, and so does how
        /// ReceiveResponse reshapes the returned rows.
        /// </summary>
        private const string API_SEARCH_JXFP_ASYNC_TAG = "sap/fpxx/cgfp/querybykhid";
        private const string API_QUERY_JXFP_ASYNC_TAG = "sap/fpxx/cgfp/querybykhid";
        /// <summary>
        /// Names given to the single MxList row built per invoice on import, picked by the xydj
        /// value "1", "2" or anything else.
        /// </summary>
        private const string MXLIST_NAME_TAG_1 = "一般货物及劳务";
        private const string MXLIST_NAME_TAG_2 = "应税服务";
        private const string MXLIST_NAME_TAG_3 = "混合经营";

        /// <summary>
        /// 最近一次查询到的客户端进项发票列表。
        /// </summary>
        public static List<Jxfp> list = new List<Jxfp>();
        #endregion

        #region 事件
        /// <summary>
        /// Web请求服务器出错时触发此事件。
        /// </summary>
        public event EventHandler<ServiceEventArgs<string>> WebErrorOccurred;

        /// <summary>
        /// 导入进项发票的完成事件。
        /// </summary>
        public event EventHandler<ServiceEventArgs<string>> ImportCompleted;

        /// <summary>
        /// 查询进项发票的完成事件。
        /// </summary>
        public event EventHandler<ServiceEventArgs<List<Jxfp>>> SearchCompleted;

        /// <summary>
        /// 查询客户端进项发票的完成事件。
        /// </summary>
        public event EventHandler<ServiceEventArgs<List<Jxfp>>> QueryCompleted;

        /// <summary>
        /// 请求的完成事件。
        /// </summary>
        public event EventHandler<ServiceEventArgs<JxfpResponse>> WebRequestCompleted;
        #endregion

        #region 方法

        /// <summary>
        /// Http返回数据。tagId:方法标记,paramId:自定义参数
        /// </summary>
        /// <param name="receivedData"></param>
        /// <param name="tagId"></param>
        /// <param name="paramId"></param>
        public void ReceiveResponse(string receivedData, string tagId, List<string> paramId)
        {
            // Routes a reply by the tag set when the request was made; an unknown tag falls
            // through with nothing logged or raised.
            switch (tagId)
            {
                case IMPORT_JXFP_ASYNC_TAG:
                    {
                        Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_IMPORT_JXFP_ASYNC_TAG + receivedData);   // 记录日志
                        // A body that deserializes to null, or has success not true, takes the
                        // failure branch below.
                        JxfpResponse result = JsonSerializer.Deserialize<JxfpResponse>(receivedData);
                        if (result != null && result.success == true)
                        {
                            if (ImportCompleted != null)
                            {
                                // paramId carries the customer id that ImportAsync passed to the
                                // HTTP client; with an empty list no ImportCompleted is raised
                                // even on success.
                                if (paramId.Count > 0)
                                {
                                    string customerId = paramId[0];
                                    // 已结账
                                    string state = string.Empty;
                                    // The customer is reloaded by id so its stored JxfpState can
                                    // be read and, if needed, changed.
                                    Customer customer = new CustomerInfoService().GetCustomerByID(customerId);
                                    if (customer != null)
                                    {
                                        // When the server message says the period is already
                                        // closed, that state is written back to storage before the
                                        // event, so handlers see a record that already matches.
                                        if (result.message != null && result.message.Contains("已经结账"))
                                        {
                                            customer.JxfpState = "已结账";
                                            new CustomerInfoService().Update(customer);
                                            state = "已结账";
                                        }
                                        else if (customer.JxfpState == "未同步")
                                        {
                                            state = "未同步";
                                        }
                                    }
                                    // The state is an empty string when the customer is missing or
                                    // its state is neither closed nor "未同步".
                                    ImportCompleted(this, new ServiceEventArgs<string>(state));    // 调用进项发票的完成事件
                                }
                            }
                            
                        }
                        else
                        {
                            // A null or unsuccessful reply is reported as "未同步".
                            if (ImportCompleted != null)
                            {
                                ImportCompleted(this, new ServiceEventArgs<string>("未同步"));
                            }
                        }
                        // Raised for both success and failure, with the deserialized result, which
                        // may be null.
                        if (WebRequestCompleted != null)
                        {
                            WebRequestCompleted(this, new ServiceEventArgs<JxfpResponse>(result));  // 请求的完成事件
                        }
                        break;
                    }
                case SEARCH_JXFP_ASYNC_TAG:
                    {
                        Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_SEARCH_JXFP_ASYNC_TAG + receivedData);   // 记录日志
                        JxfpResponse result = JsonSerializer.Deserialize<JxfpResponse>(receivedData);
                        // Count is never negative, so any non-null data list passes here, and an
                        // empty list is raised as an empty list rather than null.
                        if (result != null && result.success == true && result.data != null && result.data.Count >= 0)
                        {
                            if (SearchCompleted != null)
                            {
                                // Rows are renumbered from 1 in server order, dkQj mirrors rzQj
                                // and ssQj takes the current AppData.TaxDate, overwriting whatever
                                // the server sent.
                                for (int i = 0; i < result.data.Count; i++)
                                {
                                    result.data[i].ztZtxxId = (i + 1).ToString();
                                    result.data[i].dkQj = result.data[i].rzQj;
                                    result.data[i].ssQj = AppData.TaxDate;
                                }
                                SearchCompleted(this, new ServiceEventArgs<List<Jxfp>>(result.data));    // 调用查询进项发票的完成事件
                            }
                        }
                        else
                        {                            
                            if (SearchCompleted != null)
                            {
                                // Failure is signalled by a null list; this branch raises no
                                // WebRequestCompleted.
                                SearchCompleted(this, new ServiceEventArgs<List<Jxfp>>(null));
                            }
                        }
                        break;
                    }
                case QUERY_JXFP_ASYNC_TAG:
                    {
                        Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_QUERY_JXFP_ASYNC_TAG + receivedData);   // 记录日志
                        JxfpResponse result = JsonSerializer.Deserialize<JxfpResponse>(receivedData);
                        // Unlike search, an empty list counts as no result: QueryCompleted is not
                        // raised and the static list keeps its old contents.
                        if (result != null && result.success == true && result.data != null && result.data.Count > 0)
                        {
                            // All reshaping and the static list update happen only while a
                            // QueryCompleted handler is attached.
                            if (QueryCompleted != null)
                            {
                                for (int i = 0; i < result.data.Count; i++)
                                {
                                    result.data[i].ztZtxxId = (i + 1).ToString();
                                    result.data[i].dkQj = result.data[i].rzQj;
                                    result.data[i].ssQj = AppData.TaxDate;                                    
                                    // rzZt is derived solely from rzQj: "0" gives "未认证", any other
                                    // value including null gives "已认证".
                                    if (result.data[i].rzQj == "0")
                                    {
                                        result.data[i].rzZt = "未认证";
                                    }
                                    else
                                    {
                                        result.data[i].rzZt = "已认证";
                                    }
                                    if (!string.IsNullOrEmpty(result.data[i].jeHj))
                                    {
                                        try
                                        {
                                            // Reformats to two decimals with group separators, for
                                            // example "1234.5" becomes "1,234.50" under a culture
                                            // using comma grouping; a value that fails to parse is
                                            // logged and left unchanged.
                                            result.data[i].jeHj = double.Parse(result.data[i].jeHj).ToString("N2");
                                        }
                                        catch(Exception ex)
                                        {
                                            Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + " " + ex.Message);
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(result.data[i].seHj))
                                    {
                                        try
                                        {
                                            result.data[i].seHj = double.Parse(result.data[i].seHj).ToString("N2");
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + " " + ex.Message);
                                        }
                                    }
                                    // 时间格式
                                    if (!string.IsNullOrEmpty(result.data[i].fpDate))
                                    {
                                        // Keeps only the year-month-day part of the parsed date,
                                        // dropping any time portion.
                                        result.data[i].fpDate = Convert.ToDateTime(result.data[i].fpDate).ToString("yyyy-MM-dd");
                                    }
                                }
                                // Stored before the event so handlers can read JxfpService.list
                                // and get these same reshaped rows.
                                list = result.data;
                                QueryCompleted(this, new ServiceEventArgs<List<Jxfp>>(result.data));    // 调用查询进项发票的完成事件
                            }
                        }
                        // Raised whether or not the data passed the check above, with the raw
                        // result object, which may be null.
                        if (WebRequestCompleted != null)
                        {
                            WebRequestCompleted(this, new ServiceEventArgs<JxfpResponse>(result));  // 请求的完成事件
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// 接受错误返回值
        /// </summary>
        /// <param name="error">错误</param>
        /// <param name="tagId">标记</param>
        public void HandleFailureResponse(Exception error, string tagId)
        {
            // Only the tag and exception message are logged; subscribers get the generic busy text
            // instead.
            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + tagId + error.Message);
            if (WebErrorOccurred != null)
            {
                // Every failed request, whatever its tag, reaches the same event, so handlers
                // cannot tell which operation failed.
                WebErrorOccurred(this, new ServiceEventArgs<string>(WEB_ERROR_INFO_TAG));
            }
        }

        /// <summary>
        /// 异步导入进项发票数据。
        /// </summary>
        /// <param name="customerid">客户Id</param>
        /// <param name="taxpayerId">纳税人识别号</param>
        /// <param name="jxfps">进项发票列表</param>
        public void ImportAsync(string customerid, string taxpayerId, List<Jxfp> jxfps)
        {
            // A new client per call; the tag set here decides which branch of ReceiveResponse
            // handles the reply.
            HttpClientManager httpClient = new HttpClientManager();
            httpClient.HttpClientDelegate = this;
            httpClient.TagId = IMPORT_JXFP_ASYNC_TAG;
            // 查询纳税人信息
            CustomerDetail customerDetail = PluginManager.CustomerManager.GetCustomerDetailByTexpayerID(taxpayerId);

            // 构建数据
            string parameter = "khId=" + customerid + "&ssQj=" + AppData.TaxDate + "&cgfpList=";
            
            // Changes the caller's Jxfp objects in place: numbering, rzZt, sl and mxList are all
            // rewritten, so the same list should not be passed twice.
            for (int i = 0; i < jxfps.Count; i++)
            {
                MxList mxList = new MxList();
                if (jxfps[i] != null)
                {
                    // Numbering uses the list index, so a null entry leaves a gap in the sequence.
                    jxfps[i].ztZtxxId = (i + 1).ToString();
                    // rzZt is inverted for the server: "0" becomes "1", and every other value,
                    // including null, becomes "0".
                    if (jxfps[i].rzZt == "0")
                    {
                        jxfps[i].rzZt = "1";
                    }
                    else
                    {
                        jxfps[i].rzZt = "0";
                    }
                    // Each invoice gets exactly one MxList row copying its jeHj and seHj.
                    mxList.je = jxfps[i].jeHj;
                    mxList.se = jxfps[i].seHj;
                    // The row name depends on the xydj of the customer found by taxpayer id.
                    if (customerDetail.xydj == "1")
                    {
                        mxList.name = MXLIST_NAME_TAG_1;
                    }
                    else if (customerDetail.xydj == "2")
                    {
                        mxList.name = MXLIST_NAME_TAG_2;
                    }
                    else
                    {
                        mxList.name = MXLIST_NAME_TAG_3;
                    }
                    try
                    {
                        // jshj is seHj plus jeHj formatted with two decimals, for example seHj
                        // "13" and jeHj "100" give "113.00".
                        mxList.jshj = (Convert.ToDecimal(jxfps[i].seHj) + Convert.ToDecimal(jxfps[i].jeHj)).ToString("N2");
                        // The percent sign is stripped and the number divided by 100, so "13%"
                        // becomes 0.13; the invoice's own sl is then overwritten with the same
                        // fraction.
                        mxList.sl = (Convert.ToDecimal(jxfps[i].sl.Replace("%", string.Empty)) / 100).ToString();
                        jxfps[i].sl = (Convert.ToDecimal(jxfps[i].sl.Replace("%", string.Empty)) / 100).ToString();
                        jxfps[i].mxList = new List<MxList>();
                        jxfps[i].mxList.Add(mxList);
                    }
                    catch (Exception ex)
                    {
                        // A failed conversion comes before the list is made in the try block.
                        if (jxfps[i].mxList == null)
                        {
                            jxfps[i].mxList = new List<MxList>();
                        }
                        jxfps[i].mxList.Add(mxList);
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + @",ImportAsync," + ex.Message);
                    }
                }
            }
            
            // The text body ends with the whole list, reshaped as above, serialized to JSON.
            parameter += JsonSerializer.Serialize(jxfps);
            // The same three values are also sent as name-value pairs; both forms go to
            // CreateHttpClientForResponse.
            NameValueCollection getParameter = new NameValueCollection();
            getParameter.Add("khId", customerid);
            getParameter.Add("ssQj", AppData.TaxDate);
            getParameter.Add("cgfpList", JsonSerializer.Serialize(jxfps));
            // With an empty list no request is sent and import is reported as "未同步" at once.
            if (jxfps == null || jxfps.Count == 0)
            {
                if (ImportCompleted != null)
                {
                    ImportCompleted(this, new ServiceEventArgs<string>("未同步"));
                }
                return;
            }
            Uri url = new Uri(AppData.BaseUrl + API_IMPORT_JXFP_ASYNC_TAG);
            // The customer id travels with the request and comes back as paramId[0] in
            // ReceiveResponse.
            httpClient.CreateHttpClientForResponse(url, HttpClientOperation.UploadValueAsync, parameter, getParameter, new List<string>() { customerid }, true);  // 异步请求
            // Logs the outgoing text body after the request has been started.
            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_IMPORT_JXFP_ASYNC_TAG + @" ↑ " + parameter);   // 记录日志
        }

        /// <summary>
        /// 异步导入进项发票数据。
        /// </summary>
        /// <param name="customerid">客户Id</param>
        /// <param name="taxpayerId">纳税人识别号</param>
        /// <param name="jxfps">进项发票列表</param>
        /// <param name="xydj">纳税单位登记识别</param>
        public void ImportAsync(string customerid, string taxpayerId, List<Jxfp> jxfps, string xydj)
        {
            // Same as the overload above, except the row name comes from the caller's xydj, so no
            // customer lookup by taxpayer id is made.
            HttpClientManager httpClient = new HttpClientManager();
            httpClient.HttpClientDelegate = this;
            httpClient.TagId = IMPORT_JXFP_ASYNC_TAG;

            // 构建数据
            string parameter = "khId=" + customerid + "&ssQj=" + AppData.TaxDate + "&cgfpList=";
            
            for (int i = 0; i < jxfps.Count; i++)
            {
                MxList mxList = new MxList();
                if (jxfps[i] != null)
                {
                    jxfps[i].ztZtxxId = (i + 1).ToString();
                    if (jxfps[i].rzZt == "0")
                    {
                        jxfps[i].rzZt = "1";
                    }
                    else
                    {
                        jxfps[i].rzZt = "0";
                    }
                    mxList.je = jxfps[i].jeHj;
                    mxList.se = jxfps[i].seHj;
                    // Same rule as the overload above: "1", "2", or anything else, including null,
                    // picks the third name.
                    if (xydj == "1")
                    {
                        mxList.name = MXLIST_NAME_TAG_1;
                    }
                    else if (xydj == "2")
                    {
                        mxList.name = MXLIST_NAME_TAG_2;
                    }
                    else
                    {
                        mxList.name = MXLIST_NAME_TAG_3;
                    }
                    try
                    {
                        mxList.jshj = (Convert.ToDecimal(jxfps[i].seHj) + Convert.ToDecimal(jxfps[i].jeHj)).ToString("N2");
                        mxList.sl = (Convert.ToDecimal(jxfps[i].sl.Replace("%", string.Empty)) / 100).ToString();
                        jxfps[i].sl = (Convert.ToDecimal(jxfps[i].sl.Replace("%", string.Empty)) / 100).ToString();
                        jxfps[i].mxList = new List<MxList>();
                        jxfps[i].mxList.Add(mxList);
                    }
                    catch (Exception ex)
                    {
                        // A failed conversion comes before the list is made in the try block.
                        if (jxfps[i].mxList == null)
                        {
                            jxfps[i].mxList = new List<MxList>();
                        }
                        jxfps[i].mxList.Add(mxList);
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + @",ImportAsync," + ex.Message);
                    }
                }
            }

            parameter += JsonSerializer.Serialize(jxfps);
            // Here the empty-list check comes before the name-value pairs are built, so an empty
            // list costs no second serialization.
            if (jxfps == null || jxfps.Count == 0)
            {
                if (ImportCompleted != null)
                {
                    ImportCompleted(this, new ServiceEventArgs<string>("未同步"));
                }
                return;
            }
            // Sent alongside the text body built above, carrying the same values.
            NameValueCollection getParameter = new NameValueCollection();
            getParameter.Add("khId", customerid);
            getParameter.Add("ssQj", AppData.TaxDate);
            getParameter.Add("cgfpList", JsonSerializer.Serialize(jxfps));
            
            Uri url = new Uri(AppData.BaseUrl + API_IMPORT_JXFP_ASYNC_TAG);
            httpClient.CreateHttpClientForResponse(url, HttpClientOperation.UploadValueAsync, parameter, getParameter, new List<string>() { customerid }, true);  // 异步请求
            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_IMPORT_JXFP_ASYNC_TAG + @" ↑ " + parameter);   // 记录日志
        }
        
        /// <summary>
        /// 异步查询进项发票数据。
        /// </summary>
        /// <param name="customerId">客户Id</param>
        public void SearchAsync(string customerId)
        {
            // Request for a customer's invoices in the current AppData.TaxDate period; the reply
            // is handled under SEARCH_JXFP_ASYNC_TAG.
            HttpClientManager httpClient = new HttpClientManager();
            httpClient.HttpClientDelegate = this;
            httpClient.TagId = SEARCH_JXFP_ASYNC_TAG;

            // The text body is used for logging and passed alongside the name-value pairs.
            string parameter = "khId=" + customerId + "&ssQj=" + AppData.TaxDate;
            NameValueCollection getParameter = new NameValueCollection();
            getParameter.Add("khId", customerId);
            getParameter.Add("ssQj", AppData.TaxDate);
            Uri url = new Uri(AppData.BaseUrl + API_SEARCH_JXFP_ASYNC_TAG);            
            // No paramId is passed, since the search reply handling needs no customer id.
            httpClient.CreateHttpClientForResponse(url, HttpClientOperation.UploadValueAsync, parameter, getParameter, null, true);  // 异步请求
            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_SEARCH_JXFP_ASYNC_TAG + @" ↑ " + parameter);   // 记录日志            
        }

        /// <summary>
        /// 异步查询客户端进项发票数据。
        /// </summary>
        /// <param name="customerId">客户Id</param>
        public void QueryAsync(string customerId)
        {
            // Same request as SearchAsync, but the reply goes through the query branch, which also
            // sets rzZt, formats amounts and dates and updates the static list.
            HttpClientManager httpClient = new HttpClientManager();
            httpClient.HttpClientDelegate = this;
            httpClient.TagId = QUERY_JXFP_ASYNC_TAG;

            string parameter = "khId=" + customerId + "&ssQj=" + AppData.TaxDate;
            NameValueCollection getParameter = new NameValueCollection();
            getParameter.Add("khId", customerId);
            getParameter.Add("ssQj", AppData.TaxDate);
            Uri url = new Uri(AppData.BaseUrl + API_QUERY_JXFP_ASYNC_TAG);            
            // No paramId is needed; the reply is matched only by QUERY_JXFP_ASYNC_TAG.
            httpClient.CreateHttpClientForResponse(url, HttpClientOperation.UploadValueAsync, parameter, getParameter, null, true);  // 异步请求
            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_QUERY_JXFP_ASYNC_TAG + @" ↑ " + parameter);   // 记录日志
        }
        #endregion

    }
}
