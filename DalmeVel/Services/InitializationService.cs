/*
 * Wraps a set of server endpoints behind fire-and-forget request methods and typed completion
 * events. Each request method creates a fresh HttpClientManager, makes this object its delegate,
 * stamps a TagId, builds the same parameters both as a logged string and as a NameValueCollection,
 * and starts an UploadValueAsync call against AppData.BaseUrl plus an endpoint path. Replies
 * arrive in ReceiveResponse, which picks a branch by comparing the tag with the dispatch
 * constants, deserializes the reply and raises the matching event, or falls back to
 * FailureResponse, which raises WebErrorOccurred. The static SapGlaccts, Customers and
 * CustomersCount are shared by every instance, and the customer reply also writes each customer
 * into local SQLite storage.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using DalmeVel.Communication;
using DalmeVel.Models;
using DalmeVel.Services.Models;
using DalmeVel.Utilities;
using Repositories;
using ResponseBase = DalmeVel.Services.Models.ResponseBase;

#endregion

namespace DalmeVel.Services
{
    /// <summary>
    ///     初始化服务
    /// </summary>
    public class InitializationService : ContextBoundObject, IHttpClientDelegate
    {
        #region Fields

        /// <summary>
        /// Each request kind has up to three constants: a log label, a dispatch tag that is set as
        /// the manager's TagId and matched in ReceiveResponse, and an endpoint path relative to
        /// AppData.BaseUrl.
        /// </summary>
        private const string LOG_GET_KMYE_ASYNC_TAG = "GetKmyeAsync";
        private const string GET_KMYE_ASYNC_TAG = "checkkmye";
        private const string API_GET_KMYE_ASYNC_TAG = "sap/ztkm/kjkm/checkkmye";
        private const string LOG_GET_CURRENCYACCOUNTS_ASYNC_TAG = "SyncCurrencyAccountsAsync";
        private const string GET_CURRENCYACCOUNTS_ASYNC_TAG = "listbblbbyztztxxid";
        private const string API_GET_CURRENCYACCOUNTS_ASYNC_TAG = "sap/ztjc/bbhl/listbblbbyztztxxid";
        /// <summary>
        /// Prefix for every log line written by this class, so every entry starts with the
        /// namespace and class name before the per-call label and payload.
        /// </summary>
        private const string LOG_FORMAT_TAG = "DalmeVel.Services,InitializationService,";
        /// <summary>
        /// Log labels only; they are concatenated with LOG_FORMAT_TAG and either the outgoing
        /// parameter string or the raw reply text, and never affect routing.
        /// </summary>
        private const string LOG_SYNC_CUSTOMER_ASYNC_TAG = " SyncCustomerAsync sdp/khxx/khgl/querlistbyztzjnameorcode ";
        private const string LOG_SEARCH_ACCT_ASYNC_TAG = " SearchAcctAync + sap/ztkm/kjkm/export ";
        private const string LOG_EXPORT_GLCUST_ASYNC_TAG = " SearchGLCustAnyc + sap/ztjc/wldw/exportwldw ";
        private const string LOG_IMPORT_GLCUST_ASYNC_TAG = " ImportGLCustAnyc +  sap/ztjc/wldw/importwldw ";
        private const string LOG_SEARCH_ZTINFO_ASYNC_TAG = " SearchGetZTInfo + sap/ztxx/ztgl/findbykhid ";
        private const string LOG_TYYWCZ_INITIAL_ASYNC_TAG = "GetYwczInfo + /tyywcz";
        private const string LOG_IMPORT_KMYE_ASYNC_TAG = " ImportKmyeAnyc + sap/ztye/kmye/importkmye ";
        private const string LOG_IMPORT_WLDWYE_ASYNC_TAG = " ImportWldwyeAnyc +  sap/ztye/kmye/importwldwye ";
        private const string LOG_IMPORT_PZXX_ASYNC_TAG = " ImportPzxxAnyc +  sap/pzxx/pzgl/import ";
        private const string LOG_INSERT_KJKM_ASYNC_TAG = " InsertKjkm +  sap/ztkm/kjkm/insert ";
        private const string LOG_MULTI_INSERT_KJKM_ASYNC_TAG = " MultiInsertKjkms +  sap/ztkm/kjkm/import ";
        private const string LOG_CHECK_PZXX_ASYNC_TAG = " Checkout sap/pzxx/qmcl/jzcl ";
        private const string LOG_IMPORT_PJXX_ASYNC_TAG = " AsyncImportPjxx sap/pjxx/pjgl/import ";

        /// <summary>
        /// Dispatch tags: ReceiveResponse compares the incoming tagId to these with ordinal string
        /// equality. The values are all distinct, and must stay distinct, or one reply would be
        /// routed to another branch. A tag that matches none of them is ignored without any event.
        /// </summary>
        private const string SYNC_CUSTOMER_ASYNC_TAG = "querlistbyztzjnameorcode";
        private const string EXPORT_ACCT_ASYNC_TAG = "export";
        private const string EXPORT_GLCUST_ASYNC_TAG = "exportwldw";
        private const string IMPORT_GLCUST_ASYNC_TAG = "ImportWldw";
        private const string SEARCH_ZTINFO_ASYNC_TAG = "SearchGetZTInfo";
        private const string TYYWCZ_INITIAL_ASYNC_TAG = "GetYwczInfo";
        private const string IMPORT_KMYE_ASYNC_TAG = "ImportKmyeAsnyc";
        private const string IMPORT_WLDWYE_ASYNC_TAG = "ImportWldwyeAsnyc";
        private const string IMPORT_PZXX_ASYNC_TAG = "ImportPzxxAnyc";
        private const string INSERT_KJKM_ASYNC_TAG = "InsertKjkm";
        private const string MULTI_INSERT_KJKM_ASYNC_TAG = "MultiInsertKjkms";
        private const string CHECK_PZXX_ASYNC_TAG = "Checkout";
        private const string IMPORT_PJXX_ASYNC_TAG = "ImportPjxx";

        /// <summary>
        /// Fallback user-facing message, sent through WebErrorOccurred whenever a failed reply
        /// carries no errCode that AppData.ErrorCodes can translate, and for every exception passed
        /// to HandleFailureResponse.
        /// </summary>
        private const string WEB_ERROR_INFO_TAG = "服务器繁忙，请稍候重试";


        /// <summary>
        /// Endpoint paths have no leading slash and are appended directly to AppData.BaseUrl, so
        /// BaseUrl has to end with the separator for the resulting Uri to point at the intended
        /// path. API_SEARCH_ZTINFO_ASYNC_TAG is also reused by GetYwczInfo and by the batched-reply
        /// parsing in ReceiveResponse.
        /// </summary>
        private const string API_SYNC_CUSTOMER_ASYNC_TAG = "sdp/khxx/khgl/querlistbyztzjnameorcode";
        private const string API_SEARCH_KJKM_ASYNC_TAG = "sap/ztkm/kjkm/export";
        private const string API_EXPORT_WLDWXX_ASYNC_TAG = "sap/ztjc/wldw/exportwldw";
        private const string API_IMPORT_WLDWXX_ASYNC_TAG = "sap/ztjc/wldw/importwldw";
        private const string API_SEARCH_ZTINFO_ASYNC_TAG = "sap/ztxx/ztgl/findbykhid";
        private const string API_TYYWCZ_INITIAL_ASYNC_TAG = "tyywcz";
        private const string API_IMPORT_KMYE_ASYNC_TAG = "sap/ztye/kmye/importkmye";
        private const string API_IMPORT_WLDWYE_ASYNC_TAG = "sap/ztye/kmye/importwldwye";
        private const string API_IMPORT_PZXX_ASYNC_TAG = "sap/pzxx/pzgl/import";
        private const string API_INSERT_KJKM_ASYNC_TAG = "sap/ztkm/kjkm/insert";
        private const string API_MULTI_INSERT_KJKM_ASYNC_TAG = "sap/ztkm/kjkm/import";
        private const string API_CHECK_PZXX_ASYNC_TAG = "sap/pzxx/qmcl/jzcl";
        private const string API_IMPORT_PJXX_ASYNC_TAG = "sap/pjxx/pjgl/import";


        /// <summary>
        ///     科目信息缓存。
        /// </summary>
        public static List<SAPKmxx> SapGlaccts = new List<SAPKmxx>();

        /// <summary>
        ///     客户缓存
        /// </summary>
        public static List<Customer> Customers = new List<Customer>();

        /// <summary>
        ///     客户个数
        /// </summary>
        public static int CustomersCount;


        #endregion

        #region Events

        /// <summary>
        /// Raised only from the checkkmye branch of ReceiveResponse, carrying true when the
        /// server's data.Msg equals the exact balance text and false for any other non-empty Msg.
        /// </summary>
        public event EventHandler<ServiceEventArgs<bool>> GetKmyeAsyncCompeleted;

        /// <summary>
        /// 校验科目余额
        /// </summary>
        /// <param name="ztZtxxId">账通途Id</param>
        /// <param name="kmId">科目Id</param>
        /// <returns>操作的执行</returns>
        public void GetKmyeAsync(string ztZtxxId, string kmId)
        {
            // Empties the shared customer cache as the first step, as GetCurrencyAccountsAsync and
            // both SyncCustomerAsync overloads also do; only a successful customer reply fills it
            // again.
            Customers.Clear();
            // A new manager per call; setting TagId before the request starts is what lets
            // ReceiveResponse tell this reply apart from the replies of other calls sharing the
            // same delegate.
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = GET_KMYE_ASYNC_TAG;
            // The string form is built only for the call's string argument and the debug log; with
            // ztZtxxId "A" and kmId "B" it reads "&ztId=A&kmId=B". The collection below carries
            // the same two pairs.
            string param = "&ztId=" + ztZtxxId + "&kmId=" + kmId;

            var paramCollection = new NameValueCollection();
            paramCollection.Add("ztId", ztZtxxId);
            paramCollection.Add("kmId", kmId);

            // With the endpoint constant this resolves to AppData.BaseUrl followed by
            // "sap/ztkm/kjkm/checkkmye".
            Uri transactionUri = new Uri(AppData.BaseUrl + API_GET_KMYE_ASYNC_TAG);
            httpClientManager.CreateHttpClientForResponse(transactionUri,
                                                          HttpClientOperation.UploadValueAsync,
                                                          param,
                                                          paramCollection, 
                                                          null,
                                                         true);
            // The log line is written after the request has been started, using the same parameter
            // string that was passed to the manager.
            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_GET_KMYE_ASYNC_TAG + param);
        }

        /// <summary>
        /// Raised from the currency branch with the whole deserialized WlhsBbResponse, so
        /// subscribers read its own success and data fields.
        /// </summary>
        public event EventHandler<ServiceEventArgs<WlhsBbResponse>> GetCurrencyAccountsCompeleted;

        /// <summary>
        /// 获取币别信息
        /// </summary>
        /// <param name="ztZtxxId">账通途Id</param>
        /// <param name="isNative">本位币标识</param>
        /// <param name="keyWord">关键字</param>
        /// <returns>操作的执行</returns>
        public void GetCurrencyAccountsAsync(string ztZtxxId, string isNative, string keyWord)
        {
            // Clears the shared customer cache even though this request concerns currency
            // accounts.
            Customers.Clear();
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = GET_CURRENCYACCOUNTS_ASYNC_TAG;
            // Three pairs, for example ztZtxxId "A", isNative "1", keyWord "" gives
            // "&ztZtxxId=A&isNative=1&keyWord=".
            string param = "&ztZtxxId=" + ztZtxxId + "&isNative=" + isNative + "&keyWord=" + keyWord;

            var paramCollection = new NameValueCollection();
            paramCollection.Add("ztZtxxId", ztZtxxId);
            paramCollection.Add("isNative", isNative);
            paramCollection.Add("keyWord", keyWord);

            // Posts to "sap/ztjc/bbhl/listbblbbyztztxxid" under AppData.BaseUrl; the reply comes
            // back tagged listbblbbyztztxxid.
            Uri transactionUri = new Uri(AppData.BaseUrl + API_GET_CURRENCYACCOUNTS_ASYNC_TAG);
            httpClientManager.CreateHttpClientForResponse(transactionUri,
                                                          HttpClientOperation.UploadValueAsync,
                                                          param,
                                                          paramCollection,
                                                          null,
                                                         true);
            // Logged under the currency log label with the same parameter string sent above.
            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_GET_CURRENCYACCOUNTS_ASYNC_TAG + param);
        }

        /// <summary>
        ///     定义网络错误
        /// </summary>
        public event EventHandler<ServiceEventArgs<string>> WebErrorOccurred;

        /// <summary>
        ///     客户获取成功
        /// </summary>
        public event EventHandler<ServiceEventArgs<List<Customer>>> SyncCustomerCompleted;

        /// <summary>
        ///     科目检索成功
        /// </summary>
        public event EventHandler<ServiceEventArgs<List<SAPKmxx>>> SearchGLAcctComplete;

        /// <summary>
        ///     往来单位检索成功
        /// </summary>
        public event EventHandler<ServiceEventArgs<List<SAPWldw>>> SearchGLCustComplete;

        /// <summary>
        ///     导入科目往来单位成功
        /// </summary>
        public event EventHandler<ServiceEventArgs<bool>> ImportGLCustComplete;

        /// <summary>
        ///     科目余额更新成功
        /// </summary>
        public event EventHandler<ServiceEventArgs<Tuple<bool, string>>> ImportKmyeComplete;

        /// <summary>
        ///     往来单位余额更新成功
        /// </summary>
        public event EventHandler<ServiceEventArgs<bool>> ImportWldwyeComplete;

        /// <summary>
        ///     凭证信息导入成功
        /// </summary>
        public event EventHandler<ServiceEventArgs<PzImportResponse>> ImportPzxxComplete;

        /// <summary>
        ///     新增科目成功
        /// </summary>
        public event EventHandler<ServiceEventArgs<ResponseBase>> InsertKjkmComplete;

        /// <summary>
        ///     批量新增科目成功
        /// </summary>
        public event EventHandler<ServiceEventArgs<ResponseBase>> MultiInsertKjkmComplete;

        /// <summary>
        ///     账通途信息
        /// </summary>
        public event EventHandler<ServiceEventArgs<Ztinfo>> SearchGetZtInfoComplete;

        /// <summary>
        ///     获取账通途信息列表
        /// </summary>
        public event EventHandler<ServiceEventArgs<List<Ztinfo>>> GetYwczInfoCompltete;

        /// <summary>
        ///     结账处理完成
        /// </summary>
        public event EventHandler<ServiceEventArgs<CheckOutResponse>> CheckOutCompeleted;

        /// <summary>
        /// 导入配件信息
        /// </summary>
        public event EventHandler<ServiceEventArgs<ResponseBase>> ImportPjxxCompeleted;

        #endregion

        #region IHttpClientDelegate Members

        /// <summary>
        /// 接受响应
        /// </summary>
        /// <param name="receivedData"></param>
        public void ReceiveResponse(string receivedData, string tagId, List<string> paramId)
        {
            #region 客户
	    // Customer branch. Success needs a parsed reply, success true, a non-null data and list,
	    // and at least one SyncCustomerCompleted subscriber. Without a subscriber, even a good
	    // reply goes to FailureResponse and nothing is written to local storage or the cache.
	    if (tagId == SYNC_CUSTOMER_ASYNC_TAG)
	    {
		// Deserialize is an extension on the reply text; a reply that cannot be parsed is expected
		// to yield null, which sends control to the else branch.
		SyncCustomerResponse response = receivedData.Deserialize<SyncCustomerResponse>();
		if (response != null && response.success && 
		  response.data != null &&
		  response.data.list != null &&
		  SyncCustomerCompleted != null)
		{
		    // Each server customer is merged with local storage one by one before the event fires,
		    // so subscribers see the list after the local state flags have been copied onto it.
		    foreach (var item in response.data.list)
		    {
			// A storage instance is obtained per item from the SQLite factory, and the lookup is
			// by the server id.
			var storage = Repositories.DALSQLiteFactory.Instance.CreateCustomerStorageInstance ();
			var localData = storage.GetCustomerByID (item.id);
			if (localData == null)
			{
			    // An id that is not stored locally is inserted as received from the server.
			    new CustomerInfoService().Create (item);
			}
			else
			{
			    // For a known customer, the six locally kept state flags are copied onto the
			    // server item, so the list that is cached and raised keeps local progress instead
			    // of whatever the server sent for those fields.
			    item.IsApplyByNetwork = localData.IsApplyByNetwork;
			    item.KhxxState = localData.KhxxState;
			    item.QcyeState = localData.QcyeState;
			    item.JxfpState = localData.JxfpState;
			    item.XxfpState = localData.XxfpState;
			    item.SbState = localData.SbState;
			    // Only the name flows from server to local record; all other stored fields of
			    // localData are written back unchanged by the Update below.
			    localData.name = item.name;

			    new CustomerInfoService().Update (localData);
			}
		    }

		    // Replaces the shared cache with this page's list, the same objects that now carry the
		    // merged local flags.
		    Customers = response.data.list;
		    // CustomersCount takes the server's total, which can differ from Customers.Count when
		    // the list is one page of a larger set.
		    CustomersCount = response.data.total;
		    SyncCustomerCompleted(this, new ServiceEventArgs<List<Customer>>(response.data.list));
		}
		else
		{
		    // Failure path: the raw reply is logged before FailureResponse turns any errCode into
		    // a message.
		    Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_SYNC_CUSTOMER_ASYNC_TAG + receivedData);
		    FailureResponse(response, tagId);
		}
	    }
            #endregion

            #region 余额查询
            else if (tagId == EXPORT_ACCT_ASYNC_TAG)
            {
                // Account export branch. An empty data list counts as failure, so the cache is
                // left as it was and WebErrorOccurred is raised instead.
                var response = receivedData.Deserialize<KmxxResponse>();
                if (response != null && response.success && response.data != null && response.data.Count > 0)
                {
                    foreach (var item in response.data)
                    {

                        // Rewrites the direction code in place: "1" becomes "借" and any other
                        // value, including null, becomes "贷". InsertKjkm and MultiInsertKjkms
                        // reverse this, so a server "0" becomes "贷" here and goes back as "0".
                        if (item.yeFx == "1")
                        {
                            item.yeFx = "借";
                        }
                        else
                        {
                            item.yeFx = "贷";
                        }
                    }
                    // The cached list holds the rewritten text values, not the server codes.
                    SapGlaccts = response.data;
                    // The cache is updated even with no handler subscribed.
                    if (SearchGLAcctComplete != null)
                    {
                        SearchGLAcctComplete(this, new ServiceEventArgs<List<SAPKmxx>>(SapGlaccts));
                    }
                }
                else
                {
                    Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_SEARCH_ACCT_ASYNC_TAG + receivedData);
                    FailureResponse(response, tagId);
                }
            }
            #endregion

            #region 往来单位

            else if (tagId == EXPORT_GLCUST_ASYNC_TAG)
            {
                // Counterparty export branch. An empty list or a missing subscriber both lead to
                // FailureResponse, and nothing is cached.
                var response = receivedData.Deserialize<WldwResponse>();
                if (response != null && response.success && response.data != null &&
                    response.data.Count > 0 && SearchGLCustComplete != null)
                {
                    SearchGLCustComplete(this, new ServiceEventArgs<List<SAPWldw>>(response.data));
                }
                else
                {
                    Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_EXPORT_GLCUST_ASYNC_TAG + receivedData);
                    FailureResponse(response, tagId);
                }
            }

            else if (tagId == IMPORT_GLCUST_ASYNC_TAG)
            {
                // This branch logs the raw reply before parsing, so every import reply is logged
                // whether it succeeds or not.
                Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_IMPORT_GLCUST_ASYNC_TAG + receivedData);
                var response = receivedData.Deserialize<ResponseBase>();
                // The event fires only when success is true, so the bool it carries is always
                // true; every other outcome reaches subscribers through WebErrorOccurred.
                if (response != null && response.success && ImportGLCustComplete != null)
                {
                    ImportGLCustComplete(this, new ServiceEventArgs<bool>(response.success));
                }
                else
                {
                    FailureResponse(response, tagId);
                }
            }
            #endregion

            #region 账通途获取和余额导入

            else if (tagId == SEARCH_ZTINFO_ASYNC_TAG)
            {
                // Needs success and data; on success the Ztinfo helper rewrites the data fields in
                // place and that same object is raised.
                var response = receivedData.Deserialize<ZtInfoResponse>();
                if (response != null && response.success && response.data != null && SearchGetZtInfoComplete != null)
                {
                    var ztInfo = Ztinfo(response);
                    SearchGetZtInfoComplete(this, new ServiceEventArgs<Ztinfo>(ztInfo));
                }
                else
                {
                    Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_SEARCH_ZTINFO_ASYNC_TAG + receivedData);
                    // On failure this branch raises the same completion event with null instead of
                    // going through FailureResponse, so subscribers of SearchGetZtInfoComplete
                    // must handle a null value and WebErrorOccurred is not raised.
                    if (SearchGetZtInfoComplete != null)
                    {
                        SearchGetZtInfoComplete(this, new ServiceEventArgs<Ztinfo>(null));
                    }
                }
            }
            else if (tagId == TYYWCZ_INITIAL_ASYNC_TAG)
            {
                // Batched reply for GetYwczInfo. The reply is read as a generic dictionary rather
                // than a typed response, because it holds one nested result per item sent.
                var result = new List<Ztinfo>();

                var jsonDic =
                JsonSerializer.ToDictionary(receivedData);
                // A null dictionary or a missing subscriber skips parsing entirely and goes to the
                // WebErrorOccurred path below.
                if (jsonDic != null && GetYwczInfoCompltete != null)
                {
                    foreach (KeyValuePair<string, object> keyValuePair in jsonDic)
                    {
                        // Keys are matched with Contains, so any top-level key that includes
                        // "data" is treated as the result container. Its value is cast to
                        // Dictionary<string, object>, and the cast throws InvalidCastException if
                        // that value has another shape.
                        if (keyValuePair.Key.Contains("data"))
                        {
                            var dicInfo = (Dictionary<string, object>)keyValuePair.Value;
                            foreach (KeyValuePair<string, object> param in dicInfo)
                            {
                                // GetYwczInfo sets each item's url to this path, and entries are
                                // picked by keys containing it. Each nested value is turned back
                                // into JSON and deserialized as a normal ZtInfoResponse so the
                                // same Ztinfo helper can be used.
                                if (param.Key.Contains(API_SEARCH_ZTINFO_ASYNC_TAG))
                                {
                                    //取得信息
                                    var ztInfoResponse =
                                        JsonSerializer.SerializeDic((Dictionary<string, object>)param.Value).Deserialize<ZtInfoResponse>();


                                    // Entries that fail to parse, report success false, or have no
                                    // data are skipped, so result can be shorter than the list
                                    // sent, or empty.
                                    if (ztInfoResponse != null && ztInfoResponse.success && ztInfoResponse.data != null)
                                    {
                                        var ztInfo = Ztinfo(ztInfoResponse);
                                        result.Add(ztInfo);
                                    }
                                }
                            }

                        }
                    }

                    // Raised even when result is empty, so an empty list means no entry succeeded
                    // rather than a transport error.
                    GetYwczInfoCompltete(this, new ServiceEventArgs<List<Ztinfo>>(result));
                }
                else
                {
                    // The generic message is sent directly here, so no errCode lookup is done for
                    // this request kind.
                    Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_TYYWCZ_INITIAL_ASYNC_TAG + receivedData);
                    if (WebErrorOccurred != null)
                    {
                        Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + tagId + WEB_ERROR_INFO_TAG);
                        WebErrorOccurred(this, new ServiceEventArgs<string>(WEB_ERROR_INFO_TAG));
                    }
                }
            }

            else if (tagId == IMPORT_KMYE_ASYNC_TAG)
            {
                // Import replies are logged raw before parsing. Success here means only a
                // non-empty message, not success true, so a server-side rejection that carries a
                // message reaches subscribers as (false, message).
                Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_IMPORT_KMYE_ASYNC_TAG + receivedData);
                var response = receivedData.Deserialize<ResponseBase>();
                if (response != null && !string.IsNullOrEmpty(response.message) && ImportKmyeComplete != null)
                {
                    ImportKmyeComplete(this, new ServiceEventArgs<Tuple<bool, string>>(Tuple.Create(response.success, response.message)));
                }
                else
                {
                    FailureResponse(response, tagId);
                }
            }

            else if (tagId == IMPORT_WLDWYE_ASYNC_TAG)
            {
                // Same rule as the kmye import: a non-empty message is enough, and the bool passed
                // on is the server's success flag, which can be false.
                Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_IMPORT_WLDWYE_ASYNC_TAG + receivedData);
                var response = receivedData.Deserialize<ResponseBase>();
                if (response != null && !string.IsNullOrEmpty(response.message) && ImportWldwyeComplete != null)
                {
                    ImportWldwyeComplete(this, new ServiceEventArgs<bool>(response.success));
                }
                else
                {
                    FailureResponse(response, tagId);
                }
            }

            else if (tagId == IMPORT_PZXX_ASYNC_TAG)
            {
                // The whole PzImportResponse goes to subscribers whenever it has a message, so
                // they must check its success themselves.
                Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_IMPORT_PZXX_ASYNC_TAG + receivedData);
                var response = receivedData.Deserialize<PzImportResponse>();
                if (response != null && !string.IsNullOrEmpty(response.message) && ImportPzxxComplete != null)
                {
                    ImportPzxxComplete(this, new ServiceEventArgs<PzImportResponse>(response));
                }
                else
                {
                    FailureResponse(response, tagId);
                }
            }
            #endregion

            #region 科目新增
            else if (tagId == INSERT_KJKM_ASYNC_TAG)
            {
                // A non-empty message and a subscriber are enough to raise InsertKjkmComplete; the
                // response is passed through unchanged for the subscriber to read success.
                var response = receivedData.Deserialize<ResponseBase>();
                if (response != null && !string.IsNullOrEmpty(response.message) && InsertKjkmComplete != null)
                {
                    InsertKjkmComplete(this, new ServiceEventArgs<ResponseBase>(response));
                }
                else
                {
                    Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_INSERT_KJKM_ASYNC_TAG + receivedData);
                    FailureResponse(response, tagId);
                }
            }

            else if (tagId == MULTI_INSERT_KJKM_ASYNC_TAG)
            {
                // Same handling as the single insert, raising MultiInsertKjkmComplete with the
                // unchanged response.
                var response = receivedData.Deserialize<ResponseBase>();
                if (response != null && !string.IsNullOrEmpty(response.message) && MultiInsertKjkmComplete != null)
                {
                    MultiInsertKjkmComplete(this, new ServiceEventArgs<ResponseBase>(response));
                }
                else
                {
                    Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_INSERT_KJKM_ASYNC_TAG + receivedData);
                    FailureResponse(response, tagId);
                }
            }
            #endregion

            #region 凭证审核
            else if (tagId == CHECK_PZXX_ASYNC_TAG)
            {
                // Checkout replies are passed on whole whenever they carry a message, including
                // server-reported failures.
                var response = receivedData.Deserialize<CheckOutResponse>();
                if (response != null && !string.IsNullOrEmpty(response.message) && CheckOutCompeleted != null)
                {
                    CheckOutCompeleted(this, new ServiceEventArgs<CheckOutResponse>(response));
                }
                else
                {
                    Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_CHECK_PZXX_ASYNC_TAG + receivedData);
                    FailureResponse(response, tagId);
                }
            }

	    else if(tagId == IMPORT_PJXX_ASYNC_TAG)
	    {
		// Pjxx import replies follow the message rule: raised with the full ResponseBase when
		// message is non-empty and a subscriber exists.
		var response = receivedData.Deserialize<ResponseBase>();
		if(response != null && !string.IsNullOrEmpty(response.message) && ImportPjxxCompeleted != null)
		{
		    ImportPjxxCompeleted(this, new ServiceEventArgs<ResponseBase>(response));
		}
		else
		{
		    Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_IMPORT_PJXX_ASYNC_TAG + receivedData);
		    FailureResponse(response, tagId);
		}
	    }
            #endregion

            else if (tagId == GET_CURRENCYACCOUNTS_ASYNC_TAG)
            {
                // Currency account replies are also gated only on a non-empty message and a
                // subscriber, not on success.
                var response = receivedData.Deserialize<WlhsBbResponse>();

                if (response != null && !string.IsNullOrEmpty(response.message)
                    && GetCurrencyAccountsCompeleted != null)
                {
                    GetCurrencyAccountsCompeleted(this, new ServiceEventArgs<WlhsBbResponse>(response)); ;
                }
                else
                {
                    Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_GET_CURRENCYACCOUNTS_ASYNC_TAG + receivedData);
                    FailureResponse(response, tagId);
                }
            }
            else if(tagId==GET_KMYE_ASYNC_TAG)
            {
                // Needs a message, a subscriber, a data object and a non-empty data.Msg; missing
                // any of these goes to FailureResponse.
                var response = receivedData.Deserialize<KmCsYeResponse>();

                if (response != null && !string.IsNullOrEmpty(response.message)
                    && GetKmyeAsyncCompeleted != null && response.data != null 
                    && !string.IsNullOrEmpty(response.data.Msg))
                {
                    // The comparison is exact and ordinal, so any other non-empty Msg, including
                    // the same text with added spaces, yields false.
                    if (response.data.Msg == "科目有余额")
                    {
                        //存在余额是true
                        GetKmyeAsyncCompeleted(this, new ServiceEventArgs<bool>(true));
                    }
                    else
                    {
                        //不存在余额是false
                        GetKmyeAsyncCompeleted(this, new ServiceEventArgs<bool>(false));
                    }
                   
                }
                else
                {
                    Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_GET_KMYE_ASYNC_TAG + receivedData);
                    FailureResponse(response, tagId);
                }
            }


        }

        #endregion IHttpClientDelegate Members

        #region BaseServices Members

        #region Communicative Methods

        #region response callback

        /// <summary>
        ///     响应错误
        /// </summary>
        /// <param name="res">响应正文</param>
        private void FailureResponse(ResponseBase res, string tagId)
        {
            // With no WebErrorOccurred subscriber this does nothing, not even logging; the
            // branches that call it have usually logged the raw reply already.
            if (WebErrorOccurred != null)
            {
                var errorMsg = WEB_ERROR_INFO_TAG;

                // An errCode is translated only when it is non-empty and present in
                // AppData.ErrorCodes; a null response, an empty code or an unknown code keeps the
                // generic message.
                if (res != null && !string.IsNullOrEmpty(res.errCode) && AppData.ErrorCodes.ContainsKey(res.errCode))
                {
                    errorMsg = AppData.ErrorCodes[res.errCode];
                }

                Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + tagId + errorMsg);
                WebErrorOccurred(this, new ServiceEventArgs<string>(errorMsg));
            }
        }

        /// <summary>
        /// Exception path: always logs the tag and error.Message, so error must not be null, then
        /// raises the generic message whatever the exception was.
        /// </summary>
        public void HandleFailureResponse(Exception error, string tagId)
        {
            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + tagId + error.Message);
            if (WebErrorOccurred != null)
            {
                WebErrorOccurred(this, new ServiceEventArgs<string>(WEB_ERROR_INFO_TAG));
            }
        }
        #endregion
        #endregion

        #region Client Asynchronous Operation 客户管理
        /// <summary>
        ///     同步客户信息
        /// </summary>
        /// <param name="pageIndex">第几页， 从1开始</param>
        /// <param name="pageSize">每页的数据条数</param>
        /// <returns>操作的执行</returns>
        public void SyncCustomerAsync(int pageIndex, int pageSize)
        {
            // The two overloads send to the same endpoint with the same tag, so their replies
            // cannot be told apart; whichever reply arrives last sets the shared cache.
            Customers.Clear();
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = SYNC_CUSTOMER_ASYNC_TAG;
            // With pageIndex 1 and pageSize 20 the logged string is "&pageIndex=1&pageSize=20".
            string param = "&pageIndex=" + pageIndex + "&pageSize=" + pageSize;

            var paramCollection = new NameValueCollection();
            paramCollection.Add("pageIndex", pageIndex.ToString());
            paramCollection.Add("pageSize", pageSize.ToString());

            Uri transactionUri = new Uri (AppData.BaseUrl + API_SYNC_CUSTOMER_ASYNC_TAG);
	    httpClientManager.CreateHttpClientForResponse (transactionUri, HttpClientOperation.UploadValueAsync,
							  param, paramCollection, null,
					     	      true);

            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_SYNC_CUSTOMER_ASYNC_TAG + param);
        }

        /// <summary>
        /// Adds a nameOrCode filter to the paged customer query; the reply goes through the same
        /// merge with local storage as the unfiltered query.
        /// </summary>
        public void SyncCustomerAsync(int pageIndex, int pageSize, string nameOrCode)
        {
            Customers.Clear();
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = SYNC_CUSTOMER_ASYNC_TAG;
            // With pageIndex 1, pageSize 20 and nameOrCode "x" the logged string is
            // "&pageIndex=1&pageSize=20&nameOrCode=x".
            string param = "&pageIndex=" + pageIndex + "&pageSize=" + pageSize + "&nameOrCode=" + nameOrCode;

            var paramCollection = new NameValueCollection();
            paramCollection.Add("pageIndex", pageIndex.ToString());
            paramCollection.Add("pageSize", pageSize.ToString());
	    paramCollection.Add ("nameOrCode", nameOrCode);

            Uri transactionUri = new Uri(AppData.BaseUrl + API_SYNC_CUSTOMER_ASYNC_TAG);
            httpClientManager.CreateHttpClientForResponse(transactionUri, HttpClientOperation.UploadValueAsync,
                                                          param, paramCollection, null,
                                                         true);

            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_SYNC_CUSTOMER_ASYNC_TAG + param);
        }
        #endregion

        #region Account Asynchronous Operation 余额查询

        /// <summary>
        ///     检索会计科目
        /// </summary>
        /// <param name="customerId">用户ID</param>
        /// <returns>操作的执行</returns>
        public void SearchAcctAync(string customerId)
        {
            // Does not clear any cache; SapGlaccts is replaced only when the export reply is
            // non-empty and valid.
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = EXPORT_ACCT_ASYNC_TAG;
            // From here on the parameter strings have no leading "&", unlike the methods above;
            // the string only feeds the string argument and the log.
            string param = "khId=" + customerId;

            var paramCollection = new NameValueCollection();
            paramCollection.Add("khId", customerId);

            Uri transactionUri = new Uri(AppData.BaseUrl + API_SEARCH_KJKM_ASYNC_TAG);
            httpClientManager.CreateHttpClientForResponse(transactionUri, HttpClientOperation.UploadValueAsync, param,
                                                          paramCollection, null,
                                                          true);

            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_SEARCH_ACCT_ASYNC_TAG + param);
        }

        /// <summary>
        /// Counterparty export for one customer; the reply is raised through SearchGLCustComplete
        /// and is not cached.
        /// </summary>
        public void SearchGLCustAnyc(string customerId)
        {
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = EXPORT_GLCUST_ASYNC_TAG;
            string param = "khId=" + customerId;

            var paramCollection = new NameValueCollection();
            paramCollection.Add("khId", customerId);

            Uri transactionUri = new Uri(AppData.BaseUrl + API_EXPORT_WLDWXX_ASYNC_TAG);
            httpClientManager.CreateHttpClientForResponse(transactionUri, HttpClientOperation.UploadValueAsync, param,
                                                          paramCollection, null,
                                                         true);

            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_EXPORT_GLCUST_ASYNC_TAG + param);
        }

        /// <summary>
        /// czdm is sent as its decimal text, and the reply only reports success through
        /// ImportGLCustComplete.
        /// </summary>
        public void ImportGLCustAnyc(string customerId, List<SAPWldw> wldw,int czdm)
        {
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = IMPORT_GLCUST_ASYNC_TAG;
            string param = "khId=" + customerId + "&czdm=" + czdm + "&wldwList=";
            // The logged string leaves the list out when it is null or empty, while the collection
            // below always receives the serialized list.
            if (wldw != null && wldw.Count > 0)
            {
                param += wldw.Serialize();
            }

            var paramCollection = new NameValueCollection();
            paramCollection.Add("khId", customerId);
            paramCollection.Add("czdm", czdm.ToString());
            paramCollection.Add("wldwList", wldw.Serialize());

            Uri transactionUri = new Uri(AppData.BaseUrl + API_IMPORT_WLDWXX_ASYNC_TAG);
            httpClientManager.CreateHttpClientForResponse(transactionUri, HttpClientOperation.UploadValueAsync, param,
                                                          paramCollection, null,
                                                         true);

            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_IMPORT_GLCUST_ASYNC_TAG + param);
        }

        /// <summary>
        /// The reply is converted by Ztinfo before it is raised, so subscribers get display text
        /// rather than server codes for kjzdCode and isSync.
        /// </summary>
        public void SearchGetZTInfo(string customerId)
        {
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = SEARCH_ZTINFO_ASYNC_TAG;
            string param = "khId=" + customerId;

            var paramCollection = new NameValueCollection();
            paramCollection.Add("khId", customerId);

            Uri transactionUri = new Uri (AppData.BaseUrl + API_SEARCH_ZTINFO_ASYNC_TAG);

	    httpClientManager.CreateHttpClientForResponse (transactionUri, 
							   HttpClientOperation.UploadValueAsync, param,
                                                           paramCollection, null, true);

            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_SEARCH_ZTINFO_ASYNC_TAG + param);
        }

        /// <summary>
        /// Sends several sub-requests in one call to the tyywcz endpoint; the results come back in
        /// one reply that ReceiveResponse unpacks entry by entry.
        /// </summary>
        public void GetYwczInfo(List<Ywcz> yzczs)
        {
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = TYYWCZ_INITIAL_ASYNC_TAG;
            string param = "list=";
            if (yzczs != null && yzczs.Count > 0)
            {
                // Overwrites url on the caller's own Ywcz objects, pointing each at the ztinfo
                // lookup path; ReceiveResponse then collects reply entries whose keys contain this
                // same path.
                foreach (var ywcz in yzczs)
                {
                    ywcz.url = API_SEARCH_ZTINFO_ASYNC_TAG;
                }
                param += yzczs.Serialize();
            }
            var paramCollection = new NameValueCollection();
            paramCollection.Add("list", yzczs.Serialize());

            Uri transactionUri = new Uri(AppData.BaseUrl + API_TYYWCZ_INITIAL_ASYNC_TAG);
            httpClientManager.CreateHttpClientForResponse(transactionUri,
                                                          HttpClientOperation.UploadValueAsync,
                                                          param,
                                                          paramCollection, null,
                                                         true);
            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_TYYWCZ_INITIAL_ASYNC_TAG + param);
        }

        public void ImportKmyeAsnyc(string ztId, List<Kmye> kmye)
        {
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = IMPORT_KMYE_ASYNC_TAG;
            // A null or empty kmye list is logged as "[]" so the log shows an explicit empty list.
            string param = "ztZtxxId=" + ztId + "&kmyeList=";
            if (kmye != null && kmye.Count > 0)
            {
                param += kmye.Serialize();
            }
            else
            {
                param += "[]";
            }

            var paramCollection = new NameValueCollection();
            paramCollection.Add("ztZtxxId", ztId);
            paramCollection.Add("kmyeList", kmye.Serialize());

            Uri transactionUri = new Uri(AppData.BaseUrl + API_IMPORT_KMYE_ASYNC_TAG);
            httpClientManager.CreateHttpClientForResponse(transactionUri, HttpClientOperation.UploadValueAsync, param,
                                                          paramCollection, null,
                                                         true);

            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_IMPORT_KMYE_ASYNC_TAG + param);
        }

        public void ImportWldwyeAsnyc(string ztId, List<Wldwye> wldwye)
        {
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = IMPORT_WLDWYE_ASYNC_TAG;
            // Unlike the kmye import, an empty or null list leaves the logged string ending at
            // "wldwyeList=".
            string param = "ztZtxxId=" + ztId + "&wldwyeList=";
            if (wldwye != null && wldwye.Count > 0)
            {
                param += wldwye.Serialize();
            }

            var paramCollection = new NameValueCollection();
            paramCollection.Add("ztZtxxId", ztId);
            paramCollection.Add("wldwyeList", wldwye.Serialize());

            Uri transactionUri = new Uri(AppData.BaseUrl + API_IMPORT_WLDWYE_ASYNC_TAG);
            httpClientManager.CreateHttpClientForResponse(transactionUri, HttpClientOperation.UploadValueAsync, param,
                                                          paramCollection, null,
                                                         true);

            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_IMPORT_WLDWYE_ASYNC_TAG + param);
        }

        public void ImportPzxxAnyc(string customerId, List<Pzxx> listPzxx, bool isFirstImport, string financeVersion, string initVersion)
        {
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = IMPORT_PZXX_ASYNC_TAG;
            string param = string.Empty;
            var paramCollection = new NameValueCollection();
            // czdm is "1" for a first import and "2" otherwise, written into both the string and
            // the collection.
            if (isFirstImport)
            {
                param += "czdm=1&";
                paramCollection.Add("czdm", "1");
            }
            else
            {
                param += "czdm=2&";
                paramCollection.Add("czdm", "2");
            }
            // listPzxx must be non-null. maxKjQj and minKjQj come from comparing kjQj as strings,
            // so equal-length digit strings order as numbers would; with values "05" and "12" max
            // is "12" and min is "05".
            param += "khId=" + customerId + "&maxKjQj=" + listPzxx.Max(s=>s.kjQj) + "&minKjQj=" +
                    listPzxx.Min(s=>s.kjQj) + "&financeVersion=" + financeVersion + "&initVersion=" + initVersion + "&pzxxList=";
            param += listPzxx.Serialize();


            paramCollection.Add("khId", customerId);
            // Max and Min run again over the list here, giving the same values as in the string
            // above.
            paramCollection.Add("maxKjQj", listPzxx.Max(s=>s.kjQj));
            paramCollection.Add("minKjQj", listPzxx.Min(s=>s.kjQj));
            paramCollection.Add("financeVersion", financeVersion);
            paramCollection.Add("initVersion", initVersion);
            paramCollection.Add("pzxxList", listPzxx.Serialize());
            Uri transactionUri = new Uri(AppData.BaseUrl + API_IMPORT_PZXX_ASYNC_TAG);
            httpClientManager.CreateHttpClientForResponse(transactionUri, HttpClientOperation.UploadValueAsync, param,
                                                          paramCollection, null,
                                                         true);

            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_IMPORT_PZXX_ASYNC_TAG + param);
        }

        public void InsertKjkm(string ztxxId, SAPKmxx kmxx)
        {
            // Builds one request under the given account: kmxx.id becomes parentId and the name
            // and counterparty kind are copied.
            var kjkm = new KjkmRequest();
            kjkm.parentId = kmxx.id;
            kjkm.kmMc = kmxx.kmMc;
            // Reverses the mapping applied to export replies: "借" becomes "1" and any other text,
            // including null, becomes "0".
            if (kmxx.yeFx == "借")
            {
                kjkm.yeFx = "1";
            }
            else
            {
                kjkm.yeFx = "0";
            }
            kjkm.wldwLx = kmxx.wldwKind;
            // The ledger id is set on the request object itself here, while MultiInsertKjkms sends
            // it once as a separate parameter.
            kjkm.ztZtxxId = ztxxId;

            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = INSERT_KJKM_ASYNC_TAG;
            string param = "kjkm=";
            if (kjkm != null)
            {
                param += kjkm.Serialize();
            }

            Uri transactionUri = new Uri(AppData.BaseUrl + API_INSERT_KJKM_ASYNC_TAG);

            var paramCollection = new NameValueCollection();
            paramCollection.Add("kjkm", kjkm.Serialize());

            httpClientManager.CreateHttpClientForResponse(transactionUri, HttpClientOperation.UploadValueAsync, param,
                                                         paramCollection, null,
                                                         true);

            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_INSERT_KJKM_ASYNC_TAG + param);
        }

        /// <summary>
        /// kmxxs must be non-null because it is enumerated directly; each entry becomes one request
        /// with the same field mapping as InsertKjkm.
        /// </summary>
        public void MultiInsertKjkms(string ztxxId, List<SAPKmxx> kmxxs)
        {
            var kjkms = new List<KjkmRequest>();

            foreach (var kmxx in kmxxs)
            {
                var kjkm = new KjkmRequest();
                kjkm.parentId = kmxx.id;
                kjkm.kmMc = kmxx.kmMc;
                if (kmxx.yeFx == "借")
                {
                    kjkm.yeFx = "1";
                }
                else
                {
                    kjkm.yeFx = "0";
                }
                kjkm.wldwLx = kmxx.wldwKind;
                kjkms.Add(kjkm);
            }
            var httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = MULTI_INSERT_KJKM_ASYNC_TAG;
            // The ledger id is sent once at the top level, and the request objects in kjkmList do
            // not carry ztZtxxId.
            string param = "ztZtxxId=" + ztxxId + "&kjkmList=";
            if (kjkms != null)
            {
                param += kjkms.Serialize();
            }

            var paramCollection = new NameValueCollection();
            paramCollection.Add("ztZtxxId", ztxxId);
            paramCollection.Add("kjkmList", kjkms.Serialize());
	    
            Uri transactionUri = new Uri(AppData.BaseUrl + API_MULTI_INSERT_KJKM_ASYNC_TAG);

            httpClientManager.CreateHttpClientForResponse(transactionUri, HttpClientOperation.UploadValueAsync, param,
                                                      paramCollection,  null,
                                                     true);

            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_MULTI_INSERT_KJKM_ASYNC_TAG + param);
        }

        /// <summary>
        /// Posts the checkout request for one period; the reply arrives in the checkout branch and
        /// is raised through CheckOutCompeleted.
        /// </summary>
        public void Checkout(string ztZtxxId, string zt, string kjqj)
        {
             var httpClientManager = new HttpClientManager();
             httpClientManager.HttpClientDelegate = this;
             httpClientManager.TagId = CHECK_PZXX_ASYNC_TAG;
             // With ztZtxxId "A", zt "1" and kjqj "P" the logged string is
             // "ztZtxxId=A&zt=1&kjQj=P"; the collection uses the key "kjQj" with a capital Q.
             string param = "ztZtxxId=" + ztZtxxId + "&zt=" + zt + "&kjQj=" + kjqj;

            Uri transactionUri = new Uri(AppData.BaseUrl + API_CHECK_PZXX_ASYNC_TAG);

            var paramCollection = new NameValueCollection();
            paramCollection.Add("ztZtxxId",ztZtxxId);
            paramCollection.Add("zt", zt);
            paramCollection.Add("kjQj", kjqj);

            httpClientManager.CreateHttpClientForResponse(transactionUri, 
                                                          HttpClientOperation.UploadValueAsync, 
                                                          param,
                                                          paramCollection,
                                                          null,
                                                          true);

            Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_CHECK_PZXX_ASYNC_TAG + param);
        }

	/// <summary>
	/// Sends the list under the single key pjxxList; the reply is raised through
	/// ImportPjxxCompeleted whenever it carries a message.
	/// </summary>
	public void AsyncImportPjxx (List<Pjxxye> pjxxyes)
	{
	    var httpClientManager = new HttpClientManager ();
	    httpClientManager.HttpClientDelegate = this;
	    httpClientManager.TagId = IMPORT_PJXX_ASYNC_TAG;
	    string param = "pjxxList=";
	    if (pjxxyes != null)
	    {
		param += pjxxyes.Serialize();
	    }

	    Uri transactionUri = new Uri(AppData.BaseUrl + API_IMPORT_PJXX_ASYNC_TAG);

	    var paramCollection = new NameValueCollection();
	    paramCollection.Add("pjxxList", pjxxyes.Serialize());

	    httpClientManager.CreateHttpClientForResponse(transactionUri,
							  HttpClientOperation.UploadValueAsync,
							  param,
							  paramCollection,
							  null,
							  true);
	    Logger.WriteLog(LogLevel.DEBUG, LOG_FORMAT_TAG + LOG_IMPORT_PJXX_ASYNC_TAG + param);
	}

	#region 账通途维护

        /// <summary>
        /// Rewrites ztInfoResponse.data in place and returns that same object, so it must run only
        /// once per response; a second call would see the display text, match no code, and set
        /// kjzdCode to "企业会计准则".
        /// </summary>
        private Ztinfo Ztinfo(ZtInfoResponse ztInfoResponse)
        {
            // "xqykjzz" and "qykjzd" get their own display text; every other code, including null,
            // becomes "企业会计准则".
            if (ztInfoResponse.data.kjzdCode == "xqykjzz")
            {
                ztInfoResponse.data.kjzdCode = "小企业会计准则";
            }
            else if (ztInfoResponse.data.kjzdCode == "qykjzd")
            {
                ztInfoResponse.data.kjzdCode = "企业会计制度";
            }
            else
            {
                ztInfoResponse.data.kjzdCode = "企业会计准则";
            }

            // A tbZt of 0 marks the entry not yet synced and not incremental; any nonzero value
            // sets "已同步" and IsIncrement true.
            if (ztInfoResponse.data.tbZt == 0)
            {
                ztInfoResponse.data.isSync = "未同步";
                ztInfoResponse.data.IsIncrement = false;
            }
            else
            {
                ztInfoResponse.data.isSync = "已同步";
                ztInfoResponse.data.IsIncrement = true;
            }

            // IsCheckout is true only when both startYear equals currYear and startMonth equals
            // currMonth; a match on the year alone leaves it false.
            if (ztInfoResponse.data.startYear == ztInfoResponse.data.currYear &&
                ztInfoResponse.data.startMonth == ztInfoResponse.data.currMonth)
            {
                ztInfoResponse.data.IsCheckout = true;
            }
            else
            {
                ztInfoResponse.data.IsCheckout = false;
            }
            return ztInfoResponse.data;
        }

	#endregion




	#endregion Client Asynchronous Operation


	#endregion
    }
}
