/*
 * Fetches the release descriptor from AppData.ServerVersionUrl and reports it through events. Both
 * request methods download the same address as a string; only the tag they set decides how
 * ReceiveResponse treats the XML reply. The version branch writes the server version, release
 * notes and a forced-upgrade flag into AppData, and sets NeedUpgrade on the parsed object before
 * raising GetVersionCompleted. The driver branch passes the parsed object on unchanged. Transport
 * errors reach HandleFailureResponse, which raises WebErrorOccurred with a generic message.
 */
namespace DalmeVel.Services
{
    using System;
    using System.Collections.Generic;
    using DalmeVel.Communication;
    using DalmeVel.Services.Models;
    using DalmeVel.Utilities;

    /// <summary>
    /// 升级服务。
    /// </summary>
    public class VersionService : IHttpClientDelegate
    {
        #region Constant

        /// <summary>
        /// Log Format Tag
        /// </summary>
        private const string LOG_FORMAT_TAG = "DalmeVel.Services,VersionService,";

        /// <summary>
        /// Log GetServerVersionAsync Tag
        /// </summary>
        private const string LOG_GET_SERVER_VERSION_ASYNC_TAG = "GetVersionAsync + ";

        /// <summary>
        /// The tag of GetServerVersionAsync.
        /// </summary>
        private const string GET_SERVER_VERSION_ASYNC_TAG = "GetServerVersionAsync";

        /// <summary>
        /// The tag of GetChromeDriverInfoAsync.
        /// </summary>
        private const string GET_CHROMEDRIVER_INFO_ASYNC = "GetChromeDriverInfoAsync";

        /// <summary>
        /// The error info handler tag.
        /// </summary>
        private const string WEB_ERROR_INFO_TAG = "服务器繁忙，请稍候重试";

        #endregion

        #region Events

        /// <summary>
        /// The event of web error occurs at the operation of asynchronous call of WEB API.
        /// </summary>
        public event EventHandler<ServiceEventArgs<string>> WebErrorOccurred;

        /// <summary>
        /// The event of get version completed.
        /// </summary>
        public event EventHandler<ServiceEventArgs<ResponseVersion>> GetVersionCompleted;

        /// <summary>
        /// The event of get chromedriver info completed.
        /// </summary>
        public event EventHandler<ServiceEventArgs<ResponseVersion>> GetChromeDriverCompleted;

        #endregion

        #region Implement IHttpClientDelegate members

        public void ReceiveResponse(string receivedData, string tagId, List<string> paramId)
        {
            if (tagId == GET_SERVER_VERSION_ASYNC_TAG)
            {
                // 记录日志
                Logger.WriteLog(LogLevel.Trace, LOG_FORMAT_TAG + LOG_GET_SERVER_VERSION_ASYNC_TAG + AppData.ServerVersionUrl);

                // The reply is parsed as XML. A null result ends the branch without raising any
                // event.
                ResponseVersion responseVersion = XmlSerializer.Deserialize<ResponseVersion>(receivedData);
                if (responseVersion != null)
                {
                    // Any exception in the steps below is logged and swallowed, so neither
                    // GetVersionCompleted nor WebErrorOccurred is raised. Causes include a missing
                    // version, content or apiversion value, or a string that Version cannot parse.
                    try
                    {
                        // Removes every lowercase v, so "v1.2.3" becomes "1.2.3". This is stored
                        // before the comparison, so AppData.ServerVersion is updated even when a
                        // later step throws.
                        AppData.ServerVersion = responseVersion.version.Replace("v", string.Empty);
                        // When either version is empty, nothing is compared,
                        // AppData.VersionContent and IsForcibly are left untouched, and no event
                        // is raised.
                        if (!string.IsNullOrEmpty(AppData.ServerVersion) && !string.IsNullOrEmpty(AppData.LocalVersion))
                        {
                            // Compared as versions, segment by segment as numbers: "1.10" is above "1.9"; a
                            // single number such as the default "0" is a major version; a malformed version
                            // throws and is caught below.
                            Version localVersion = new Version(AppData.LocalVersion.Contains(".") ? AppData.LocalVersion : AppData.LocalVersion + ".0");
                            // Version treats a missing part as lower than zero, so a server
                            // "1.2.0" counts as newer than a local "1.2".
                            responseVersion.NeedUpgrade = new Version(AppData.ServerVersion) > localVersion;
                            // Both the full-width full stop and the full-width semicolon become
                            // ASCII semicolons before the text is stored in
                            // AppData.VersionContent.
                            responseVersion.content = responseVersion.content.Replace("。", ";").Replace("；", ";");
                            AppData.VersionContent = responseVersion.content;
                            if (responseVersion.NeedUpgrade)
                            {
                                // IsForcibly is reset only when an upgrade is needed; with no
                                // upgrade it keeps whatever value it already had.
                                AppData.IsForcibly = false;
                                // Forcibly "0" forces the upgrade only when the api version is
                                // above the local one. For example, local 1.2 with apiversion
                                // "v1.2.5" is forced, but with "v1.1" it is not. Any other
                                // Forcibly value, null included, forces the upgrade.
                                if (responseVersion.Forcibly == "0")
                                {
                                    if (new Version(responseVersion.apiversion.Replace("v", string.Empty)) > localVersion)
                                    {
                                        AppData.IsForcibly = true;
                                    }
                                }
                                else
                                {
                                    AppData.IsForcibly = true;
                                }
                            }

                            if (this.GetVersionCompleted != null)
                            {
                                // Raised whether or not an upgrade is needed; handlers read
                                // NeedUpgrade and the AppData flags to decide what to do.
                                this.GetVersionCompleted(this, new ServiceEventArgs<ResponseVersion>(responseVersion));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // 记录日志
                        Logger.WriteLog(LogLevel.Error, ex.Message + ex.StackTrace);
                    }
                }
            }
            else if (tagId == GET_CHROMEDRIVER_INFO_ASYNC)
            {
                // 记录日志
                Logger.WriteLog(LogLevel.Trace, LOG_FORMAT_TAG + LOG_GET_SERVER_VERSION_ASYNC_TAG + AppData.ServerVersionUrl);

                ResponseVersion responseVersion = XmlSerializer.Deserialize<ResponseVersion>(receivedData);
                if (responseVersion != null)
                {
                    // The driver branch does no comparison and writes nothing to AppData; it logs
                    // with the version tag and the same URL.
                    this.GetChromeDriverCompleted?.Invoke(this, new ServiceEventArgs<ResponseVersion>(responseVersion));
                }
            }
        }

        /// <summary>
        /// Handles both tags the same way: the exception message is logged and listeners get only
        /// the generic busy text.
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

        public void GetVersionAsync()
        {
            HttpClientManager httpClient = new HttpClientManager();
            httpClient.HttpClientDelegate = this;
            httpClient.TagId = GET_SERVER_VERSION_ASYNC_TAG;
            // A plain download with no form values; the reply reaches ReceiveResponse under
            // GET_SERVER_VERSION_ASYNC_TAG.
            httpClient.CreateHttpClientForResponse(new Uri(AppData.ServerVersionUrl), HttpClientOperation.DownloadStringAsync, null, null, null, false);
        }

        public void GetChromeDriverInfoAsync()
        {
            HttpClientManager httpClient = new HttpClientManager();
            httpClient.HttpClientDelegate = this;
            httpClient.TagId = GET_CHROMEDRIVER_INFO_ASYNC;
            // Uses the same address as GetVersionAsync and differs only in the tag, so the same
            // document is read and then handled by the driver branch.
            httpClient.CreateHttpClientForResponse(new Uri(AppData.ServerVersionUrl), HttpClientOperation.DownloadStringAsync, null, null, null, false);
        }
    }
}
