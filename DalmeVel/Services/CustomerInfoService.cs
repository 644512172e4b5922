/*
 * Keeps a process-wide cached customer list loaded from SQLite storage and keeps it in step with a
 * remote HTTP API. Each request method builds a form payload and hands it to a new
 * HttpClientManager, with this instance as delegate and a tag. The reply comes back through
 * ReceiveResponse, which dispatches on that tag. A successful reply updates storage and the static
 * cache and raises the matching completion event. A failed reply raises WebErrorOccurred with a
 * message looked up from the reply's error code, or a generic busy message. Create and Update
 * write to storage first and touch the cache only when that write succeeds.
 */
namespace DalmeVel.Services
{
    using DalmeVel.Communication;
    using DalmeVel.Models;
    using DalmeVel.Services.Models;
    using DalmeVel.Utilities;
    using Repositories;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows.Controls;

    /// <summary>
    /// Subscribers should attach before starting a request. For all three tags, a reply that
    /// arrives with no completion-event subscriber is routed to the failure path, and
    /// FailureResponse stays silent when WebErrorOccurred also has no subscriber.
    /// </summary>
    public class CustomerInfoService : IHttpClientDelegate
    {
        /// <summary>
        /// Prefix for every log line written here, followed by either one of the endpoint log tags
        /// below or the raw tagId.
        /// </summary>
        const string LOG_FORMAT_TAG = "DalmeVel.Services,CustomerInfoService,";

        const string LOG_SYNC_CUSTOMER_ASYNC_TAG = " SyncCustomerAsync + sdp/khxx/khgl/querlistbyzjnameorcode ";
        const string LOG_UPLOAD_CUSTOMER_BASEINFO_ASYNC_TAG = " UpLoadCustomerBaseInfoAsync + sdp/khxx/khgl/updatebasekhxx ";
        const string LOG_UPLOAD_TAXES_INFO_ASYNC_TAG = " UpLoadTaxesInfoAsync + sdp/khxx/khgl/importszhdxx ";


        /// <summary>
        /// These values must match the comparisons in ReceiveResponse exactly, since each request
        /// sets one of them as the client's TagId.
        /// </summary>
        const string SYNC_CUSTOMER_ASYNC_TAG = "querlistbyzjnameorcode";
        const string UPLOAD_CUSTOMER_BASEINFO_ASYNC_TAG = "updatebasekhxx";
        const string UPLOAD_TAXES_INFO_ASYNC_TAG = "importszhdxx";
        const string WEB_ERROR_INFO_TAG = "服务器繁忙，请稍候重试";

        /// <summary>
        /// Relative paths; each is appended to AppData.BaseUrl to build the request Uri.
        /// </summary>
        const string API_SYNC_CUSTOMER_ASYNC_TAG = "sdp/khxx/khgl/querlistbyzjnameorcode";
        const string API_UPLOAD_CUSTOMER_BASEINFO_ASYNC_TAG = "sdp/khxx/khgl/updatebasekhxx";
        const string API_UPLOAD_TAXES_INFO_ASYNC_TAG = "sdp/khxx/khgl/importszhdxx";
  
        /// <summary>
        /// The first value marks customer info as synced after a successful tax upload; the others
        /// are the default workflow states that Create stamps on new customers.
        /// </summary>
        const string SYNC_STATE_TAG = "已同步";
        const string NETWORK_STATE_TAG = "否";
        const string QCYE_STATE_TAG = "未同步";
        const string JXFP_STATE_TAG = "未同步";
        const string XXFP_STATE_TAG = "未导入";
        const string SB_STATE_TAG = "未审核";
        const string KHXX_STATE_TAG = "未同步";

        /// <summary>
        /// Shared by all instances. The static constructor loads it, and each successful sync
        /// replaces it wholesale.
        /// </summary>
        static List<Customer> customers;

        /// <summary>
        /// Returns a fresh empty list instead of null when the cache field is unset.
        /// </summary>
        public static List<Customer> Customers
        {
            get
            {
                return customers == null ? new List<Customer>() : customers;
            }
        }

        /// <summary>
        /// Runs once, on first use of the type, so GetCustomerByID can answer from storage contents
        /// before any sync has run.
        /// </summary>
        static CustomerInfoService()
        {
            customers = DALSQLiteFactory.Instance.CreateCustomerStorageInstance().GetAllCustomers();
        }

        #region IHttpClientDelegate Function Members

        public event EventHandler<ServiceEventArgs<string>> WebErrorOccurred;

        public event EventHandler<ServiceEventArgs<List<Customer>>> SyncCustomerCompleted;

        public event EventHandler<ServiceEventArgs<bool>> UpdateCustomerBaseInfoCompleted;

        public event EventHandler<ServiceEventArgs<ResponseBase>> UpdateTaxesInfoCompleted;

        /// <summary>
        /// The three tag checks are independent ifs, but a tag matches at most one of them. Each
        /// branch logs the raw reply before deserialising it.
        /// </summary>
        public void ReceiveResponse(string receivedData, string tagId, List<string> paramId)
        {
            if (tagId == SYNC_CUSTOMER_ASYNC_TAG)
            {
                Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + LOG_SYNC_CUSTOMER_ASYNC_TAG + receivedData);

                var syncCustomerRes = JsonSerializer.Deserialize<SyncCustomerResponse>(receivedData);
                // A sync counts as successful only when the reply parsed, success is true, the
                // list is non-empty and a subscriber exists. An empty page therefore takes the
                // failure path and shows an error.
                if (syncCustomerRes != null && syncCustomerRes.success && syncCustomerRes.data != null 
                    && syncCustomerRes.data.list != null && syncCustomerRes.data.list.Count > 0
                    && SyncCustomerCompleted != null)
                {
                    // Taxpayer IDs held locally, used below to set ExistInLocal. The list stays
                    // empty when no CustomerManager is loaded, so every item is then marked false.
                    List<string> taxpayerIDs = new List<string>();

                    if (PluginManager.CustomerManager != null)
                    {
                        taxpayerIDs = PluginManager.CustomerManager.GetLocalTaxpayerIDs();    
                    }

                    foreach (var item in syncCustomerRes.data.list)
                    {
                        // Each incoming record is looked up in storage by id, not in the cache.
                        Customer customer = DALSQLiteFactory.Instance.CreateCustomerStorageInstance().GetCustomerByID(item.id);

                        if (customer == null)
                        {
                            // New record: Create stamps the default states on the incoming item
                            // itself and saves it, so the published list carries those defaults.
                            this.Create(item);
                        }
                        else
                        {
                            // Existing record: the locally tracked workflow states are copied onto
                            // the incoming item, so the list published below shows local progress
                            // rather than the server's values.
                            item.IsApplyByNetwork = customer.IsApplyByNetwork;

                            item.KhxxState = customer.KhxxState;
                            item.QcyeState = customer.QcyeState;
                            item.JxfpState = customer.JxfpState;
                            item.XxfpState = customer.XxfpState;
                            item.SbState = customer.SbState;

                            // Only the name flows from the server onto the stored record before it
                            // is saved.
                            customer.name = item.name;
                            this.Update(customer);
                        }

                        // Matching uses gsswdjNo, not id. For example, an item whose gsswdjNo is
                        // in taxpayerIDs gets true; with no local IDs, every item gets false.
                        if (taxpayerIDs != null && taxpayerIDs.Count > 0 && taxpayerIDs.Contains(item.gsswdjNo))
                        {
                            item.ExistInLocal = true;
                        }
                        else
                        {
                            item.ExistInLocal = false;
                        }
                    }

                    // The cache now holds only this page from the server.
                    customers = syncCustomerRes.data.list;

                    SyncCustomerCompleted(this, new ServiceEventArgs<List<Customer>>(syncCustomerRes.data.list));
                }
                else
                {
                    this.FailureResponse(syncCustomerRes, tagId);
                }
            }

            if (tagId == UPLOAD_CUSTOMER_BASEINFO_ASYNC_TAG)
            {
                Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + LOG_UPLOAD_CUSTOMER_BASEINFO_ASYNC_TAG + receivedData);

                // The base-info reply reuses the SyncCustomerResponse shape. Any reply with a
                // non-empty message is treated as answered, and the event carries its success
                // flag, which may be false.
                var updateBaseInfoRes = JsonSerializer.Deserialize<SyncCustomerResponse>(receivedData);
                if (updateBaseInfoRes != null && !string.IsNullOrEmpty(updateBaseInfoRes.message)
                    && UpdateCustomerBaseInfoCompleted != null)
                {
                    UpdateCustomerBaseInfoCompleted(this, new ServiceEventArgs<bool>(updateBaseInfoRes.success));
                }
                else
                {
                    this.FailureResponse(updateBaseInfoRes, tagId);
                }

            }

            if (tagId == UPLOAD_TAXES_INFO_ASYNC_TAG)
            {
                Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + LOG_UPLOAD_TAXES_INFO_ASYNC_TAG + receivedData);

                var updateTaxesInfoRes = JsonSerializer.Deserialize<ResponseBase>(receivedData);
                if (updateTaxesInfoRes != null && UpdateTaxesInfoCompleted != null)
                {
                    // paramId carries the customer id supplied by UpLoadTaxesInfoAsync. When it is
                    // empty, no event of either kind is raised.
                    if (paramId.Count > 0)
                    {
                        string customerID = paramId[0];
                        Customer customer = DALSQLiteFactory.Instance.CreateCustomerStorageInstance().GetCustomerByID(customerID);
                        // The customer is marked synced only when the server reports success and
                        // the customer exists in storage. The completion event fires either way,
                        // so callers should check the response's success field.
                        if (customer != null && updateTaxesInfoRes.success)
                        {
                            customer.KhxxState = SYNC_STATE_TAG;
                            CustomerInfoService service = new CustomerInfoService();
                            service.Update(customer);
                        }

                        UpdateTaxesInfoCompleted(this, new ServiceEventArgs<ResponseBase>(updateTaxesInfoRes));
                    }
                }
                else
                {
                    this.FailureResponse(updateTaxesInfoRes, tagId);
                }
            }
        }

        /// <summary>
        /// Turns a parsed-but-failed reply into a user-facing message. It does nothing, not even
        /// logging, when nobody subscribes to WebErrorOccurred.
        /// </summary>
        private void FailureResponse(ResponseBase res, string tagId)
        {
            if (WebErrorOccurred != null)
            {
                string error = WEB_ERROR_INFO_TAG;
                // Uses the mapped text only for a non-empty errCode present in AppData.ErrorCodes.
                // A null reply or an unknown code falls back to the generic busy message.
                if (res != null && !string.IsNullOrEmpty(res.errCode) && AppData.ErrorCodes.ContainsKey(res.errCode))
                {
                    error = AppData.ErrorCodes[res.errCode];
                }

                Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + tagId + error);
                WebErrorOccurred(this, new ServiceEventArgs<string>(error));
            }
        }

        /// <summary>
        /// Handles failures reported by the HTTP layer. The exception text goes only to the log;
        /// subscribers always receive the generic busy message.
        /// </summary>
        public void HandleFailureResponse(Exception error, string tagId)
        {
            Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + tagId + error.Message);

            if (WebErrorOccurred != null)
            {
                WebErrorOccurred(this, new ServiceEventArgs<string>(WEB_ERROR_INFO_TAG));
            }
        }

        #endregion

        /// <summary>
        /// Clears the cache before requesting a page, so ReceiveResponse can refill it from the
        /// reply.
        /// </summary>
        public void SyncCustomerAsync(int pageIndex, int pageSize)
        {
            Customers.Clear();

            HttpClientManager clientManager = new HttpClientManager();
            clientManager.HttpClientDelegate = this;
            clientManager.TagId = SYNC_CUSTOMER_ASYNC_TAG;

            // The same three fields are sent twice, as a query-style string and as form values;
            // keep the two in step when editing. For example, pageIndex 1 and pageSize 20 give
            // "&pageIndex=1&pageSize=20&nsrlx=2".
            string value = "&pageIndex=" + pageIndex + "&pageSize=" + pageSize + "&nsrlx=2";
            NameValueCollection nameValueCollection = new NameValueCollection
            {
                { "pageIndex", pageIndex.ToString() },
                { "pageSize", pageSize.ToString() }, 
                { "nsrlx", "2" }
            };

            Uri uri = new Uri(AppData.BaseUrl + API_SYNC_CUSTOMER_ASYNC_TAG);
            clientManager.CreateHttpClientForResponse(uri, HttpClientOperation.UploadValueAsync, value, nameValueCollection, null, true);
        }

        public void UpLoadCustomerBaseInfoAsync(CustomerDetail customerDetail)
        {
            // Builds the request from the detail with every field defaulted to empty, then sends
            // its JSON under the "customer" key.
            CustomerBaseInfoRequest request = this.GetCustomerBaseInfoRequest(customerDetail);

            HttpClientManager clientManager = new HttpClientManager();
            clientManager.HttpClientDelegate = this;
            clientManager.TagId = UPLOAD_CUSTOMER_BASEINFO_ASYNC_TAG;

            string value = "customer=" + JsonSerializer.Serialize<CustomerBaseInfoRequest>(request);
            NameValueCollection nameValueCollection = new NameValueCollection
            {
                { "customer", JsonSerializer.Serialize<CustomerBaseInfoRequest>(request) }
            };

            Uri uri = new Uri(AppData.BaseUrl + API_UPLOAD_CUSTOMER_BASEINFO_ASYNC_TAG);
            clientManager.CreateHttpClientForResponse(uri, HttpClientOperation.UploadValueAsync, value, nameValueCollection, null, true);

            // The "↑" marker in the log separates outgoing payloads from the replies logged in
            // ReceiveResponse.
            Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + LOG_UPLOAD_CUSTOMER_BASEINFO_ASYNC_TAG + "↑ customer=" + JsonSerializer.Serialize<CustomerBaseInfoRequest>(request));
        }

        public void UpLoadTaxesInfoAsync(CustomerDetail customerDetail)
        {
            // Builds the tax-item payload for this customer; the reply handler relies on the
            // customer id passed below.
            SzxxRequest request = this.GetSzxxInfoRequest(customerDetail);

            HttpClientManager clientManager = new HttpClientManager();
            clientManager.HttpClientDelegate = this;
            clientManager.TagId = UPLOAD_TAXES_INFO_ASYNC_TAG;

            // areaCode and swjglx are fixed values, repeated identically in the form collection
            // and in the log line.
            string value = "khId=" + customerDetail.id + "&szhdList=" 
                + JsonSerializer.Serialize<SzxxRequest>(request) + "&areaCode=500000&swjglx=1";
            NameValueCollection nameValueCollection = new NameValueCollection
            {
                { "khId", customerDetail.id },
                { "szhdList", JsonSerializer.Serialize<SzxxRequest>(request) },
                { "areaCode", "500000" },
                { "swjglx", "1" }
            };

            // Passed back to ReceiveResponse as paramId, so the reply can be tied to this customer
            // there.
            List<string> paramId = new List<string>() { customerDetail.id };

            Uri uri = new Uri(AppData.BaseUrl + API_UPLOAD_TAXES_INFO_ASYNC_TAG);
            clientManager.CreateHttpClientForResponse(uri, HttpClientOperation.UploadValueAsync, value, nameValueCollection, paramId, true);
            Logger.WriteLog(LogLevel.Info, LOG_FORMAT_TAG + LOG_UPLOAD_TAXES_INFO_ASYNC_TAG + "↑ khId=" + customerDetail.id
                + "&szhd=" + JsonSerializer.Serialize<SzxxRequest>(request) + "&areaCode=500000&swjglx=1");
        }
     
        /// <summary>
        /// Searches only the cached list and returns null when no entry matches.
        /// </summary>
        public Customer GetCustomerByID(string id)
        {
            return CustomerInfoService.Customers.Find(t => t.id == id);
        }

        /// <summary>
        /// Overwrites any states already on the customer with the defaults. On a storage failure it
        /// returns false and leaves the cache unchanged.
        /// </summary>
        public bool Create(Customer customer)
        {
            customer.IsApplyByNetwork = NETWORK_STATE_TAG;
            customer.QcyeState = QCYE_STATE_TAG;
            customer.JxfpState = JXFP_STATE_TAG;
            customer.XxfpState = XXFP_STATE_TAG;
            customer.SbState = SB_STATE_TAG;
            customer.KhxxState = KHXX_STATE_TAG;

            bool isCreateSuccessfully = false;
            if (DALSQLiteFactory.Instance.CreateCustomerStorageInstance().Create(customer))
            {
                Customers.Add(customer);
                isCreateSuccessfully = true;
            }

            return isCreateSuccessfully;
        }

        public bool Update(Customer customer)
        {
            bool isUpdateSuccessfully = false;
            if (DALSQLiteFactory.Instance.CreateCustomerStorageInstance().Update(customer))
            {
                // Copies only the six workflow states into the cached entry; name and other fields
                // keep their cached values. It still returns true when the customer is not cached.
                Customer tempCustomer = Customers.Find(t => t.id == customer.id);
                if (tempCustomer != null)
                {
                    tempCustomer.IsApplyByNetwork = customer.IsApplyByNetwork;
                    tempCustomer.JxfpState = customer.JxfpState;
                    tempCustomer.QcyeState = customer.QcyeState;
                    tempCustomer.SbState = customer.SbState;
                    tempCustomer.XxfpState = customer.XxfpState;
                    tempCustomer.KhxxState = customer.KhxxState;
                }

                isUpdateSuccessfully = true;
            }

            return isUpdateSuccessfully;
        }

        /// <summary>
        /// Maps detail fields onto request fields, passing each through GetDefaultString with an
        /// empty fallback. Several fields are renamed on the way, for example name to nameShort,
        /// DJZCLXMC to qylxCode and zgswjgmc to gszgSwfj.
        /// </summary>
        private CustomerBaseInfoRequest GetCustomerBaseInfoRequest(CustomerDetail detail)
        {
            return new CustomerBaseInfoRequest
            {
                id = detail.id.GetDefaultString(string.Empty),
                faxNo = detail.faxNo.GetDefaultString(string.Empty),
                phoneNo = detail.phoneNo.GetDefaultString(string.Empty),
                address = detail.address.GetDefaultString(string.Empty),
                contact = detail.contact.GetDefaultString(string.Empty),
                fwzysx = detail.fwzysx.GetDefaultString(string.Empty),
                industry = detail.industry.GetDefaultString(string.Empty),
                legalPerson = detail.legalPerson.GetDefaultString(string.Empty),
                mobilePhone = detail.mobilePhone.GetDefaultString(string.Empty),
                nameShort = detail.name.GetDefaultString(string.Empty),
                qq = detail.qq.GetDefaultString(string.Empty),
                qylxCode = detail.DJZCLXMC.GetDefaultString(string.Empty),
                registerDate = detail.registerDate.GetDefaultString(string.Empty),
                startAccountDate = detail.startAccountDate.GetDefaultString(string.Empty),
                weixinNo = detail.weixinNo.GetDefaultString(string.Empty),
                yyzzNo = detail.yyzzNo.GetDefaultString(string.Empty),
                zzjgDm = detail.zzjgDm.GetDefaultString(string.Empty),
                gszgSwfj = detail.zgswjgmc.GetDefaultString(string.Empty),
                gszgswj = detail.zgswjg.GetDefaultString(string.Empty),
                gsSgy = detail.zdsyzdm.GetDefaultString(string.Empty)
            };
        }

        private SzxxRequest GetSzxxInfoRequest(CustomerDetail detail)
        {
            SzxxRequest szxxInfoRequest = new SzxxRequest();
            // "Y" maps to "1"; any other value, including null, maps to "2". The same convention
            // is used throughout GetZzsxx.
            szxxInfoRequest.ywfw_code = (detail.sydlqyCode == "Y") ? "1" : "2";
            szxxInfoRequest.zzsnsrrdlx_code = "ZZSYBNSR";
            szxxInfoRequest.nblb_code = "1";
            szxxInfoRequest.jwsdyjnskdkff_code = "1";

            // For example, other_4 "5" gives "1" and "7" gives "2". Values outside 1 to 7 leave
            // cwbblx_code unset.
            if (detail.other_4 == "1")
            {
                szxxInfoRequest.cwbblx_code = "3";
            }
            else if (detail.other_4 == "3" || detail.other_4 == "4" || detail.other_4 == "5" || detail.other_4 == "6")
            {
                szxxInfoRequest.cwbblx_code = "1";
            }
            else if (detail.other_4 == "2" || detail.other_4 == "7")
            {
                szxxInfoRequest.cwbblx_code = "2";
            }

            szxxInfoRequest.zfjglx_code = "1";
            szxxInfoRequest.yylx_code = detail.xydj;

            // Tax items are appended in a fixed order, 01 then 04 then 03, each only when its flag
            // is "Y". For example, zzs "Y", sds "N" and xfs "Y" yield items 01 and 03, both with
            // bsfs taken from sbzqCode.
            szxxInfoRequest.zsxmList = new List<ZsxmList>();

            if (detail.zzs == "Y")
            {
                this.GetZzsxx(szxxInfoRequest, detail);
            }

            if (detail.sds == "Y")
            {
                this.GetSdsxx(szxxInfoRequest, detail);
            }

            if (detail.xfs == "Y")
            {
                var temp = new ZsxmList();
                temp.bsfs = detail.sbzqCode;
                temp.zsxm = "03";
                temp.zspm = string.Empty;

                szxxInfoRequest.zsxmList.Add(temp);
            }

            return szxxInfoRequest;
        }

        /// <summary>
        /// Fills the zzs-specific flags and appends the 01 tax item. Only called when detail.zzs is
        /// "Y".
        /// </summary>
        private void GetZzsxx(SzxxRequest request, CustomerDetail detail)
        {
            request.fscpyhxcqk_code = (detail.fscpyhxcqkCode == "Y") ? "1" : "2";
            request.sydlqy_code = (detail.sydlqyCode == "Y") ? "1" : "2";
            request.bszzsyxfp_code = (detail.bszzsyxfpCode == "Y") ? "1" : "2";
            request.qyyytrqzzs_code = (detail.qyyytrqzzsCode == "Y") ? "1" : "2";
            request.qyjdclbb_code = (detail.qyjdclbbCode == "Y") ? "1" : "2";
            request.fsncphd_code = (detail.fsncphdCode == "Y") ? "1" : "2";
            request.sysqldse_code = (detail.sysqldseCode == "Y") ? "1" : "2";
            // This flag is taken from wz_gxkg, not from a field named like it.
            request.syysfwce_code = (detail.wz_gxkg == "Y") ? "1" : "2";
            request.ygzsdks_time = detail.ygzsdksTime;

            ZsxmList temp = new ZsxmList();
            temp.bsfs = detail.sbzqCode;
            temp.zsxm = "01";
            temp.zspm = string.Empty;

            request.zsxmList.Add(temp);
        }

        private void GetSdsxx(SzxxRequest request, CustomerDetail detail)
        {
            // nsrsflbCode is numeric here, compared against 1 and 2; any other value skips both
            // branches and leaves these fields unset.
            request.nsrsflb_code = Convert.ToString(detail.nsrsflbCode);
            if (detail.nsrsflbCode == 1)
            {
                request.zsfs_code = detail.zsfsCode;
                if (detail.zsfsCode == "1")
                {
                    request.yjfs_code = detail.yjfsCode;

                    // The code is inverted: "0" gives "1" and "1" gives "0". Any other value
                    // leaves sfhzjnqy_code unset.
                    if (detail.sfhzjnqyCode == "0")
                    {
                        request.sfhzjnqy_code = "1";
                    }
                    else if (detail.sfhzjnqyCode == "1")
                    {
                        request.sfhzjnqy_code = "0";
                    }

                    request.hdzsff_code = string.Empty;
                    request.ynssdejsfs_code = string.Empty;
                }
                else
                {
                    request.yjfs_code = string.Empty;
                    request.sfhzjnqy_code = string.Empty;
                    request.hdzsff_code = detail.other_5;

                    // "1" and "2" pass through unchanged; anything else, including null, becomes
                    // "3". The same mapping is repeated in the wz_taxmanage "2" branch below.
                    if (detail.sdl_hdfs_yj == "1")
                    {
                        request.ynssdejsfs_code = "1";
                    }
                    else if (detail.sdl_hdfs_yj == "2")
                    {
                        request.ynssdejsfs_code = "2";
                    }
                    else
                    {
                        request.ynssdejsfs_code = "3";
                    }
                }
            }
            else if (detail.nsrsflbCode == 2)
            {
                // wz_taxmanage "1" gives zsfs_code "3" with every dependent field blank, and "2"
                // gives "4" with hdzsff taken from other_5. Other values leave all of these fields
                // unset.
                if (detail.wz_taxmanage == "1")
                {
                    request.zsfs_code = "3";
                    request.yjfs_code = string.Empty;
                    request.sfhzjnqy_code = string.Empty;
                    request.hdzsff_code = string.Empty;
                    request.ynssdejsfs_code = string.Empty;
                }
                else if (detail.wz_taxmanage == "2")
                {
                    request.zsfs_code = "4";
                    request.yjfs_code = string.Empty;
                    request.sfhzjnqy_code = string.Empty;
                    request.hdzsff_code = detail.other_5;

                    if (detail.sdl_hdfs_yj == "1")
                    {
                        request.ynssdejsfs_code = "1";
                    }
                    else if (detail.sdl_hdfs_yj == "2")
                    {
                        request.ynssdejsfs_code = "2";
                    }
                    else
                    {
                        request.ynssdejsfs_code = "3";
                    }
                }
            }

            // Set for every nsrsflbCode, outside the branches above, and followed by the 04 tax
            // item.
            request.hzjnqylx_code = detail.hzjnqylxCode;

            ZsxmList temp = new ZsxmList();
            temp.bsfs = detail.sbzqCode;
            temp.zsxm = "04";
            temp.zspm = string.Empty;

            request.zsxmList.Add(temp);
        }
    }
}
