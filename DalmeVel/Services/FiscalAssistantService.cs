/*
 * Wraps backend HTTP endpoints for enterprise lists, customer tax details, SMS verification codes,
 * password reset, report-sheet lists and saving tax accounts, and turns each reply into a typed
 * event. Every Async* method builds a fresh HttpClientManager, makes this instance its delegate
 * and stamps it with a routing tag, then sends its parameters to AppData.BaseUrl plus a relative
 * API path. When a reply arrives, ReceiveResponse switches on that same tag, deserializes the JSON
 * into the matching response model and raises a success event; unusable replies go through
 * FailureResponse to WebErrorOccurred. Request exceptions arrive through HandleFailureResponse
 * instead. Results are not kept, so callers must subscribe to an event before calling its Async*
 * method.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using DalmeVel.Models;
using DalmeVel.Utilities;
using DalmeVel.Communication;
using DalmeVel.Services.Models;
using System.Runtime.Remoting.Contexts;

namespace DalmeVel.Services
{
    /// <summary>
    /// Combined with the ContextBoundObject base, this attribute makes the runtime let only one
    /// thread at a time execute inside an instance, so request calls and reply callbacks on the
    /// same service do not run concurrently.
    /// </summary>
    [Synchronization]
    public class FiscalAssistantService : ContextBoundObject, IHttpClientDelegate
    {
        #region 日志 TAG
        /// <summary>
        /// Prefix for every log line this service writes; each LOG_* tag after it names the method
        /// and endpoint being logged.
        /// </summary>
        private const string LOG_FORMAT_TAG = "DalmeVel.Services,FiscalAssistantService,";
        private const string LOG_ASYNC_QYZ_USERID_TAG = " AsyncQyzInfo sap/ztxx/ztgl/listnotusebyqyzuserid ";
        private const string LOG_ASYNC_GET_KHXX_BYID_TAG = " AsyncKhxxInfo sdp/khxx/khgl/findkhswxxbyid ";
        private const string LOG_ASYNC_GET_KHXX_HAVEZT_TAG = " AsyncKhxxInfo sdp/khxx/khgl/querysimplekhztxxlist ";
        private const string LOG_ASYNC_GET_MESSAGE_CODE_TAG = " AsyncGetInitPwdCode sdp/sms/vcode/getinitpwdvcode ";
        private const string LOG_ASYNC_CHECK_MESSAGE_CODE_TAG = " AsyncCheckInitPwdCode sdp/sms/vcode/checkvcode ";
        private const string LOG_ASYNC_RESET_PASSWORD_TAG = " AsyncResetPassword sdp/sms/vcode/resetpassword ";
        private const string LOG_ASYNC_CKS_BGDLIST_TAG = " AsyncCksBgdList stp/sbxx/cks/listbgd ";
        private const string LOG_ASYNC_QUERY_CUSTOMER_BY_USERID_TAG = " AsyncQueryFtspInfraCustomerByUserId sdp/khxx/khgl/queryFtspInfraCustomerVOByUserId ";
        private const string LOG_ASYNC_SAVE_KHSWXX_AND_DSFZH_TAG = " AsyncSaveKhswxxAndDsfZh sdp/khxx/khgl/saveKhSwxxAndDsfZh";
        #endregion
        #region 网络请求协议 TAG
        /// <summary>
        /// Default user-facing server-busy message, used for every request exception and for failed
        /// replies that carry no usable errCode or message.
        /// </summary>
        private const string WEB_ERROR_INFO_TAG = "服务器繁忙，请稍候重试";
        /// <summary>
        /// Routing tags: each request method stores one in HttpClientManager.TagId, and
        /// ReceiveResponse matches the same constant in its switch, so the two sides stay in step
        /// only while both use these constants.
        /// </summary>
        private const string ASYNC_QYZ_USERID_TAG = "listnotusebyqyzuserid";
        private const string ASYNC_GET_KHXX_BYID_TAG = "findkhswxxbyid";
        /// <summary>
        /// The trailing space is part of the tag; the request and the switch both use this
        /// constant, so they still match.
        /// </summary>
        private const string ASYNC_GET_KHXX_HAVEZT_TAG = "querysimplekhztxxlist ";
        private const string ASYNC_GET_MESSAGE_CODE_TAG = "getinitpwdvcode";
        private const string ASYNC_CHECK_MESSAGE_CODE_TAG = "checkvcode";
        private const string ASYNC_RESET_PASSWORD_TAG = "resetpassword";
        private const string ASYNC_CKS_BGDLIST_TAG = "listbgd";
        private const string ASYNC_QUERY_CUSTOMER_BY_USERID_TAG = "queryFtspInfraCustomerVOByUserId";
        private const string ASYNC_SAVE_KHSWXX_AND_DSFZH_TAG = "saveKhSwxxAndDsfZh";
        /// <summary>
        /// Relative API paths, concatenated directly onto AppData.BaseUrl with no separator
        /// inserted, so the base URL must supply its own trailing slash.
        /// </summary>
        private const string API_ASYNC_QYZ_USERID_TAG = "sap/ztxx/ztgl/listnotusebyqyzuserid";
        /// <summary>
        /// Endpoint AsyncQyzInfo uses when the user holds neither the PORTAL_QYZ nor the
        /// PORTAL_QYZ_GWS role; its reply is still routed under ASYNC_QYZ_USERID_TAG and parsed as
        /// ZjInfoResponse.
        /// </summary>
        private const string API_ASYNC_ZJ_USERID_TAG = "sdp/khxx/khgl/querysimplekhxxlist";
        private const string API_ASYNC_GET_KHXX_BYID_TAG = "sdp/khxx/khgl/findkhswxxbyid";
        private const string API_ASYNC_GET_KHXX_HAVEZT_TAG = "sdp/khxx/khgl/querysimplekhztxxlist";
        private const string API_ASYNC_GET_MESSAGE_CODE_TAG = "sdp/sms/vcode/getinitpwdvcode";
        private const string API_ASYNC_CHECK_MESSAGE_CODE_TAG = "sdp/sms/vcode/checkvcode";
        private const string API_ASYNC_RESET_PASSWORD_TAG = "sdp/sms/vcode/resetpassword";
        private const string API_ASYNC_CKS_BGDLIST_TAG = "stp/sbxx/cks/listbgd";
        private const string API_ASYNC_QUERY_CUSTOMER_BY_USERID_TAG = "sdp/khxx/khgl/queryFtspInfraCustomerVOByUserId";
        private const string API_ASYNC_SAVE_KHSWXX_AND_DSFZH_TAG = "sdp/khxx/khgl/saveKhSwxxAndDsfZh";
        #endregion
        #region 网络请求成功回调事件
        /// <summary>
        /// Carries a display message for request exceptions and unusable replies; each Sync* event
        /// below carries the parsed payload of one endpoint and is raised only when it has
        /// subscribers.
        /// </summary>
        public event EventHandler<ServiceEventArgs<String>> WebErrorOccurred;
        public event EventHandler<ServiceEventArgs<List<QyzInfo>>> SyncQyzInfoCompleted;
        public event EventHandler<ServiceEventArgs<Customer>> SyncCustomerInfoCompleted;
        public event EventHandler<ServiceEventArgs<List<QyzInfo>>> SyncCustomerHaveZtInfoCompleted;
        public event EventHandler<ServiceEventArgs<String>> SyncInitMsgCodeCompleted;
        /// <summary>
        /// Raised instead of SyncInitMsgCodeCompleted when the code request parses but reports
        /// failure or has no data; it carries the server's message.
        /// </summary>
        public event EventHandler<ServiceEventArgs<String>> SyncInitMsgCodeWrongCompleted;
        public event EventHandler<ServiceEventArgs<InitMsgCodeResponse>> SyncCheckCodeCompleted;
        public event EventHandler<ServiceEventArgs<ResponseBase>> SyncResetPasswordCompleted;
        public event EventHandler<ServiceEventArgs<CksBgdResponse>> SyncCksBgdListCompleted;
        public event EventHandler<ServiceEventArgs<TaxSwxxResponse>> SyncQueryFtspInfraCustomerByUserIdCompleted;
        public event EventHandler<ServiceEventArgs<ResponseBase>> SyncSaveKhswxxAndDsfZhCompleted;
        #endregion
        // 异步通知
        public void ReceiveResponse(string receivedData, string tagId, List<string> paramId)
        {
            // Receives the raw reply body and the tag set on the request; a tag with no case is
            // ignored silently. Each case deserializes the body into its own model, and a null
            // result takes that case's failure branch.
            switch (tagId)
            {
                // 辅导员回传企业信息
                case ASYNC_QYZ_USERID_TAG:
                    // Stays null unless the body yields a list, which keeps the success check
                    // below false.
                    List<QyzInfo> qyzInfoList = null;
                    // 返回结果
                    ResponseBase response = JsonSerializer.Deserialize<ResponseBase>(receivedData);
                    // Same role test as in AsyncQyzInfo, so the model chosen here matches the
                    // endpoint that was called.
                    if (AppData.IsExistsUserRole(UserRole.PORTAL_QYZ) || AppData.IsExistsUserRole(UserRole.PORTAL_QYZ_GWS))
                    {
                        QyzInfoResponse qyzReturnData = JsonSerializer.Deserialize<QyzInfoResponse>(receivedData);
                        // 返回数据实例
                        qyzInfoList = qyzReturnData == null ? null : qyzReturnData.data;
                    } else {
                        ZjInfoResponse zjReturnData = JsonSerializer.Deserialize<ZjInfoResponse>(receivedData);
                        // A missing wrapper or a missing data block both give null, so no list is
                        // built and the reply counts as failed.
                        List<ZjInfo> zjInfoList = (zjReturnData == null || zjReturnData.data == null) ? null : zjReturnData.data.list;
                        if (zjInfoList != null)
                        {
                            // Maps each ZjInfo onto QyzInfo (id to khxxId, name to khMc, code to
                            // khBh) so subscribers get one list type whatever the role. An empty
                            // server list gives an empty, non-null list, which still counts as
                            // success.
                            qyzInfoList = new List<QyzInfo>();
                            foreach (var zjinfo in zjInfoList)
                            {
                                qyzInfoList.Add(new QyzInfo()
                                {
                                    khxxId = zjinfo.id,
                                    khMc = zjinfo.name,
                                    khBh = zjinfo.code
                                });
                            }
                        }
                    }
                    // All four conditions must hold, so even a valid reply with no subscriber is
                    // logged and reported through FailureResponse.
                    if (response != null && response.success && qyzInfoList != null && SyncQyzInfoCompleted != null)
                    {
                        SyncQyzInfoCompleted(this, new ServiceEventArgs<List<QyzInfo>>(qyzInfoList));
                    }
                    else
                    {
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_ASYNC_QYZ_USERID_TAG + receivedData);
                        // response may be null here; FailureResponse then falls back to the
                        // generic message.
                        FailureResponse(response, tagId);
                    }
                    break;
                case ASYNC_GET_KHXX_BYID_TAG:
                    // Success needs a parsed reply, success true, non-null data and a subscriber.
                    CustomerResponse khxxInfo = JsonSerializer.Deserialize<CustomerResponse>(receivedData);
                    if (khxxInfo != null && khxxInfo.success && khxxInfo.data != null && SyncCustomerInfoCompleted != null)
                    {
                        SyncCustomerInfoCompleted(this, new ServiceEventArgs<Customer>(khxxInfo.data));
                    } else {
                        // On any failure subscribers still receive an empty Customer, and
                        // WebErrorOccurred then fires too through FailureResponse, so a listener
                        // can see both events for one reply.
                        if (SyncCustomerInfoCompleted != null) {
                            SyncCustomerInfoCompleted(this, new ServiceEventArgs<Customer>(new Customer()));
                        }
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_ASYNC_GET_KHXX_BYID_TAG + receivedData);
                        FailureResponse(khxxInfo, tagId);
                    }
                    break;
                case ASYNC_GET_KHXX_HAVEZT_TAG:
                    QyzInfoHaveZtResponse haveZtResponse = JsonSerializer.Deserialize<QyzInfoHaveZtResponse>(receivedData);
                    // Only data is checked, so the list passed on at success may itself be null.
                    if (haveZtResponse != null && haveZtResponse.success && haveZtResponse.data != null && SyncCustomerHaveZtInfoCompleted != null)
                    {
                        SyncCustomerHaveZtInfoCompleted(this, new ServiceEventArgs<List<QyzInfo>>(haveZtResponse.data.list));
                    } else {
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_ASYNC_GET_KHXX_HAVEZT_TAG + receivedData);
                        FailureResponse(haveZtResponse, tagId);
                    }
                    break;
                case ASYNC_GET_MESSAGE_CODE_TAG:
                    InitMsgCodeResponse msgCodeReturnData = JsonSerializer.Deserialize<InitMsgCodeResponse>(receivedData);
                    // Only the parse result and the subscriber are checked here; success is tested
                    // inside, so a parseable but failed reply goes to the wrong-code event, not to
                    // WebErrorOccurred.
                    if (msgCodeReturnData != null && SyncInitMsgCodeCompleted != null)
                    {
                        // For example, success false with a message raises
                        // SyncInitMsgCodeWrongCompleted with that message; if that event has no
                        // subscriber, the reply is dropped without logging.
                        if (msgCodeReturnData.success && msgCodeReturnData.data != null)
                            SyncInitMsgCodeCompleted(this, new ServiceEventArgs<String>(msgCodeReturnData.data.vcodeId));
                        else if (SyncInitMsgCodeWrongCompleted != null)
                            SyncInitMsgCodeWrongCompleted(this, new ServiceEventArgs<String>(msgCodeReturnData.message));
                    } else {
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_ASYNC_GET_MESSAGE_CODE_TAG + receivedData);
                        FailureResponse(msgCodeReturnData, tagId);
                    }
                    break;
                case ASYNC_CHECK_MESSAGE_CODE_TAG:
                    InitMsgCodeResponse checkReturnData = JsonSerializer.Deserialize<InitMsgCodeResponse>(receivedData);
                    // Unlike the code request, success is not checked: the whole response is
                    // forwarded and the subscriber must read its success flag.
                    if (checkReturnData != null && SyncCheckCodeCompleted != null)
                    {
                        SyncCheckCodeCompleted(this, new ServiceEventArgs<InitMsgCodeResponse>(checkReturnData));
                    } else {
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_ASYNC_CHECK_MESSAGE_CODE_TAG + receivedData);
                        FailureResponse(checkReturnData, tagId);
                    }
                    break;
                case ASYNC_RESET_PASSWORD_TAG:
                    ResponseBase returnData = JsonSerializer.Deserialize<ResponseBase>(receivedData);
                    // The subscriber decides from ResponseBase.success whether the reset worked;
                    // only a null parse or no subscriber counts as failure here.
                    if (returnData != null && SyncResetPasswordCompleted != null)
                    {
                        SyncResetPasswordCompleted(this, new ServiceEventArgs<ResponseBase>(returnData));
                    } else {
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_ASYNC_RESET_PASSWORD_TAG + receivedData);
                        FailureResponse(returnData, tagId);
                    }
                    break;
                case ASYNC_CKS_BGDLIST_TAG:
                    CksBgdResponse innerReturnData = JsonSerializer.Deserialize<CksBgdResponse>(receivedData);
                    // The full response is forwarded without checking success.
                    if (innerReturnData != null && SyncCksBgdListCompleted != null)
                    {
                        SyncCksBgdListCompleted(this, new ServiceEventArgs<CksBgdResponse>(innerReturnData));
                    } else {
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_ASYNC_CKS_BGDLIST_TAG + receivedData);
                        FailureResponse(innerReturnData, tagId);
                    }
                    break;
                case ASYNC_QUERY_CUSTOMER_BY_USERID_TAG:
                    TaxSwxxResponse retReturnData = JsonSerializer.Deserialize<TaxSwxxResponse>(receivedData);
                    // Success is required here; a failed reply is reported with the generic
                    // message, because null rather than the parsed response is passed to
                    // FailureResponse.
                    if (retReturnData != null && retReturnData.success && SyncQueryFtspInfraCustomerByUserIdCompleted != null)
                    {
                        SyncQueryFtspInfraCustomerByUserIdCompleted(this, new ServiceEventArgs<TaxSwxxResponse>(retReturnData));
                    }
                    else
                    {
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_ASYNC_QUERY_CUSTOMER_BY_USERID_TAG + receivedData);
                        FailureResponse(null, tagId);
                    }
                    break;
                case ASYNC_SAVE_KHSWXX_AND_DSFZH_TAG:
                    ResponseBase retSaveReturnData = JsonSerializer.Deserialize<ResponseBase>(receivedData);
                    // A parsed reply reaches subscribers whether or not it reports success; only a
                    // null parse or no subscriber takes the failure path, which shows the generic
                    // message.
                    if (retSaveReturnData != null && SyncSaveKhswxxAndDsfZhCompleted != null)
                    {
                        SyncSaveKhswxxAndDsfZhCompleted(this, new ServiceEventArgs<ResponseBase>(retSaveReturnData));
                    }
                    else
                    {
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_ASYNC_SAVE_KHSWXX_AND_DSFZH_TAG + receivedData);
                        FailureResponse(null, tagId);
                    }
                    break;
            }
        }

        #region 网络请求失败回调事件
        // 网络处理失败
        public void HandleFailureResponse(Exception error, string tagId)
        {
            // Handles a request that raised an exception instead of returning a reply; the
            // exception text goes only to the log, and listeners get the generic message.
            Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + tagId + error.Message);
            if (WebErrorOccurred != null)
            {
                WebErrorOccurred(this, new ServiceEventArgs<String>(WEB_ERROR_INFO_TAG));
            }
        }
        // 请求返回失败处理
        private void FailureResponse(ResponseBase res, string tagId)
        {
            // With no WebErrorOccurred subscriber, nothing is logged or raised for a failed reply.
            if (WebErrorOccurred != null)
            {
                // Message precedence: generic text, then the AppData.ErrorCodes entry for errCode,
                // then the server message. For example, a known errCode with an empty message
                // gives the mapped text; the same errCode with a non-empty message gives that
                // message.
                String errorMsg = WEB_ERROR_INFO_TAG;
                // 其他返回失败处理(网页服务器结果)
                if (res != null && !string.IsNullOrEmpty(res.errCode) && AppData.ErrorCodes.ContainsKey(res.errCode))
                {
                    errorMsg = AppData.ErrorCodes[res.errCode];
                }
                if (res != null && !string.IsNullOrEmpty(res.message)) {
                    errorMsg = res.message;
                }
                Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + tagId + errorMsg);
                WebErrorOccurred(this, new ServiceEventArgs<String>(errorMsg));
            }
        }
        #endregion
        /**
         * 取回企业信息(委托服务人员)
         *
         * 接口编号：SAP-ZTXX-014/CDP-ZTXX-010
         *
         * @param pageSize
         * @param pageIndex
         * @param userId (可选)
         */
        public void AsyncQyzInfo(String pageSize = "10", String pageIndex = "1", String userId = null) {
            // A new client per call holds this request's own tag, so each reply is routed by the
            // tag of the request that produced it.
            var client = new HttpClientManager();
            client.HttpClientDelegate = this;
            client.TagId = ASYNC_QYZ_USERID_TAG;
            NameValueCollection paramValues = new NameValueCollection();
            // userId is sent only when non-empty; pageSize and pageIndex are always sent,
            // defaulting to "10" and "1".
            if (!String.IsNullOrEmpty(userId)) {
                paramValues.Add("userId", userId);
            }
            paramValues.Add("pageSize", pageSize);
            paramValues.Add("pageIndex", pageIndex);
            string apiUrl = API_ASYNC_ZJ_USERID_TAG;
            // Either enterprise-portal role switches the request to the QYZ endpoint;
            // ReceiveResponse repeats this test to pick the matching model.
            if (AppData.IsExistsUserRole(UserRole.PORTAL_QYZ) || AppData.IsExistsUserRole(UserRole.PORTAL_QYZ_GWS)) {
                apiUrl = API_ASYNC_QYZ_USERID_TAG;
            }
            Uri httpUri = new Uri(AppData.BaseUrl + apiUrl);
            // The reply, or an exception, comes back later through ReceiveResponse or
            // HandleFailureResponse on this instance.
            client.CreateHttpClientForResponse(httpUri, HttpClientOperation.UploadValueAsync, null, paramValues, null, true);
            // Written when the request is issued, before any reply exists.
            Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_ASYNC_QYZ_USERID_TAG);
        }
        /**
         * 获取客户信息（有状态信息）
         *
         * 接口编号：CDP-KHXX-001
         *
         * @param pageSize
         * @param pageIndex
         * @param nameOrCode
         */
        public void AsyncQyzKhxxHaveZt(String pageSize = null, String pageIndex = null, String nameOrCode = null) {
            // Unlike AsyncQyzInfo, the endpoint here does not depend on the user's role.
            var client = new HttpClientManager();
            client.HttpClientDelegate = this;
            client.TagId = ASYNC_GET_KHXX_HAVEZT_TAG;
            NameValueCollection paramValues = new NameValueCollection();
            // Defaults are added first; a given pageSize or pageIndex replaces its default.
            paramValues.Add("pageSize", "10");
            paramValues.Add("pageIndex", "1");
            if (!String.IsNullOrEmpty(pageSize))
            {
                // For example, pageSize "20" with pageIndex null sends pageSize=20 and
                // pageIndex=1; Set replaces the default, so each key keeps one value instead of
                // two.
                paramValues.Set("pageSize", pageSize);
            }
            if (!String.IsNullOrEmpty(pageIndex))
            {
                paramValues.Set("pageIndex", pageIndex);
            }
            if (!String.IsNullOrEmpty(nameOrCode))
            {
                // nameOrCode is sent only when non-empty; without it the server receives just the
                // paging keys.
                paramValues.Add("nameOrCode", nameOrCode);
            }
            Uri httpUri = new Uri(AppData.BaseUrl + API_ASYNC_GET_KHXX_HAVEZT_TAG);
            client.CreateHttpClientForResponse(httpUri, HttpClientOperation.UploadValueAsync, null, paramValues, null, true);
            Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_ASYNC_GET_KHXX_HAVEZT_TAG);
        }
        /**
         * 接口附录：客户信息
         *
         * @param khxxId
         */
        public void AsyncKhxxInfo(String khxxId) {
            var client = new HttpClientManager();
            client.HttpClientDelegate = this;
            client.TagId = ASYNC_GET_KHXX_BYID_TAG;
            NameValueCollection paramValues = new NameValueCollection();
            // khxxId is added even when null or empty, and unlike the other request methods, this
            // one writes no log line on sending.
            paramValues.Add("khxxId", khxxId);
            Uri httpUri = new Uri(AppData.BaseUrl + API_ASYNC_GET_KHXX_BYID_TAG);
            client.CreateHttpClientForResponse(httpUri, HttpClientOperation.UploadValueAsync, null, paramValues, null, true);
        }

        /**
         * 获取短信验证码
         *
         * 接口编号：CDP-SMS-010
         *
         * 密码修改前需要先获取系统初始化密码的短信验证码
         */
        public void AsyncGetInitPwdCode()
        {
            var client = new HttpClientManager();
            client.HttpClientDelegate = this;
            client.TagId = ASYNC_GET_MESSAGE_CODE_TAG;
            Uri httpUri = new Uri(AppData.BaseUrl + API_ASYNC_GET_MESSAGE_CODE_TAG);
            // No parameter collection is passed, and the DownloadStringAsync operation is used
            // instead of uploading form values. The vcodeId that SyncInitMsgCodeCompleted later
            // carries is the value AsyncCheckPwdCode and AsyncResetPassword take as vcodeId.
            client.CreateHttpClientForResponse(httpUri, HttpClientOperation.DownloadStringAsync, null, null, null, true);
            Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_ASYNC_GET_MESSAGE_CODE_TAG);
        }
        /**
         * 验证短信验证码
         *
         * 接口编号：CDP-SMS-020
         *
         * @param vcodeId 验证码ID
         * @param vcode 验证码
         */
        public void AsyncCheckPwdCode(String vcodeId, String vcode)
        {
            var client = new HttpClientManager();
            client.HttpClientDelegate = this;
            client.TagId = ASYNC_CHECK_MESSAGE_CODE_TAG;
            NameValueCollection paramValues = new NameValueCollection();
            // Both values are sent as given; the full result, success flag included, arrives in
            // SyncCheckCodeCompleted.
            paramValues.Add("vcodeId", vcodeId);
            paramValues.Add("vcode", vcode);
            Uri httpUri = new Uri(AppData.BaseUrl + API_ASYNC_CHECK_MESSAGE_CODE_TAG);
            client.CreateHttpClientForResponse(httpUri, HttpClientOperation.UploadValueAsync, null, paramValues, null, true);
            Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_ASYNC_CHECK_MESSAGE_CODE_TAG);
        }
        /**
         * 重置密码
         *
         * @param vcodeId 验证码ID
         * @param password 新密码
         */
        public void AsyncResetPassword(String vcodeId, String password)
        {
            var client = new HttpClientManager();
            client.HttpClientDelegate = this;
            client.TagId = ASYNC_RESET_PASSWORD_TAG;
            NameValueCollection paramValues = new NameValueCollection();
            // The vcodeId from the code request pairs the new password with that verification; the
            // outcome arrives as a ResponseBase in SyncResetPasswordCompleted.
            paramValues.Add("vcodeId", vcodeId);
            paramValues.Add("password", password);
            Uri httpUri = new Uri(AppData.BaseUrl + API_ASYNC_RESET_PASSWORD_TAG);
            client.CreateHttpClientForResponse(httpUri, HttpClientOperation.UploadValueAsync, null, paramValues, null, true);
            Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_ASYNC_RESET_PASSWORD_TAG);
        }

        /**
         * 获取企业上传的报告单列表信息
         *
         * 接口编号：STP－SBXX-005
         *
         */
        public void AsyncCksBgdList(String khxxId, String bgdNo, String ckYm, String beginTime, String endTime, String sbztDm = "N", int pageSize = 10, int pageIndex = 1)
        {
            var client = new HttpClientManager();
            client.HttpClientDelegate = this;
            client.TagId = ASYNC_CKS_BGDLIST_TAG;
            NameValueCollection paramValues = new NameValueCollection();
            // Every filter is added even when null or empty, so the collection always holds all
            // eight keys; the int paging values are converted with ToString.
            paramValues.Add("khxxId", khxxId);
            paramValues.Add("bgdNo", bgdNo);
            paramValues.Add("ckYm", ckYm);
            paramValues.Add("beginTime", beginTime);
            paramValues.Add("endTime", endTime);
            paramValues.Add("sbztDm", sbztDm);
            paramValues.Add("pageSize", pageSize.ToString());
            paramValues.Add("pageIndex", pageIndex.ToString());
            Uri httpUri = new Uri(AppData.BaseUrl + API_ASYNC_CKS_BGDLIST_TAG);
            client.CreateHttpClientForResponse(httpUri, HttpClientOperation.UploadValueAsync, null, paramValues, null, true);
            Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_ASYNC_CKS_BGDLIST_TAG);
        }

        /**
         * 随行－辅导员或企业自己，登陆查询企税信息
         *
         * CDP-KHXX-00g
         *
         * @param userId
         * @param khMc
         * @param zzsnslx
         * @param nsrsbh
         */
        public void AsyncQueryFtspInfraCustomerByUserId(string userId, string khMc, string zzsnslx, string nsrsbh, string hasZh = "", string hasPwd = "", int pageIndex = 1, int pageSize = 10)
        {
            var client = new HttpClientManager();
            client.HttpClientDelegate = this;
            client.TagId = ASYNC_QUERY_CUSTOMER_BY_USERID_TAG;
            NameValueCollection paramValues = new NameValueCollection();
            paramValues.Add("userId", userId);
            paramValues.Add("khMc", khMc);
            paramValues.Add("zzsnslx", zzsnslx);
            paramValues.Add("nsrsbh", nsrsbh);
            // The form keys are spelled hasZH and hasPWD, unlike the parameter names; both default
            // to empty strings.
            paramValues.Add("hasZH", hasZh);
            paramValues.Add("hasPWD", hasPwd);
            paramValues.Add("pageIndex", pageIndex.ToString());
            paramValues.Add("pageSize", pageSize.ToString());
            Uri httpUri = new Uri(AppData.BaseUrl + API_ASYNC_QUERY_CUSTOMER_BY_USERID_TAG);
            client.CreateHttpClientForResponse(httpUri, HttpClientOperation.UploadValueAsync, null, paramValues, null, true);
            Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_ASYNC_QUERY_CUSTOMER_BY_USERID_TAG);
        }

        /**
         * 企业端，保存企税信息及电税账号
         *
         * CDP-KHXX-00j
         */
        public void AsyncSaveKhswxxAndDsfZh(string khxxId, string sh, string id, string userName, string password, string shlx = "1")
        {
            var client = new HttpClientManager();
            client.HttpClientDelegate = this;
            client.TagId = ASYNC_SAVE_KHSWXX_AND_DSFZH_TAG;
            // Builds a one-account list: the id parameter becomes the account record's id, while
            // khxxId becomes the customer's id on TaxSwxxInfo.
            List<KhDsfXtzh> ftspKhDsfXtzhList = new List<KhDsfXtzh>();
            ftspKhDsfXtzhList.Add(new KhDsfXtzh() { id = id, username = userName, password = password });
            TaxSwxxInfo tsi = new TaxSwxxInfo();
            tsi.id = khxxId;
            tsi.nsrsbh = sh;
            tsi.shLx = shlx;
            tsi.obnelixKhDsfXtzhList = ftspKhDsfXtzhList;
            NameValueCollection paramValues = new NameValueCollection();
            // The whole object is sent as one JSON string in the ftspInfraCustomerVO form field
            // rather than as separate fields.
            paramValues.Add("ftspInfraCustomerVO", JsonSerializer.Serialize(tsi));
            Uri httpUri = new Uri(AppData.BaseUrl + API_ASYNC_SAVE_KHSWXX_AND_DSFZH_TAG);
            client.CreateHttpClientForResponse(httpUri, HttpClientOperation.UploadValueAsync, null, paramValues, null, true);
            Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_ASYNC_SAVE_KHSWXX_AND_DSFZH_TAG);
        }
    }
}
