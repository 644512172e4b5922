/*
 * Signs a user in to a remote service, runs the follow-up checks that decide whether the login may
 * finish, and keeps a local record of users and their saved passwords. Each public *Async method
 * creates an HttpClientManager with this object as its delegate and a tag. The reply comes back
 * through ReceiveResponse, which switches on that tag, deserializes the JSON, writes session
 * values into the static AppData and raises the matching event. The login methods store the name,
 * password and remember flag in instance fields, and the replies later read those fields. After a
 * successful init or fiscal login, the chain continues with a role request and a Zjjgxx request
 * (the fiscal path fetches user info first), and only then is LoginCompleted raised. Server
 * failures reach WebErrorOccurred through FailureResponse, and transport errors reach it through
 * HandleFailureResponse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DalmeVel.Communication;
using DalmeVel.Models;
using DalmeVel.Services.Models;
using DalmeVel.Utilities;
using Repositories;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.IO;

namespace DalmeVel.Services
{
    /// <summary>
    /// Serves as the delegate of every HttpClientManager it creates, so each reply returns here
    /// carrying the TagId that was set on its manager.
    /// </summary>
    public class LoginService : IHttpClientDelegate
    {
        #region 常量定义
        /// <summary>
        /// 日志输出中的头部信息
        /// </summary>
        private const string LOG_FORMAT_TAG = "DalmeVel.Services,LoginService,";

        #region 日志输入尾部信息
        /// <summary>
        /// 日志输出中的尾部信息
        /// </summary>
        private const string LOG_LOGIN_ASYNC_TAG = " LoginAsync + sdp/yhxx/yhgl/userauthentication ";
        /// <summary>
        /// Each trailing tag is appended to LOG_FORMAT_TAG, followed by the raw reply, an error
        /// code or an error text, to make one log line.
        /// </summary>
        private const string LOG_LOGIN_FISCAL_ASYNC_TAG = " LoginFiscalAsync + sdp/yhxx/yhgl/userauthentication ";
        private const string LOG_GET_USER_ROLE_TAG = " GetUserRoleAsync + /sdp/yhxx/yhgl/getuserrole ";
        private const string LOG_GET_SYSTEM_TIME_TAG = " GetSystemDateAsync + /sdp/stxx/jcxx/getsystemtime ";
        private const string LOG_GET_USER_NAME_TAG = " GetUserNameAsync + sdp/yhxx/yhgl/findbaseuserinfo ";
        private const string LOG_GET_USER_INFO_TAG = " GetUserInfoAsync + sdp/yhxx/yhgl/findbaseuserinfo ";
        private const string LOG_CHANGE_PASSWORD_TAG = " ChangePasswordAsync + sdp/jcgl/yhgl/resetpwd ";
        private const string LOG_GET_ZJJGXX_BYID_TAG = "GetZjjgxxByIdAsync + findbyuserid";
        #endregion
        
        /// <summary>
        /// Http请求返回的序列化类名
        /// </summary>
        private const string LOGIN_ASYNC_TAG = "userauthentication";
        /// <summary>
        /// These tags are the keys that ReceiveResponse switches on. The init and fiscal logins
        /// post to the same path as the plain login, but each uses its own tag, so each reply gets
        /// different handling.
        /// </summary>
        private const string LOGIN_INIT_ASYNC_TAG = "userauthentication_init";
        private const string LOGIN_FISCAL_ASYNC_TAG = "userauthentication_fiscal";
        private const string GET_USER_ROLE_TAG = "getuserrole";
        private const string GET_SYSTEM_TIME_TAG = "getsystemtime";
        private const string GET_USER_NAME_TAG = "findbaseuserinfo";
        /// <summary>
        /// Posts to the same endpoint as GET_USER_NAME_TAG. The separate tag routes the reply to
        /// the full UserInfo event instead of the name-only event.
        /// </summary>
        private const string GET_USER_INFO_TAG = "findbaseuserinfo_full";
        private const string CHANGE_PASSWORD_TAG = "resetpwd";
        private const string GET_ZJJGXX_BYID_TAG = "findbyuserid";

        /// <summary>
        /// 网络异常时返回的错误原因
        /// </summary>
        private const string WEB_ERROR_INFO_TAG = "服务器繁忙，请稍候重试";

        /// <summary>
        /// 请求服务器资源定位所用的SAP后缀名
        /// </summary>
        private const string API_LOGIN_ASYNC_TAG = "sdp/yhxx/yhgl/userauthentication";
        /// <summary>
        /// Each path is appended to AppData.BaseUrl to form the request Uri. This path is the same
        /// as API_LOGIN_ASYNC_TAG.
        /// </summary>
        private const string API_LOGIN_INIT_ASYNC_TAG = "sdp/yhxx/yhgl/userauthentication";
        private const string API_GET_USER_ROLE_TAG = "sdp/yhxx/yhgl/getuserrole";
        private const string API_GET_SYSTEM_TIME_TAG = "sdp/stxx/jcxx/getsystemtime";
        private const string API_GET_USER_NAME_TAG = "sdp/yhxx/yhgl/findbaseuserinfo";
        private const string API_CHANGE_PASSWORD_TAG = "sdp/jcgl/yhgl/resetpwd";
        //初创企业增加自然人企业主登陆获取客户名称增加的变量
        private const string API_GET_ZJJGXX_BYID_TAG = "sdp/jcgl/zjjggl/findbyuserid";
        /// <summary>
        /// GetZjjgxxByIdAsync uses this path instead of API_GET_ZJJGXX_BYID_TAG when the current
        /// roles include PORTAL_QYZ or PORTAL_QYZ_GWS.
        /// </summary>
        private const string API_GET_ZJJGXX_BYID_FORQYZ_TAG = "sdp/jcgl/zjjggl/findFtspZjZjxxByQyUserId4Login";

        /// <summary>
        /// 登录接口中返回码的值
        /// </summary>
        private const string LOGIN_RESPONSE_ERRCODE_1 = "000003";
        private const string LOGIN_RESPONSE_ERRCODE_2 = "000004";

        /// <summary>
        /// 登录接口中返回的提示信息
        /// </summary>
        private const string LOGIN_RESPONSE_ERRINFO_1 = "用户名或密码错误";
        private const string LOGIN_RESPONSE_ERRINFO_2 = "服务器繁忙，请稍候重试";
        /// <summary>
        /// Sent through LoginCompleted on a non-Gray product when the role check finds no role name
        /// outside the four names below.
        /// </summary>
        private const string LOGIN_RESPONSE_ERRINFO_3 = "该用户没有导入数据的权限";

        /// <summary>
        /// 获取用户权限接口中返回的名字中包含的字符串
        /// </summary>
        private const string USER_ROLE_RESPONSE_NAME_1 = "营销人员";
        /// <summary>
        /// In the role check, a user passes only if at least one returned role name differs from
        /// all four of these. On a Gray product, any non-empty role list passes.
        /// </summary>
        private const string USER_ROLE_RESPONSE_NAME_2 = "财务人员";
        private const string USER_ROLE_RESPONSE_NAME_3 = "系统管理员";
        private const string USER_ROLE_RESPONSE_NAME_4 = "企业主";
        #endregion
        #region 私有变量

        /// <summary>
        /// 账户名
        /// </summary>
        private string loginName;

        /// <summary>
        /// 账户密码
        /// </summary>
        private string password;

        /// <summary>
        /// 是否记录密码的标识
        /// </summary>
        private bool isRememberPassword;

        /// <summary>
        /// 登录时订阅的获取用户信息、获取机构信息的处理，再次登录时先取消上一次的，不重复执行
        /// </summary>
        private EventHandler<ServiceEventArgs<UserInfoResponse.UserInfo>> loginUserInfoHandler;
        /// <summary>
        /// The handler lambda stored here captures the local user row and the errorInfo variable
        /// from the ReceiveResponse call that created it, not from the later call that raises the
        /// event.
        /// </summary>
        private EventHandler<ServiceEventArgs<ZjjgInfoResponse>> loginZjjgHandler;

        #endregion

        #region 事件
        /// <summary>
        /// Set to false at the start of each async login. Set to true when a successful login
        /// creates a new local user row.
        /// </summary>
        public static bool Debut { get; set;}

        /// <summary>
        /// Backed by the static hasLogin field, so the value is shared by every LoginService
        /// instance.
        /// </summary>
        public static bool HasLogin {
            get { return hasLogin; }
            set { hasLogin = value; } 
        }

        /// <summary>
        /// Encrypt and Decrypt both use these values, PasswordHash for key derivation and VIKey as
        /// the IV. Changing either one makes stored passwords unreadable. The ASCII bytes of VIKey
        /// are the CBC IV, so VIKey must stay 16 ASCII characters to match the 128-bit block.
        /// </summary>
        private static readonly string PasswordHash = "[PASSWORD_HASH_PLACEHOLDER]";
        private static readonly string VIKey = "IV_PLACEHOLDER16"; 
        private static bool hasLogin = false;

        /// <summary>
        /// 网络异常时产生的事件
        /// </summary>
        public event EventHandler<ServiceEventArgs<string>> WebErrorOccurred;

        /// <summary>
        /// 登录处理完成时产生的事件
        /// </summary>
        public event EventHandler<ServiceEventArgs<string>> LoginCompleted;

        /// <summary>
        /// 获取系统时间处理完成时产生的事件
        /// </summary>
        public event EventHandler<ServiceEventArgs<string>> GetDateCompleted;

        /// <summary>
        /// 获取用户名处理完成时产生的事件
        /// </summary>
        public event EventHandler<ServiceEventArgs<string>> GetUserNameCompleted;

        /// <summary>
        /// 获取用户信息处理完成时产生的事件
        /// </summary>
        public event EventHandler<ServiceEventArgs<UserInfoResponse.UserInfo>> GetUseInfoCompleted;

        /// <summary>
        /// 修改密码处理完成时产生的事件
        /// </summary>
        public event EventHandler<ServiceEventArgs<ResponseBase>> ChangePasswordCompleted;

        /// <summary>
        /// 根据userId获取账套机构信息
        /// </summary>
        public event EventHandler<ServiceEventArgs<ZjjgInfoResponse>> GetZjjgxxByIdCompleted;

        #endregion

        #region 公开函数

        /// <summary>
        /// 接收服务器数据
        /// </summary>
        /// <param name="receivedData"></param>
        public void ReceiveResponse(string receivedData, string tagId,List<string> paramId)
        {
            // On the success paths LoginCompleted receives this empty string. Otherwise it
            // receives a message, so callers read a non-empty value as a reason the login did not
            // finish.
            var errorInfo = string.Empty;
            // Runs before the switch, so the local user row for the last login name is read for
            // every reply tag. The Zjjgxx handler created later uses this row.
            User user = DALSQLiteFactory.Instance.CreateUserStorageInstance().GetUserByLoginName(loginName);

            // The tag tells which request this reply answers. An unknown tag falls through to
            // default and the reply is ignored.
            switch (tagId)
            {
                // Plain login: saves the session, writes the local user row and raises
                // LoginCompleted straight away, with no role or Zjjgxx follow-up.
                case LOGIN_ASYNC_TAG:
                    var loginResponse = JsonSerializer.Deserialize<LoginResponse>(receivedData);
                    // If nothing is subscribed to LoginCompleted, even a valid reply takes the
                    // else branch: the token is not saved and the reply is reported through
                    // FailureResponse.
                    if (loginResponse != null && loginResponse.data != null && LoginCompleted != null)
                    {
                        #region 保存用户信息
                        // These assignments run before success is checked, so a reply that has
                        // data but success false still replaces the static session values.
                        AppData.Token = loginResponse.data.token;
                        AppData.UserName = loginName;
                        AppData.PassWord = password;
                        AppData.MtNo = loginResponse.data.mtNo;
                        AppData.UserID = loginResponse.data.curuserId;
                        #endregion

                        #region 保存登录密码
                        // A first successful login on this machine creates a row. Without
                        // remember, Password is empty and the flag is "1". With remember, Password
                        // holds the encrypted text and the flag is "0".
                        if (user == null && loginResponse.success)
                        {
                            Debut = true;
                            User tempUser = new User()
                            {
                                ID = string.Empty,
                                LoginName = loginName,
                                Password = string.Empty,
                                LastDate = DateTime.Now,
                                IsRememberPassword = "1",
                                IsFirstExtraction = "1",
                                IsInstalledInvoiceExtraction = "0"
                            };

                            if (isRememberPassword)
                            {
                                // Encrypts AppData.PassWord, which was set from the password field
                                // a few lines above.
                                tempUser.Password = Encrypt(AppData.PassWord);
                                tempUser.IsRememberPassword = "0";
                            }

                            DALSQLiteFactory.Instance.CreateUserStorageInstance().Create(tempUser);
                        }

                        // An existing row is updated on each successful login. When remember is
                        // off, the stored encrypted password is cleared.
                        if (user != null && loginResponse.success)
                        {
                            if (isRememberPassword)
                            {
                                user.Password = Encrypt(AppData.PassWord);
                                user.IsRememberPassword = "0";
                            }
                            else
                            {
                                user.Password = string.Empty;
                                user.IsRememberPassword = "1";
                            }

                            DALSQLiteFactory.Instance.CreateUserStorageInstance().Update(user);
                        }


                        #endregion

                        #region 获取角色
                        // On failure, the server's message is used when present. Otherwise the
                        // generic busy text is used and the errCode goes to the log.
                        if (!loginResponse.success)
                        {
                            if (!string.IsNullOrEmpty(loginResponse.message))
                            {
                                errorInfo = loginResponse.message;
                            }
                            else
                            {
                                errorInfo = WEB_ERROR_INFO_TAG;
                                Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_LOGIN_ASYNC_TAG + loginResponse.errCode);
                            }
                        }
                        else
                        {
                            //用户操作记录
                            LogRecordService logRecordService = new LogRecordService();
                            // Records a login operation and a network record, then calls
                            // DeleteLogRecord on the local log store. Unlike the init and fiscal
                            // paths, no WebErrorOccurred forwarding is attached here.
                            logRecordService.InsertLogRecordRequest(LogRecordTypeCode.LoginCode, "");

                            logRecordService.InsertNetworkRecordRequest();
                            DALSQLiteFactory.Instance.CreateLogRecordStorageInstance().DeleteLogRecord();
                        }

                        #endregion

                        if (LoginCompleted != null)
                        {
                            LoginCompleted(this, new ServiceEventArgs<string>(errorInfo));
                        }
                    }
                    else
                    {
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_LOGIN_ASYNC_TAG + receivedData);
                        // loginResponse may be null here, or it may lack data. FailureResponse
                        // handles a null response by falling back to the generic text.
                        FailureResponse(loginResponse, tagId);
                    }
                    break;

                // Init login: no local user row is written in this branch. On success it sends the
                // role request, so LoginCompleted is raised later by the role and Zjjgxx steps.
                case LOGIN_INIT_ASYNC_TAG:
                    var loginResponse_init = JsonSerializer.Deserialize<LoginResponse>(receivedData);
                    if (loginResponse_init != null && loginResponse_init.data != null && LoginCompleted != null)
                    {
                        #region 保存用户信息
                        AppData.Token = loginResponse_init.data.token;
                        AppData.UserName = loginName;
                        AppData.PassWord = password;
                        AppData.MtNo = loginResponse_init.data.mtNo;
                        AppData.UserID = loginResponse_init.data.curuserId;
                        #endregion

                        #region 获取角色
                        if (!loginResponse_init.success)
                        {
                            if (!string.IsNullOrEmpty(loginResponse_init.message))
                            {
                                errorInfo = loginResponse_init.message;
                            }
                            else
                            {
                                errorInfo = WEB_ERROR_INFO_TAG;
                                Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_LOGIN_ASYNC_TAG + loginResponse_init.errCode);
                            }

                            if (LoginCompleted != null)
                            {
                                LoginCompleted(this, new ServiceEventArgs<string>(errorInfo));
                            }
                        }
                        else
                        {
                            // A fresh manager with this object as delegate, so the role reply
                            // returns to ReceiveResponse under GET_USER_ROLE_TAG.
                            var tagRole = new HttpClientManager();
                            tagRole.HttpClientDelegate = this;
                            tagRole.TagId = GET_USER_ROLE_TAG;//记录当前是获取角色的
                            var url2 = new Uri(AppData.BaseUrl + API_GET_USER_ROLE_TAG);
                            tagRole.CreateHttpClientForResponse(url2, HttpClientOperation.DownloadStringAsync, null, null, null, true);

                            //用户操作记录
                            LogRecordService logRecordService = new LogRecordService();
                            logRecordService.InsertLogRecordRequest(LogRecordTypeCode.LoginCode, "");
                            // Passes errors from the log-record service on to this service's
                            // WebErrorOccurred subscribers, with this object as sender.
                            logRecordService.WebErrorOccurred += (sender2, e2) =>
                            {
                                if (WebErrorOccurred != null)
                                {
                                    WebErrorOccurred(this, new ServiceEventArgs<string>(e2.Result));
                                }
                            };

                            logRecordService.InsertNetworkRecordRequest();
                            DALSQLiteFactory.Instance.CreateLogRecordStorageInstance().DeleteLogRecord();
                        }

                        #endregion
                        
                    }
                    else
                    {
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_LOGIN_ASYNC_TAG + receivedData);
                        FailureResponse(loginResponse_init, tagId);
                    }
                    break;

                // Fiscal login: on success it first requests the user info. The handler attached
                // below then decides whether to go on to the role request.
                case LOGIN_FISCAL_ASYNC_TAG:

                    var loginFiscalResponse = JsonSerializer.Deserialize<LoginResponse>(receivedData);
                    if (loginFiscalResponse != null && loginFiscalResponse.data != null && LoginCompleted != null)
                    {
                        #region 保存用户信息
                        AppData.Token = loginFiscalResponse.data.token;
                        AppData.UserName = loginName;
                        AppData.PassWord = password;
                        AppData.MtNo = loginFiscalResponse.data.mtNo;
                        AppData.UserID = loginFiscalResponse.data.curuserId;
                        #endregion

                        if (loginFiscalResponse.success)
                        {
                            // Removing the previous handler before assigning a new one leaves
                            // exactly one subscription across repeated logins. Removing a null
                            // delegate does nothing, so the first login is also fine.
                            GetUseInfoCompleted -= loginUserInfoHandler;
                            loginUserInfoHandler = (sender, e) => {
                                // The user-info event fires even when the reply had no data, so
                                // e.Result can be null. The null-conditional reads then store
                                // null.
                                AppData.UserFullName = e.Result?.userName;
                                AppData.MobilePhone = e.Result?.mobilePhone;

                                if (e.Result != null)
                                {
                                    // A loginCount of "0" ends the login with a message asking for
                                    // a password change, and the role request is not sent.
                                    if (e.Result.loginCount == "0")
                                    {
                                        //如果是初次登录则不跳转界面
                                        LoginCompleted(this, new ServiceEventArgs<string>("初次登录，请先修改密码。"));
                                        return;
                                    }
                                }



                                // For other accounts this continues exactly like the init success
                                // path: role request, login record, network record and local log
                                // cleanup.
                                var tag = new HttpClientManager();
                                tag.HttpClientDelegate = this;
                                tag.TagId = GET_USER_ROLE_TAG;//记录当前是获取角色的
                                var url2 = new Uri(AppData.BaseUrl + API_GET_USER_ROLE_TAG);
                                tag.CreateHttpClientForResponse(url2, HttpClientOperation.DownloadStringAsync, null, null, null, true);

                                //用户操作记录
                                LogRecordService logRecordService = new LogRecordService();
                                logRecordService.InsertLogRecordRequest(LogRecordTypeCode.LoginCode, "");
                                logRecordService.WebErrorOccurred += (sender2, e2) =>
                                {
                                    if (WebErrorOccurred != null)
                                    {
                                        WebErrorOccurred(this, new ServiceEventArgs<string>(e2.Result));
                                    }
                                };
                                
                                logRecordService.InsertNetworkRecordRequest();
                                DALSQLiteFactory.Instance.CreateLogRecordStorageInstance().DeleteLogRecord();
                            };
                            GetUseInfoCompleted += loginUserInfoHandler;

                            // The mtNo from this reply is the same value just stored in
                            // AppData.MtNo.
                            GetUserInfoAsync(loginFiscalResponse.data.mtNo);
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(loginFiscalResponse.message))
                            {
                                errorInfo = loginFiscalResponse.message;
                            }
                            else
                            {
                                errorInfo = WEB_ERROR_INFO_TAG;
                                Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_LOGIN_FISCAL_ASYNC_TAG + loginFiscalResponse.errCode);
                            }

                            // Reached only while LoginCompleted has subscribers, because the
                            // branch condition required it.
                            LoginCompleted(this, new ServiceEventArgs<string>(errorInfo));
                        }
                    }
                    else
                    {
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_LOGIN_FISCAL_ASYNC_TAG + receivedData);
                        FailureResponse(loginFiscalResponse, tagId);
                    }
                    break;

                // Role reply: fills AppData.UserRole, decides whether the user may proceed, and
                // then either requests Zjjgxx or ends the login with a refusal.
                case GET_USER_ROLE_TAG:

                    #region  专用于获取角色的 官网所用的增加方法
                    var getUserRoleResponse = JsonSerializer.Deserialize<UserRolesResponse>(receivedData);
                    if (getUserRoleResponse != null && getUserRoleResponse.data != null)
                    { 
                        #region 判断该用户是否有导入数据的权限
                        //增加企业主权限登录提醒
                        bool flag = false;

                        // Assigned before GetZjjgxxByIdAsync runs, because that method picks its
                        // endpoint by checking roles through AppData.IsExistsUserRole.
                        AppData.UserRole = GetUserRole(getUserRoleResponse.data);

                        // Example: roles named only 财务人员 and 企业主 leave flag false and the login is
                        // refused. Adding any role with another name sets flag true. An empty list
                        // leaves flag false even on a Gray product, because the loop body never
                        // runs.
                        foreach (var data in getUserRoleResponse.data)
                        {
                            if (SystemInfoManager.systemInfo.ProductType == ProductType.Gray)
                            {
                                flag = true;
                                break;
                            }

                            if (data.name != USER_ROLE_RESPONSE_NAME_1//营销人员
                             && data.name != USER_ROLE_RESPONSE_NAME_2//财务人员
                             && data.name != USER_ROLE_RESPONSE_NAME_3//系统管理员
                             && data.name != USER_ROLE_RESPONSE_NAME_4//企业主
                             )
                            {
                                flag = true;
                                break;
                            }
                        }


                        if (flag)
                        {

                            //初创企业获取客户名称

                            GetZjjgxxByIdCompleted -= loginZjjgHandler;
                            // This handler runs later, from the ReceiveResponse call for
                            // GET_ZJJGXX_BYID_TAG. It writes to the errorInfo captured from the
                            // role call and uses the user row read at that time.
                            loginZjjgHandler = (sender, e) =>
                            {
                                // Set before the hzxz check, so a refused account still leaves its
                                // Zjjgxx data in AppData.
                                AppData.ZjjgInfo = e.Result?.data;
                                string hzxz = e.Result?.data?.hzxz ?? string.Empty;
                                // Only hzxz "0", "2" or "4" admits the login and writes the local
                                // row. Any other value, including missing data (treated as an
                                // empty string), gives the not-yet-open message.
                                if (hzxz == "0" || hzxz == "2" || hzxz == "4")//自然人企业主允许登陆
                                {
                                    //初次登录成功需要对本地数据库进行操作
                                    if (user == null)
                                    {
                                        Debut = true;
                                        User tempUser = new User()
                                        {
                                            ID = string.Empty,
                                            LoginName = loginName,
                                            Password = string.Empty,
                                            LastDate = DateTime.Now,
                                            IsRememberPassword = "1",
                                            IsFirstExtraction = "1",
                                            IsInstalledInvoiceExtraction = "0"
                                        };

                                        // With remember on, the password is stored with flag "0".
                                        // On a Gray product without remember, it is still stored
                                        // encrypted but with flag "1". Other products leave
                                        // Password empty.
                                        if (isRememberPassword)
                                        {
                                            tempUser.Password = Encrypt(AppData.PassWord);
                                            tempUser.IsRememberPassword = "0";
                                        }
                                        else if (SystemInfoManager.systemInfo.ProductType == ProductType.Gray)
                                        {
                                            //还是要保存的
                                            tempUser.Password = Encrypt(AppData.PassWord);
                                            tempUser.IsRememberPassword = "1";
                                        }

                                        DALSQLiteFactory.Instance.CreateUserStorageInstance().Create(tempUser);
                                    }
                                    else
                                    {
                                        // The same rules apply to an existing row. The flag
                                        // becomes "1" whenever remember is off, whether or not the
                                        // password is kept.
                                        if (isRememberPassword)
                                        {
                                            user.Password = Encrypt(AppData.PassWord);
                                            user.IsRememberPassword = "0";
                                        }
                                        else
                                        {
                                            //即便是企业主账号仍然保存密码
                                            if (SystemInfoManager.systemInfo.ProductType == ProductType.Gray)
                                            {
                                                user.Password = Encrypt(AppData.PassWord);
                                            }
                                            else
                                            {
                                                user.Password = string.Empty;
                                            }

                                            user.IsRememberPassword = "1";
                                        }

                                        DALSQLiteFactory.Instance.CreateUserStorageInstance().Update(user);
                                    }
                                }
                                else
                                {
                                    errorInfo = "部分功能尚未开放使用，敬请期待！";
                                }


                                // Raised with an empty errorInfo when the account was admitted,
                                // and with the not-yet-open message otherwise.
                                if (LoginCompleted != null)
                                {
                                    LoginCompleted(this, new ServiceEventArgs<string>(errorInfo));
                                }
                            };
                            GetZjjgxxByIdCompleted += loginZjjgHandler;

                            // Uses the curuserId saved from the login reply.
                            GetZjjgxxByIdAsync(AppData.UserID);

                        }
                        else
                        {
                            //增加企业主登录限制
                            if (SystemInfoManager.systemInfo.ProductType == ProductType.Gray)
                            {
                                errorInfo = "登录失败，请使用企业主账号密码登录！";
                            }
                            else
                            {
                                errorInfo = LOGIN_RESPONSE_ERRINFO_3;
                            }


                            if (LoginCompleted != null)
                            {
                                LoginCompleted(this, new ServiceEventArgs<string>(errorInfo));
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_GET_USER_ROLE_TAG + receivedData);
                        FailureResponse(getUserRoleResponse, tagId);
                    }
                    #endregion
                    break;

                // System time: the first six characters are read as yyyyMM, and ConvertDate shifts
                // them back one month before they are stored as AppData.TaxDate.
                case GET_SYSTEM_TIME_TAG:
                    var serverDateResponse = JsonSerializer.Deserialize<ServerDateResponse>(receivedData);
                    if (GetDateCompleted != null && serverDateResponse != null && serverDateResponse.data != null)
                    {
                        if (!string.IsNullOrEmpty(serverDateResponse.data.date))
                        {
                            // A date shorter than six characters cannot be cut here. Callers rely
                            // on the server sending at least year and month first.
                            AppData.TaxDate = ConvertDate(serverDateResponse.data.date.Substring(0, 6));
                            GetDateCompleted(this, new ServiceEventArgs<string>(ConvertDate(serverDateResponse.data.date.Substring(0, 6))));
                        }
                        else
                        {
                            // With an empty server date, the local clock's current month is used,
                            // shifted back one month the same way.
                            AppData.TaxDate = ConvertDate(DateTime.Now.ToString("yyyyMM"));
                            GetDateCompleted(this, new ServiceEventArgs<string>(AppData.TaxDate));
                        }
                    }
                    else
                    {
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_GET_SYSTEM_TIME_TAG + receivedData);
                        FailureResponse(serverDateResponse, tagId);
                    }
                    break;

                case GET_USER_NAME_TAG:
                    var userInfoResponse = JsonSerializer.Deserialize<UserInfoResponse>(receivedData);
                    if (GetUserNameCompleted != null && userInfoResponse != null && userInfoResponse.data != null)
                    {
                        // The event is raised before AppData.CustomerName is assigned, so handlers
                        // that read AppData.CustomerName during the event still see the previous
                        // value.
                        GetUserNameCompleted(this, new ServiceEventArgs<string>(userInfoResponse.data.userName));
                        AppData.CustomerName = userInfoResponse.data.userName;
                    }
                    else
                    {
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_GET_USER_NAME_TAG + receivedData);
                        FailureResponse(userInfoResponse, tagId);
                    }
                    break;

                case GET_USER_INFO_TAG:
                    var userInfoAllResponse = JsonSerializer.Deserialize<UserInfoResponse>(receivedData);
                    // Unlike the name case, data is not required here. A reply without data still
                    // raises the event, with a null Result.
                    if (GetUseInfoCompleted != null && userInfoAllResponse != null)
                    {
                        GetUseInfoCompleted(this, new ServiceEventArgs<UserInfoResponse.UserInfo>(userInfoAllResponse.data));
                    }
                    else
                    {
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_GET_USER_NAME_TAG + receivedData);
                        FailureResponse(userInfoAllResponse, tagId);
                    }
                    break;

                case CHANGE_PASSWORD_TAG:
                    var changePasswordResponse = JsonSerializer.Deserialize<ResponseBase>(receivedData);
                    // The whole ResponseBase is passed on, so subscribers check success and
                    // message themselves.
                    if (ChangePasswordCompleted != null && changePasswordResponse != null)
                    {
                        ChangePasswordCompleted(this, new ServiceEventArgs<ResponseBase>(changePasswordResponse));
                    }
                    else
                    {
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_CHANGE_PASSWORD_TAG + receivedData);
                        FailureResponse(changePasswordResponse, tagId);
                    }
                    break;

                case GET_ZJJGXX_BYID_TAG:
                    var zjjgInfoResponse = JsonSerializer.Deserialize<ZjjgInfoResponse>(receivedData);
                    // Raised even when data is null. The login Zjjgxx handler tolerates that with
                    // null-conditional reads.
                    if (GetZjjgxxByIdCompleted != null && zjjgInfoResponse != null)
                    {
                        GetZjjgxxByIdCompleted(this, new ServiceEventArgs<ZjjgInfoResponse>(zjjgInfoResponse));
                    }
                    else
                    {
                        Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + LOG_GET_ZJJGXX_BYID_TAG + receivedData);
                        FailureResponse(zjjgInfoResponse, tagId);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Parses each role code case-insensitively into UserRole. Codes that match no member are
        /// dropped, a null list gives an empty list, and numeric strings also parse as enum values.
        /// </summary>
        private List<UserRole> GetUserRole(List<UserRolesResponse.UserRolesData> roleDatas)
        {
            List<UserRole> roles = new List<UserRole>();
            if(roleDatas != null)
            {
                foreach (var data in roleDatas)
                {
                    UserRole role;
                    if(Enum.TryParse(data.code, true, out role))
                    {
                        roles.Add(role);
                    }
                }
            }

            return roles;
        }

        /// <summary>
        /// 接收服务器错误信息
        /// </summary>
        /// <param name="res"></param>
        private void FailureResponse(ResponseBase res, string tagId)
        {
            // With no WebErrorOccurred subscribers nothing is reported or logged here. Only the
            // caller's own log line remains.
            if (WebErrorOccurred != null)
            {
                // Precedence is message, then a mapped errCode, then the generic text. Example:
                // errCode found in AppData.ErrorCodes and an empty message gives the mapped text.
                // If both are present, the message wins.
                var errinfo = WEB_ERROR_INFO_TAG;
                if(res != null && !string.IsNullOrEmpty(res.errCode) && AppData.ErrorCodes.ContainsKey(res.errCode))
                {
                    errinfo = AppData.ErrorCodes[res.errCode];
                }

                if(res != null && !string.IsNullOrEmpty(res.message))
                {
                    errinfo = res.message;
                }
                Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + tagId + errinfo);
                WebErrorOccurred(this, new ServiceEventArgs<string>(errinfo));
            }
        }

        /// <summary>
        /// 处理服务器返回的错误信息
        /// </summary>
        /// <param name="error"></param>
        public void HandleFailureResponse(Exception error, String tagId)
        {
            // The exception text goes only to the log. Subscribers always receive the generic busy
            // text.
            Logger.WriteLog(LogLevel.ERROR, LOG_FORMAT_TAG + tagId + error.Message);
            if (WebErrorOccurred != null)
            {
                WebErrorOccurred(this, new ServiceEventArgs<string>(WEB_ERROR_INFO_TAG));
            }
        }

        #region 登录
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="loginName"></param>
        /// <param name="password"></param>
        /// <param name="isRememberPassword"></param>
        public void LoginAsync(string loginName, string password, bool isRememberPassword = false)
        {
            // The credentials are kept in fields because ReceiveResponse reads them later.
            // Starting another login before this reply arrives replaces them, and the earlier
            // reply is then handled with the newer values.
            Debut = false;
            this.loginName = loginName;
            this.password = password;
            this.isRememberPassword = isRememberPassword;
            var tagLogin = new HttpClientManager();
            tagLogin.HttpClientDelegate = this;
            tagLogin.TagId = LOGIN_ASYNC_TAG;

            // Two MD5 rounds: first salt plus password, then name plus salt plus that digest. The
            // request carries only the outer 32-character hex digest and the channel.
            var md5Password = GetMd5Hash("[SALT_PLACEHOLDER]" + this.password);
            // The same two fields are built twice, once as a form string and once as a
            // NameValueCollection, and both are handed to the manager.
            var postData = "ciphertext=" + GetMd5Hash(this.loginName + "[SALT_PLACEHOLDER]" + md5Password) + "&" +
                "channel=CHANNEL_SAP_WINDOWS_INIT";

            // from 服务器登录
            var postValue = new NameValueCollection();
            postValue.Add("ciphertext", GetMd5Hash(this.loginName + "[SALT_PLACEHOLDER]" + md5Password));
            postValue.Add("channel", "CHANNEL_SAP_WINDOWS_INIT");

            var url = new Uri(AppData.BaseUrl + API_LOGIN_ASYNC_TAG);
            tagLogin.CreateHttpClientForResponse(url, HttpClientOperation.UploadValueAsync, postData, postValue, null, false);
        }

        /// <summary>
        /// Same as LoginAsync except for the tag, so the reply goes to the init case, which
        /// continues to the role check.
        /// </summary>
        public void LoginInitAsync(string loginName, string password, bool isRememberPassword = false)
        {
            Debut = false;
            this.loginName = loginName;
            this.password = password;
            this.isRememberPassword = isRememberPassword;
            var tagLogin = new HttpClientManager();
            tagLogin.HttpClientDelegate = this;
            tagLogin.TagId = LOGIN_INIT_ASYNC_TAG;

            var md5Password = GetMd5Hash("[SALT_PLACEHOLDER]" + this.password);
            var postData = "ciphertext=" + GetMd5Hash(this.loginName + "[SALT_PLACEHOLDER]" + md5Password) + "&" +
                "channel=CHANNEL_SAP_WINDOWS_INIT";

            // from 服务器登录
            var postValue = new NameValueCollection();
            postValue.Add("ciphertext", GetMd5Hash(this.loginName + "[SALT_PLACEHOLDER]" + md5Password));
            postValue.Add("channel", "CHANNEL_SAP_WINDOWS_INIT");

            var url = new Uri(AppData.BaseUrl + API_LOGIN_INIT_ASYNC_TAG);
            tagLogin.CreateHttpClientForResponse(url, HttpClientOperation.UploadValueAsync, postData, postValue, null, false);
        }

        #region 三户一体登录
        /// <summary>
        /// 三户一体登录
        /// </summary>
        /// <param name="loginName"></param>
        /// <param name="password"></param>
        /// <param name="isRememberPassword"></param>
        public void LoginFiscalAsync(string loginName, string password, bool isRememberPassword = false)
        {
            // Differs from LoginAsync only in the channel value and the tag, which routes the
            // reply to the user-info-first fiscal path.
            Debut = false;
            this.loginName = loginName;
            this.password = password;
            this.isRememberPassword = isRememberPassword;
            var tagLogin = new HttpClientManager();
            tagLogin.HttpClientDelegate = this;
            tagLogin.TagId = LOGIN_FISCAL_ASYNC_TAG;

            var md5Password = GetMd5Hash("[SALT_PLACEHOLDER]" + this.password);
            var postData = "ciphertext=" + GetMd5Hash(this.loginName + "[SALT_PLACEHOLDER]" + md5Password) + "&" +
                "channel=CHANNEL_SAP_WINDOWS_ENTERPRISE";

            // from 服务器登录
            var postValue = new NameValueCollection();
            postValue.Add("ciphertext", GetMd5Hash(this.loginName + "[SALT_PLACEHOLDER]" + md5Password));
            postValue.Add("channel", "CHANNEL_SAP_WINDOWS_ENTERPRISE");

            var url = new Uri(AppData.BaseUrl + API_LOGIN_ASYNC_TAG);
            tagLogin.CreateHttpClientForResponse(url, HttpClientOperation.UploadValueAsync, postData, postValue, null, false);
        }
        #endregion

        /// <summary>
        /// 登录（同步调用）
        /// </summary>
        /// <param name="loginName"></param>
        /// <param name="password"></param>
        public void LoginInitSyn(string loginName, string password)
        {
            // Blocking variant. It updates only the name and password fields, not the remember
            // flag or Debut, and on a reply with data it saves only the token.
            this.loginName = loginName;
            this.password = password;

            using (HttpClient tempHttpClient = new HttpClient(HttpClient.HttpClientMode.SAP))
            {
                var md5Password = GetMd5Hash("[SALT_PLACEHOLDER]" + this.password);
                var postData = "ciphertext=" + GetMd5Hash(this.loginName + "[SALT_PLACEHOLDER]" + md5Password) + "&" +
                    "channel=CHANNEL_SAP_WINDOWS_INIT";

                // The success flag is not checked. Any reply with data replaces AppData.Token, and
                // a missing reply or missing data raises WebErrorOccurred with the generic text.
                var loginResponse = JsonSerializer.Deserialize<LoginResponse>(tempHttpClient.UploadString(new Uri(AppData.BaseUrl + API_LOGIN_INIT_ASYNC_TAG), postData));

                if (loginResponse != null && loginResponse.data != null)
                {
                    AppData.Token = loginResponse.data.token;
                }
                else
                {
                    if (WebErrorOccurred != null)
                    {
                        WebErrorOccurred(this, new ServiceEventArgs<string>(WEB_ERROR_INFO_TAG));
                    }
                }
            }
        }
        #endregion

        #region 获取系统时间
        /// <summary>
        /// GetSystemDateAsync
        /// </summary>
        public void GetSystemDateAsync()
        {
            // A plain download request. The reply is handled under GET_SYSTEM_TIME_TAG, which
            // raises GetDateCompleted with the shifted month.
            var tag = new HttpClientManager();
            tag.HttpClientDelegate = this;
            tag.TagId = GET_SYSTEM_TIME_TAG;

            var url = new Uri(AppData.BaseUrl + API_GET_SYSTEM_TIME_TAG);
            tag.CreateHttpClientForResponse(url, HttpClientOperation.DownloadStringAsync, null, null, null, true);
        }
        #endregion

        #region 获取用户姓名
        /// <summary>
        /// GetUserNameAsync
        /// </summary>
        public void GetUserNameAsync()
        {
            // The reply is handled under GET_USER_NAME_TAG, which raises only the userName and
            // stores it as AppData.CustomerName.
            var tag = new HttpClientManager();
            tag.HttpClientDelegate = this;
            tag.TagId = GET_USER_NAME_TAG;

            var url = new Uri(AppData.BaseUrl + API_GET_USER_NAME_TAG);
            tag.CreateHttpClientForResponse(url, HttpClientOperation.DownloadStringAsync, null, null, null, true);
        }
        #endregion

        #region 获取用户信息
        /// <summary>
        /// GetUserInfoAsync
        /// </summary>
        public void GetUserInfoAsync(string mtNo)
        {
            var tag = new HttpClientManager();
            tag.HttpClientDelegate = this;
            tag.TagId = GET_USER_INFO_TAG;

            // Same endpoint as GetUserNameAsync, but it posts mtNo and uses the full-info tag, so
            // the whole UserInfo object reaches GetUseInfoCompleted.
            var url = new Uri(AppData.BaseUrl + API_GET_USER_NAME_TAG);

            var postValue = new NameValueCollection();
            postValue.Add("mtNo", mtNo);
            tag.CreateHttpClientForResponse(url, HttpClientOperation.UploadValueAsync, null, postValue, null, true);
        }

        /// <summary>
        /// GetZjjgxxByIdAsync
        /// </summary>
        public void GetZjjgxxByIdAsync(string userId)
        {
            var tag = new HttpClientManager();
            tag.HttpClientDelegate = this;
            tag.TagId = GET_ZJJGXX_BYID_TAG;


            // The endpoint depends on the roles already in AppData, so the role reply must be
            // processed before this call, as the login chain does.
            var apiPath = API_GET_ZJJGXX_BYID_TAG;
            if(AppData.IsExistsUserRole(UserRole.PORTAL_QYZ)|| AppData.IsExistsUserRole(UserRole.PORTAL_QYZ_GWS)
            )
            {
                apiPath = API_GET_ZJJGXX_BYID_FORQYZ_TAG;
            }

            var url = new Uri(AppData.BaseUrl + apiPath);
            tag.CreateHttpClientForResponse(url, HttpClientOperation.DownloadStringAsync, null, null, null, true);
        }
        #endregion

        #region 修改密码
        /// <summary>
        /// ChangePasswordAsync
        /// </summary>
        public void ChangePasswordAsync(string mtNo, string curuserId, string oldPwd, string newPwd)
        {
            // The old and new passwords are posted exactly as passed, with no hashing here. The
            // reply is raised unchanged through ChangePasswordCompleted.
            var tag = new HttpClientManager();
            tag.HttpClientDelegate = this;
            tag.TagId = CHANGE_PASSWORD_TAG;

            var url = new Uri(AppData.BaseUrl + API_CHANGE_PASSWORD_TAG);

            var postValue = new NameValueCollection();
            postValue.Add("mtNo", mtNo);
            postValue.Add("resetpwduserId", curuserId);
            postValue.Add("oldPwd", oldPwd);
            postValue.Add("newPwd", newPwd);
            tag.CreateHttpClientForResponse(url, HttpClientOperation.UploadValueAsync, null, postValue, null, true);
        }
        #endregion

        /// <summary>
        /// 转化时间
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private string ConvertDate(string date)
        {
            // Expects at least six characters, year then month, and returns the previous month in
            // the same form. Example: month 01 of year Y becomes Y-1 with month 12. Month 07
            // becomes "6" and is padded to "06".
            var year = date.Substring(0, 4);
            var month = date.Substring(4, 2);

            if (month == "01")
            {
                year = (int.Parse(year) - 1).ToString();
                month = "12";
            }
            else
            {
                month = (int.Parse(month) - 1).ToString();
            }

            // int.ToString drops leading zeros, so months 1 to 9 need padding back to two digits.
            if (month.Length == 1)
            {
                month = "0" + month;
            }

            return year + month;
        }

        /// <summary>
        /// 密码加密方式
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string GetMd5Hash(string input)
        {
            // Hashes the Encoding.Default bytes of the input, so non-ASCII text can give different
            // digests on platforms with different default encodings. The result is 16 bytes
            // written as 32 lowercase hex characters.
            StringBuilder sBuilder = new StringBuilder();

            using (MD5 md5Hash = MD5.Create())
            {
                byte[] data = md5Hash.ComputeHash(Encoding.Default.GetBytes(input));
                for (int i = 0; i < data.Length; i++)
                {
                    sBuilder.Append(data[i].ToString("x2"));
                }
            }

            return sBuilder.ToString();
        }



        /// <summary>
        /// Encrypt
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        public static string Encrypt(string plainText)
        {
            // Convert the plaintext string to a byte array. 
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);

            // Generate the key from a shared secret and initialization vector. 
            Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(PasswordHash, Encoding.ASCII.GetBytes("[SALT_PLACEHOLDER]"));

            // Get bytes for key.
            byte[] keyBytes = key.GetBytes(32);

            // The key comes from Rfc2898DeriveBytes over PasswordHash and a fixed salt, taking 32
            // bytes for a 256-bit key, with the default 128-bit block. Zero padding means output
            // length is the plaintext byte count rounded up to 16: 5 bytes become 16, and exactly
            // 16 bytes stay 16.
            RijndaelManaged symmetricKey = new RijndaelManaged()
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.Zeros//it can be pkcs7
            };

            // Create an encryptor and start encrypting. 
            ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, Encoding.ASCII.GetBytes(VIKey));

            // cipherBytes is read after FlushFinalBlock. Reading earlier would leave out the last,
            // padded block.
            byte[] cipherBytes;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                    cryptoStream.FlushFinalBlock();

                    // Return encrypted string. 
                    cipherBytes = memoryStream.ToArray();
                    cryptoStream.Close();
                }
                memoryStream.Close();
            }

            // Base64 of the ciphertext: 16 bytes become 24 characters, 32 bytes become 44.
            return Convert.ToBase64String(cipherBytes);
        }

        /// <summary>
        /// Decrypt
        /// </summary>
        /// <param name="encryptedText"></param>
        /// <returns></returns>
        public static string Decrypt(string encryptedText)
        {
            // Convert the encrypted string to a byte array. 
            byte[] cipherTextBytes = Convert.FromBase64String(encryptedText);

            // Generate the key from the shared secret and the salt. 
            Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(PasswordHash, Encoding.ASCII.GetBytes("[SALT_PLACEHOLDER]"));

            // Get bytes for key.
            byte[] keyBytes = key.GetBytes(32);

            // Must derive the same key and IV as Encrypt. Padding is None here, so the zero bytes
            // added by Encrypt survive decryption and are trimmed below.
            RijndaelManaged symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.None };

            // Create a decryptor and start decrypting. 
            ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, Encoding.ASCII.GetBytes(VIKey));

            MemoryStream memoryStream = new MemoryStream(cipherTextBytes);

            CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
            // Without padding removal the plaintext is never longer than the ciphertext, so a
            // buffer of that length is enough, and decryptedCount limits the decoding.
            byte[] plainBytes = new byte[cipherTextBytes.Length];
            int decryptedCount = cryptoStream.Read(plainBytes, 0, plainBytes.Length);

            memoryStream.Close();
            cryptoStream.Close();

            // Return decrypted string. 
            return Encoding.UTF8.GetString(plainBytes, 0, decryptedCount).TrimEnd("\0".ToCharArray());
        }

        #region 获取用户信息
        /// <summary>
        /// GetCurrentUserByID
        /// </summary>
        /// <returns></returns>
        public User GetCurrentUserByID()
        {
            // Looks up the row by the login name saved in AppData.UserName when the last login
            // reply arrived, not by an id.
            return DALSQLiteFactory.Instance.CreateUserStorageInstance().GetUserByLoginName(AppData.UserName);
        }

        /// <summary>
        /// GetUsers
        /// </summary>
        /// <returns></returns>
        public List<User> GetUsers()
        {
            // Returns every locally stored user row, including rows whose saved password was
            // cleared.
            return DALSQLiteFactory.Instance.CreateUserStorageInstance().GetAllUsers();
        }

        /// <summary>
        /// 获取指定登录名的用户
        /// </summary>
        /// <returns></returns>
        public User GetUserByName(string name)
        {
            User user = DALSQLiteFactory.Instance.CreateUserStorageInstance().GetUserByLoginName(name);

            if (user != null)
            {
                return user;
            }

            // When no row matches, a new blank User is returned instead of null, so callers must
            // check its fields rather than test for null.
            return new User();
        }
        #endregion
        #endregion
    }
}
