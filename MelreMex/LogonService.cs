using System;
using MelreMex.NetworkService;
using MelreMex.Utilities;
using System.Collections.Specialized;
using Common;
using Common.Utilities;

namespace MelreMex
{
    /// <summary>
    /// 登录服务
    /// </summary>
    public class LogonService : IHttpClientDelegate
    {
        private const string LOGIN_ASYNC_TAG = "userauthentication";
        private const string API_LOGIN_ASYNC_TAG = "sdp/yhxx/yhgl/userauthentication";
        private string loginName;
        private string password;

        public event EventHandler<ServiceEventArgs<string>> LoginCompleted;

        #region IHttpClientDelegate Members

        /// <summary>
        /// 接收到服务器响应
        /// </summary>
        /// <param name="receivedData">响应字符串</param>
        /// <param name="tagId">功能类型</param>
        public void ReceiveResponse(string receivedData, string tagId, Common.Model.PjsbInfo pjsbInfo)
        {
            if (tagId == LOGIN_ASYNC_TAG)
            {
                LogonResponse response = JsonSerializer.Deserialize<LogonResponse>(receivedData);
                if (response != null && response.data != null && response.data.token != null && LoginCompleted != null)
                {
                    //微小企业版
                    AppData.Token = response.data.token;
                    AppData.UserName = loginName;
                    AppData.PassWord = password;

                    //1.0接口需要
                    if (!DalmeVel.Services.LoginService.HasLogin)
                    {
                        DalmeVel.Services.AppData.Token = response.data.token;
                        DalmeVel.Services.AppData.UserName = loginName;
                    }
                    LogUtil.LoginLog();

                    LoginCompleted(this, new ServiceEventArgs<string>(response.message));
                }
                else
                {
                    Util.WriteLog("登录失败！");
                }
            }
        }

        /// <summary>
        /// 从服务器获取数据的过程发生异常，需要处理此错误响应
        /// </summary>
        /// <param name="error">异常</param>
        /// <param name="tagId">功能类型</param>
        public void HandleFailureResponse(Exception error, string tagId, Common.Model.PjsbInfo pjsbInfo)
        {
            Util.WriteLog("登录失败。" + error.Message);
        }

        #endregion

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="loginName">登录名</param>
        /// <param name="password">密码</param>
        public void Logon(string loginName, string password)
        {
            HttpClientManager httpClientManager = new HttpClientManager();
            httpClientManager.HttpClientDelegate = this;
            httpClientManager.TagId = LOGIN_ASYNC_TAG;
            this.loginName = loginName;
            this.password = password;

            string passwordHash = Util.GetMd5Hash("[cysalia]" + password);
            string value = "ciphertext=" + Util.GetMd5Hash(loginName + "[cysalia]" + passwordHash) + "&channel=CHANNEL_SAP_WINDOWS_ENTERPRISE";
            NameValueCollection param = new NameValueCollection();
            param.Add("ciphertext", Util.GetMd5Hash(loginName + "[cysalia]" + passwordHash));
            param.Add("channel", "CHANNEL_SAP_WINDOWS_ENTERPRISE");
            httpClientManager.CreateHttpClientForResponse(new Uri(AppData.BaseUrl + API_LOGIN_ASYNC_TAG), HttpClientOperation.UploadValueAsync, value, param, null, null, false);
        }

        static void Service_IsInsertLogRecordSuccess(object sender, ServiceEventArgs<bool> e)
        {
            bool message = e.Result;
        }
    }
}
