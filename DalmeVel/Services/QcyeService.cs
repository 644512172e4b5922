/*
 * Each public method builds an HttpClientManager tagged with one of the *_ASYNC_TAG constants and
 * sets this service as its delegate. The reply comes back to ReceiveResponse, which picks a branch
 * by that tag, deserializes the JSON and raises the matching completion event. If parsing fails,
 * the data check fails or the event has no subscriber, it calls FailureResponse instead. The tax
 * item list is cached in a static field shared by all instances, the category list sits in an
 * instance field, and a successful import also updates the customer's state in the local SQLite
 * store. Handlers should be attached before calling a method, because a reply that finds no
 * handler is treated as a failure.
 */
using System;
using System.Collections.Generic;
using DalmeVel.Communication;
using DalmeVel.Services.Models;
using DalmeVel.Utilities;
using System.Collections.Specialized;
using DalmeVel.Models;

namespace DalmeVel.Services
{
    /// <summary>
    /// Service for opening tax balances: importing them for a customer, fetching tax items,
    /// categories and category balances, and recording the import state on the local customer
    /// record.
    /// </summary>
    public class QcyeService : IHttpClientDelegate
    {
        /// <summary>
        /// Prefix for every log line this class writes, so its entries can be filtered from other
        /// services.
        /// </summary>
        private const string LOG_FORMAT_TAG = "DalmeVel.Services,QcyeService,";
        /// <summary>
        /// These strings only label log lines; they are never sent to the server.
        /// </summary>
        private const string LOG_IMPORT_ASYNC_CSYE_TAG = " ImportAsync + stp/sbxx/csye/importsbcsye ";
        private const string LOG_GET_CSYE_SBXM_ASYNC_TAG = " GetSbcsyeXmAsync + stp/sbxx/csye/listsbcsyexm ";
        private const string LOG_GET_CSYE_SBLB_YE_ASYNC_TAG = " GetSbcsyeswLbAsync + stp/sbxx/csye/listsbcsyeswlb ";
        private const string LOG_GET_CSYE_SWLB_YE_ASYNC_TAG = " GetSbcsyeswLbYeAsync + stp/sbxx/csye/listsbcsyeswlbye ";

        /// <summary>
        /// Request tags: each request method sets one of these as TagId, and ReceiveResponse
        /// compares against the same constant, so the two must stay identical and distinct from one
        /// another.
        /// </summary>
        private const string IMPORT_ASYNC_CSYE_TAG = "ImportAsync";
        private const string GET_CSYE_SBXM_ASYNC_TAG = "GetSbcsyeXmAsync";
        private const string GET_CSYE_SBLB_YE_ASYNC_TAG = "GetSbcsyeswLbAsync";
        private const string GET_CSYE_SWLB_YE_ASYNC_TAG = "GetSbcsyeswLbYeAsync";

        #region WebErrorOccurred event

        /// <summary>
        /// Raised for both backend errors (FailureResponse) and transport errors
        /// (HandleFailureResponse), carrying a user-facing message rather than an exception.
        /// </summary>
        public event EventHandler<ServiceEventArgs<string>> WebErrorOccurred;

        #endregion

        #region ImportCompleted event

        /// <summary>
        /// Carries false straight from ImportAsync when there is nothing to import; otherwise it
        /// carries the server's success flag.
        /// </summary>
        public event EventHandler<ServiceEventArgs<bool>> ImportCompleted;

        #endregion

        #region GetSbcsyeXmCompleted event

        public event EventHandler<ServiceEventArgs<List<Szlb>>> GetSbcsyeXmCompleted;

        #endregion

        #region GetSbcsyeswLbCompleted event

        public event EventHandler<ServiceEventArgs<List<Swlb>>> GetSbcsyeswLbCompleted;

        #endregion

        #region GetSbcsyeswLbYeCompleted event

        public event EventHandler<ServiceEventArgs<List<Swlbye>>> GetSbcsyeswLbYeCompleted;

        #endregion

        /// <summary>
        /// Generic busy message, used whenever no error code from AppData.ErrorCodes applies.
        /// </summary>
        private const string WEB_ERROR_INFO_TAG = "服务器繁忙，请稍候重试";

        //导入
        private const string API_IMPORT_ASYNC_CSYE_TAG = "stp/sbxx/csye/importsbcsye";

        //税种
        private const string API_GET_CSYE_SBXM_ASYNC_TAG = "stp/sbxx/csye/listsbcsyexm";
        /// <summary>
        /// Static, so the fetched tax items are shared by all instances and reused by
        /// GetSbcsyeXmAsync for the rest of the process.
        /// </summary>
        private static List<Szlb> szlb = null;

        /// <summary>
        /// Null until the first successful tax item fetch in the process.
        /// </summary>
        public static List<Szlb> Szlb
        {
            get { return szlb; }
        }

        //税务类别
        private const string API_GET_CSYE_SBLB_YE_ASYNC_TAG = "stp/sbxx/csye/listsbcsyeswlb";
        /// <summary>
        /// Replaced by each successful category response and exposed only through Swlb; this class
        /// never reads it back.
        /// </summary>
        private List<Swlb> swlb = null;

        public List<Swlb> Swlb
        {
            get { return swlb; }
        }

        //税务类别对应小税种
        private const string API_GET_CSYE_SWLB_YE_ASYNC_TAG = "stp/sbxx/csye/listsbcsyeswlbye";

        #region IHttpClientDelegate 成员
        /// <summary>
        /// paramId is used only by the import branch; a tag that matches no branch is ignored and
        /// nothing is raised.
        /// </summary>
        public void ReceiveResponse(string receivedData, string tagId, List<string> paramId)
        {
            if (tagId == IMPORT_ASYNC_CSYE_TAG)
            {
                Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + LOG_IMPORT_ASYNC_CSYE_TAG + receivedData);
                var res = JsonSerializer.Deserialize<JxfpResponse>(receivedData);
                // An answer needs success or a non-empty message, and a subscriber; otherwise the
                // response is treated as a failure.
                if (res != null && (res.success || !String.IsNullOrEmpty(res.message)) && this.ImportCompleted != null)
                {
                    // paramId carries the customer ID passed by ImportAsync; without it neither
                    // the local state nor ImportCompleted is updated.
                    if (paramId.Count > 0)
                    {
                        var customerID = paramId[0];
                        // The customer is looked up in the local store using the ID that
                        // ImportAsync passed through paramId.
                        var cust = Repositories.DALSQLiteFactory.Instance.CreateCustomerStorageInstance().GetCustomerByID(customerID);

                        if (cust != null)
                        {
                            // Persists the sync outcome on the local customer before raising
                            // ImportCompleted, so handlers read the updated state.
                            if (res.success)
                            {
                                // A reply that fails but has a message still reaches this branch,
                                // so the customer is marked as failed instead of WebErrorOccurred
                                // being raised.
                                cust.QcyeState = "已同步";
                                new CustomerInfoService().Update(cust);
                            }
                            else
                            {
                                cust.QcyeState = "同步失败";
                                new CustomerInfoService().Update(cust);
                            }
                        }

                        // Raised even when the customer was not found locally, in which case no
                        // state was saved.
                        this.ImportCompleted(this, new ServiceEventArgs<bool>(res.success));
                    }
                }
                else
                {
                    FailureResponse(res, tagId);
                }
            }
            else if (tagId == GET_CSYE_SBXM_ASYNC_TAG)
            {
                Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + LOG_GET_CSYE_SBXM_ASYNC_TAG + receivedData);
                var res = JsonSerializer.Deserialize<SzlbResponse>(receivedData);
                // Count >= 0 always holds, so an empty list is accepted and cached; the next
                // GetSbcsyeXmAsync then refetches because its cache check needs Count > 0.
                if (res != null && res.success && res.data != null && res.data.Count >= 0 && this.GetSbcsyeXmCompleted != null)
                {
                    // Writing the static cache means GetSbcsyeXmAsync on any instance now answers
                    // from memory.
                    szlb = res.data;
                    this.GetSbcsyeXmCompleted(this, new ServiceEventArgs<List<Szlb>>(res.data));
                }
                else
                {
                    FailureResponse(res, tagId);
                }
            }
            else if (tagId == GET_CSYE_SBLB_YE_ASYNC_TAG)
            {
                Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + LOG_GET_CSYE_SBLB_YE_ASYNC_TAG + receivedData);
                var res = JsonSerializer.Deserialize<SwlbResponse>(receivedData);
                // As with tax items, any non-null list, including an empty one, is accepted and
                // stored in swlb.
                if (res != null && res.success &&
                    res.data != null && res.data != null &&
                    res.data.Count >= 0 &&
                    this.GetSbcsyeswLbCompleted != null)
                {
                    swlb = res.data;
                    this.GetSbcsyeswLbCompleted(this, new ServiceEventArgs<List<Swlb>>(res.data));
                }
                else
                {
                    FailureResponse(res, tagId);
                }
            }
            else if (tagId == GET_CSYE_SWLB_YE_ASYNC_TAG)
            {
                Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + LOG_GET_CSYE_SWLB_YE_ASYNC_TAG + receivedData);
                var res = JsonSerializer.Deserialize<SwlbyeResponse>(receivedData);
                // Unlike the other lists, an empty balance list is treated as a failure.
                if (res != null && res.success && 
                    res.data != null && res.data != null && 
                    res.data.Count > 0 &&
                    this.GetSbcsyeswLbYeCompleted != null)
                {
                    for (int i = 0; i < res.data.Count; i++)
                    {
                        // Null rows are skipped here but stay in the list that is sorted and
                        // passed on.
                        if (res.data[i] != null)
                        {
                            // Normalises amounts to two decimals with group separators under the
                            // current culture, e.g. "1234.5" becomes "1,234.50"; empty or
                            // unparseable values become "0.00".
                            if (String.IsNullOrEmpty(res.data[i].je))
                            {
                                res.data[i].je = "0.00";
                            }
                            else
                            {
                                try
                                {
                                    res.data[i].je = String.Format("{0:N2}", Convert.ToDouble(res.data[i].je));
                                }
                                catch (Exception error)
                                {
                                    // A value that cannot be parsed is logged and zeroed for its
                                    // own row only; the loop carries on with the remaining rows.
                                    res.data[i].je = "0.00";
                                    Logger.WriteLog(LogLevel.Error, LOG_FORMAT_TAG + ",ReceiveResponse," + error.Message);
                                }
                            }
                        }
                    }

                    // swlbyes is the same list as res.data, so the Sort below reorders the
                    // deserialized response in place.
                    List<Swlbye> swlbyes = res.data;
                    // Orders rows by numeric hc ascending; a null row or an empty or non-numeric
                    // hc counts as 0, as a null hc does.
                    swlbyes.Sort(delegate(Swlbye x, Swlbye y)
                    {
                        int hcX, hcY;
                        int.TryParse(x == null ? null : x.hc, out hcX);
                        int.TryParse(y == null ? null : y.hc, out hcY);
                        // Numeric comparison: hc values "3" and "10" give 3 - 10 = -7, so "3"
                        // comes first, whereas ordering the strings would put "10" first.
                        // List.Sort is not stable, so rows with equal hc may not keep the server's
                        // order.
                        return hcX - hcY;
                    });
                    this.GetSbcsyeswLbYeCompleted(this, new ServiceEventArgs<List<Swlbye>>(swlbyes));
                }
                else
                {
                    FailureResponse(res, tagId);
                }
            }
        }

        /// <summary>
        /// Reached for unparseable replies, unsuccessful replies, data that fails a branch's check,
        /// and replies with no completion handler; when WebErrorOccurred has no handler, it neither
        /// logs nor raises anything.
        /// </summary>
        private void FailureResponse(ResponseBase res, string tagId)
        {
            if (this.WebErrorOccurred != null)
            {
                //错误类型由后台维护， App采用Code匹配提示消息
                string errorMsg = WEB_ERROR_INFO_TAG;
                if (res != null &&
                   !String.IsNullOrEmpty(res.errCode) &&
                   AppData.ErrorCodes.ContainsKey(res.errCode)
                   )
                {
                    errorMsg = AppData.ErrorCodes[res.errCode];
                }
                Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + tagId + errorMsg);
                this.WebErrorOccurred(this, new ServiceEventArgs<string>(errorMsg));
            }
        }

        /// <summary>
        /// Covers transport errors, before any response body is parsed. The exception text is
        /// logged, but subscribers always receive the generic message and the request is not
        /// retried.
        /// </summary>
        public void HandleFailureResponse(Exception error, string tagId)
        {
            Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + tagId + error.Message);

            if (this.WebErrorOccurred != null)
            {
                this.WebErrorOccurred(this, new ServiceEventArgs<string>(WEB_ERROR_INFO_TAG));
            }
        }
        #endregion

        /// <summary>
        /// Fails immediately with ImportCompleted(false) for a null or empty list, without
        /// contacting the server.
        /// </summary>
        public void ImportAsync(string customerID, List<Qcye> qcyes)
        {
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = IMPORT_ASYNC_CSYE_TAG;

            // The log string mirrors the form fields and is also passed to
            // CreateHttpClientForResponse together with them.
            var log = "khId=" + customerID + "&csyeList=";
            if (qcyes == null || qcyes.Count == 0)
            {
                if (ImportCompleted != null)
                {
                    ImportCompleted(this, new ServiceEventArgs<bool>(false));
                }
                return;
            }

            log += JsonSerializer.Serialize<List<Qcye>>(qcyes);

            var vars = new NameValueCollection();
            vars.Add("khId", customerID);
            // The list travels as one JSON string inside the csyeList form field, not as separate
            // fields.
            vars.Add("csyeList", JsonSerializer.Serialize<List<Qcye>>(qcyes));
            var uri = new Uri(AppData.BaseUrl + API_IMPORT_ASYNC_CSYE_TAG);
            // Passes the customer ID through as paramId so ReceiveResponse can update that
            // customer's state.
            httpClientManager.CreateHttpClientForResponse(uri, HttpClientOperation.UploadValueAsync, log, vars, new List<string> { customerID });
          
            Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + LOG_IMPORT_ASYNC_CSYE_TAG + "↑ " + log);
        }

        /// <summary>
        /// Unlike the other requests, this one uses a download operation with no form fields, and
        /// it goes to the network only when the shared cache is null or empty.
        /// </summary>
        public void GetSbcsyeXmAsync()
        {
            // Serves the cached list synchronously when present, so the completion event may fire
            // before this method returns.
            if (Szlb != null && Szlb.Count > 0)
            {
                if (this.GetSbcsyeXmCompleted != null)
                {
                    this.GetSbcsyeXmCompleted(this, new ServiceEventArgs<List<Szlb>>(Szlb));
                }
                return;
            }

            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = GET_CSYE_SBXM_ASYNC_TAG;

            var uri = new Uri(AppData.BaseUrl + API_GET_CSYE_SBXM_ASYNC_TAG);
            httpClientManager.CreateHttpClientForResponse(uri, HttpClientOperation.DownloadStringAsync);
        }

        /// <summary>
        /// szdm is sent as a form field; a successful reply replaces the swlb list on this
        /// instance.
        /// </summary>
        public void GetSbcsyeswLbAsync(string szdm)
        {
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = GET_CSYE_SBLB_YE_ASYNC_TAG;

            var log = "szdm=" + szdm;
            var vars = new NameValueCollection();
            vars.Add("szdm", szdm);
            var uri = new Uri(AppData.BaseUrl + API_GET_CSYE_SBLB_YE_ASYNC_TAG);
            httpClientManager.CreateHttpClientForResponse(uri, HttpClientOperation.UploadValueAsync, log, vars);
        }

        /// <summary>
        /// Before GetSbcsyeswLbYeCompleted is raised, the reply's amounts are formatted and its
        /// rows sorted by hc in ReceiveResponse.
        /// </summary>
        public void GetSbcsyeswLbYeAsync(string customerID, string swlbId)
        {
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = GET_CSYE_SWLB_YE_ASYNC_TAG;

            // kjQj is taken from AppData.TaxDate at call time, not from a parameter.
            var log = "khId=" + customerID + "&swlbId=" + swlbId + "&kjQj=" + AppData.TaxDate;
            var vars = new NameValueCollection();
            vars.Add("khId", customerID);
            vars.Add("swlbId", swlbId);
            vars.Add("kjQj", AppData.TaxDate);
            var uri = new Uri(AppData.BaseUrl + API_GET_CSYE_SWLB_YE_ASYNC_TAG);
            httpClientManager.CreateHttpClientForResponse(uri, HttpClientOperation.UploadValueAsync, log, vars);
        }
    }
}
