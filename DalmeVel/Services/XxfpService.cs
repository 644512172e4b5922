/*
 * Fetches one customer's output invoices for the period in AppData.TaxDate and prepares them for
 * display. SearchAsync posts khId and ssQj through a fresh HttpClientManager tagged
 * SEARCH_XXFP_ASYNC_TAG, and the JSON reply comes back through ReceiveResponse. There each invoice
 * gets a tax rate, dates rewritten as yyyy-MM-dd and normalized amounts. Each detail line gets
 * fields copied from its invoice, a unit price, a total with tax and a percent rate.
 * SearchCompleted then receives the list or null, and WebRequestCompleted receives the parsed
 * response after each search reply.
 */
namespace DalmeVel.Services
{
    using System;
    using System.Collections.Generic;
    using DalmeVel.Communication;
    using DalmeVel.Models;
    using DalmeVel.Services.Models;
    using DalmeVel.Utilities;

    /// <summary>
    /// 销项发票服务。
    /// </summary>
    public class XxfpService : IHttpClientDelegate
    {
        #region Constant

        /// <summary>
        /// Log Format Tag
        /// </summary>
        private const string LOG_FORMAT_TAG = "DalmeVel.Services,XxfpService,";

        /// <summary>
        /// Log SearchAsync Tag
        /// </summary>
        private const string LOG_SEARCH_XXFP_ASYNC_TAG = "SearchAsync + sap/fpxx/xxfp/querybykhid";

        /// <summary>
        /// The tag of SearchXxfpAsync.
        /// </summary>
        private const string SEARCH_XXFP_ASYNC_TAG = "SearchXxfpAsync";

        /// <summary>
        /// The error info handler tag.
        /// </summary>
        private const string WEB_ERROR_INFO_TAG = "服务器繁忙，请稍候重试";

        /// <summary>
        /// The service url address uri(SearchXxfp) tag.
        /// </summary>
        private const string API_SEARCH_XXFP_ASYNC_TAG = "sap/fpxx/xxfp/querybykhid";
        #endregion

        #region Events

        /// <summary>
        /// The event of web error occurs at the operation of asynchronous call of WEB API.
        /// </summary>
        public event EventHandler<ServiceEventArgs<string>> WebErrorOccurred;

        /// <summary>
        /// The event of search completed.
        /// </summary>
        public event EventHandler<ServiceEventArgs<List<Xxfp>>> SearchCompleted;

        /// <summary>
        /// The event of calling WEB service completed.
        /// </summary>
        public event EventHandler<ServiceEventArgs<XxfpResponse>> WebRequestCompleted;

        #endregion

        #region Implement IHttpClientDelegate members

        public void ReceiveResponse(string receivedData, string tagId, List<string> paramId)
        {
            if (tagId == SEARCH_XXFP_ASYNC_TAG)
            {
                // 记录日志
                Logger.WriteLog(LogLevel.Trace, LOG_FORMAT_TAG + LOG_SEARCH_XXFP_ASYNC_TAG + receivedData);

                XxfpResponse xxfpResponse = JsonSerializer.Deserialize<XxfpResponse>(receivedData);
                // Enrichment runs only when the reply parsed, success is set, data is present and
                // SearchCompleted has a handler. Otherwise SearchCompleted, if attached, receives
                // null.
                if (xxfpResponse != null && xxfpResponse.success && xxfpResponse.data != null && xxfpResponse.data != null &&
                    xxfpResponse.data != null && xxfpResponse.data.Count >= 0 && this.SearchCompleted != null)
                {
                    // Collects the non-null invoices in order for the numbering step below; these
                    // are the same objects as in the reply list.
                    List<Xxfp> xxfpList = new List<Xxfp>();
                    foreach (Xxfp info in xxfpResponse.data)
                    {
                        if (info != null)
                        {
                            try
                            {
                                // The header rate is tax over amount, rounded to two decimals and
                                // then scaled to a percent. For example, seHj "25" and jeHj "100"
                                // give "0.25" and then "25%". Values that fail to parse leave
                                // "0%".
                                string sl = (Convert.ToDouble(info.seHj) / Convert.ToDouble(info.jeHj)).ToString("N2");
                                info.sl = (double.Parse(sl) * 100f).ToString() + "%";
                            }
                            catch (Exception ex)
                            {
                                info.sl = "0%";
                                Logger.WriteLog(LogLevel.Error, LOG_FORMAT_TAG + ",ReceiveResponse," + ex.Message);
                            }

                            // Dates are parsed and rewritten as year-month-day; an empty or null
                            // date is left as it is.
                            if (!string.IsNullOrEmpty(info.fpDate))
                            {
                                // 格式化日期
                                info.fpDate = Convert.ToDateTime(info.fpDate).ToString("yyyy-MM-dd");
                            }

                            if (!string.IsNullOrEmpty(info.createDate))
                            {
                                // 格式化日期
                                info.createDate = Convert.ToDateTime(info.createDate).ToString("yyyy-MM-dd");
                            }

                            xxfpList.Add(info);

                            // Amounts are normalized only after the rate is computed, so the rate
                            // above is worked out from the server's raw strings.
                            info.seHj = DataConvertHelper.ConvertToDouble(info.seHj);
                            info.jeHj = DataConvertHelper.ConvertToDouble(info.jeHj);
                        }

                        if (info != null && info.mxList != null && info.mxList.Count > 0)
                        {
                            for (int i = 0; i < info.mxList.Count; i++)
                            {
                                if (info.mxList[i] != null)
                                {
                                    // The header date is already yyyy-MM-dd from the step above,
                                    // so parsing it again yields the same day. An empty header
                                    // date is copied as is.
                                    if (!string.IsNullOrEmpty(info.fpDate))
                                    {
                                        // 格式化日期
                                        info.mxList[i].fpDate = Convert.ToDateTime(info.fpDate).ToString("yyyy-MM-dd");
                                    }
                                    else
                                    {
                                        info.mxList[i].fpDate = info.fpDate;
                                    }

                                    // Each line takes its invoice's number, period, void state and
                                    // jsLx. Its zjZjxxId is filled from the invoice's jzjtLx.
                                    info.mxList[i].fpHm = info.fpHm;
                                    info.mxList[i].ssQj = info.ssQj;
                                    info.mxList[i].zjZjxxId = info.jzjtLx;
                                    info.mxList[i].zfZt = info.zfZt;
                                    info.mxList[i].jsLx = info.jsLx;
                                    try
                                    {
                                        // Unit price is amount over quantity; for example, je
                                        // "300" and num "3" give "100". If either value fails to
                                        // parse, the amount itself is used.
                                        info.mxList[i].dj = (Convert.ToDouble(info.mxList[i].je) / Convert.ToDouble(info.mxList[i].num)).ToString();
                                    }
                                    catch (Exception ex)
                                    {
                                        info.mxList[i].dj = info.mxList[i].je;
                                        Logger.WriteLog(LogLevel.Error, LOG_FORMAT_TAG + ",ReceiveResponse," + ex.Message);
                                    }

                                    try
                                    {
                                        // Total with tax is amount plus tax; for example, "100"
                                        // and "13" give "113". On a parse failure the amount alone
                                        // is kept.
                                        info.mxList[i].jshj = (Convert.ToDouble(info.mxList[i].je) + Convert.ToDouble(info.mxList[i].se)).ToString();
                                    }
                                    catch (Exception ex)
                                    {
                                        info.mxList[i].jshj = info.mxList[i].je;
                                        Logger.WriteLog(LogLevel.Error, LOG_FORMAT_TAG + ",ReceiveResponse," + ex.Message);
                                    }

                                    try
                                    {
                                        // Unlike the header, the line rate comes from the line's
                                        // own sl, kept to four decimals before scaling. For
                                        // example, "0.25" gives "0.2500" and then "25%".
                                        string sl = Convert.ToDouble(info.mxList[i].sl).ToString("0.0000");
                                        info.mxList[i].sl = (double.Parse(sl) * 100f).ToString() + "%";
                                    }
                                    catch (Exception ex)
                                    {
                                        info.mxList[i].sl = "0%";
                                        Logger.WriteLog(LogLevel.Error, LOG_FORMAT_TAG + ",ReceiveResponse," + ex.Message);
                                    }

                                    // se and je are normalized last because the unit price and
                                    // total above read their raw values.
                                    info.mxList[i].se = DataConvertHelper.ConvertToDouble(info.mxList[i].se);
                                    info.mxList[i].je = DataConvertHelper.ConvertToDouble(info.mxList[i].je);
                                }
                            }
                        }
                    }

                    // Numbers run from 1 over non-null invoices only and are written to userId as
                    // text and to number. A null entry in the reply is skipped without leaving a
                    // gap.
                    for (int i = 0; i < xxfpList.Count; i++)
                    {
                        xxfpList[i].userId = (i + 1).ToString();
                        xxfpList[i].number = i + 1;
                    }

                    // The event carries the reply's own list, not xxfpList. Its non-null items
                    // were changed in place, while any null entries stay in it without a number.
                    this.SearchCompleted(this, new ServiceEventArgs<List<Xxfp>>(xxfpResponse.data));
                }
                else if (this.SearchCompleted != null)
                {
                    this.SearchCompleted(this, new ServiceEventArgs<List<Xxfp>>(null));
                }

                // Raised after the search event for every search reply, success or not, with the
                // parsed response, which may be null.
                if (this.WebRequestCompleted != null)
                {
                    this.WebRequestCompleted(this, new ServiceEventArgs<XxfpResponse>(xxfpResponse));
                }
            }
        }

        /// <summary>
        /// Logs the exception message and gives listeners the generic busy text; SearchCompleted
        /// and WebRequestCompleted are not raised on this path.
        /// </summary>
        public void HandleFailureResponse(Exception error, string tagId)
        {
            // 记录日志
            Logger.WriteLog(LogLevel.Trace, LOG_FORMAT_TAG + tagId + error.Message);

            // 启用失败事件
            if (WebErrorOccurred != null)
            {
                WebErrorOccurred(this, new ServiceEventArgs<string>(WEB_ERROR_INFO_TAG));
            }
        }

        #endregion

        /// <summary>
        /// 搜索发票信息。
        /// </summary>
        /// <param name="customerID">客户ID。</param>
        public void SearchAsync(string customerID)
        {
            HttpClientManager httpClient = new HttpClientManager();

            httpClient.HttpClientDelegate = this;
            httpClient.TagId = SEARCH_XXFP_ASYNC_TAG;
            // The period is read from AppData.TaxDate at call time. The string and the collection
            // carry the same two pairs, and the string is what gets logged.
            string strParameter = "khId=" + customerID + "&ssQj=" + AppData.TaxDate;
            System.Collections.Specialized.NameValueCollection nvc =
                new System.Collections.Specialized.NameValueCollection();
            nvc.Add("khId", customerID);
            nvc.Add("ssQj", AppData.TaxDate);
            Uri uri = new Uri(AppData.BaseUrl + API_SEARCH_XXFP_ASYNC_TAG);
            // Posted with UploadValueAsync; the result arrives only through ReceiveResponse and
            // the events.
            httpClient.CreateHttpClientForResponse(uri, HttpClientOperation.UploadValueAsync, strParameter, nvc, null, true);
            Logger.WriteLog(LogLevel.Trace, LOG_FORMAT_TAG + LOG_SEARCH_XXFP_ASYNC_TAG + strParameter);
        }
    }
}
