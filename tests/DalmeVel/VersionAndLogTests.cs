using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalmeVel.Models;
using DalmeVel.Services;
using DalmeVel.Services.Models;
using Xunit;

namespace Tests.DalmeVel
{
    [Collection("Server")]
    public class VersionAndLogTests
    {
        private readonly ServerFixture server;

        public VersionAndLogTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void NewerVersionBelowTheApiVersionForcesTheUpgrade()
        {
            File.WriteAllText(Path.Combine(server.UpdateFolder, "FtspWindowsClient_Init_Installer.xml"),
                "<ResponseVersion><version>v2.1.0</version><content>修复登录。新增同步；优化</content><apiversion>v2.0.0</apiversion><Forcibly>0</Forcibly></ResponseVersion>");
            AppData.LocalVersion = "1.9.0";
            var service = new VersionService();
            ResponseVersion version = null;
            service.GetVersionCompleted += (s, e) => version = e.Result;
            service.GetVersionAsync();

            Assert.True(ServerFixture.WaitFor(() => version).NeedUpgrade);
            Assert.Equal("2.1.0", AppData.ServerVersion);
            Assert.True(AppData.IsForcibly);
            Assert.Equal("修复登录;新增同步;优化", AppData.VersionContent);
        }

        [Theory]
        [InlineData("1.9.0", "1.9.0", "1.10.0", false, false)]
        [InlineData("2.0.0", "1.10.0", "1.9.0", true, true)]
        [InlineData("1.0.1", "1.0.0", "0", true, true)]
        public void VersionsWithATwoDigitSegmentCompareAsNumbers(string server, string api, string local, bool upgrade, bool forcibly)
        {
            File.WriteAllText(Path.Combine(this.server.UpdateFolder, "FtspWindowsClient_Init_Installer.xml"),
                "<ResponseVersion><version>v" + server + "</version><content>修复登录</content><apiversion>v" + api + "</apiversion><Forcibly>0</Forcibly></ResponseVersion>");
            AppData.LocalVersion = local;
            AppData.IsForcibly = false;
            var service = new VersionService();
            ResponseVersion version = null;
            service.GetVersionCompleted += (s, e) => version = e.Result;
            service.GetVersionAsync();

            Assert.Equal(upgrade, ServerFixture.WaitFor(() => version).NeedUpgrade);
            Assert.Equal(forcibly, AppData.IsForcibly);
        }

        [Fact]
        public void LogRecordIsUploadedWithTheDevice()
        {
            new LoginService().LoginInitSyn("kuaiji01", "Abc12345");
            var service = new LogRecordService();
            bool? success = null;
            service.IsInsertLogRecordSuccess += (s, e) => success = e.Result;
            service.InsertLogRecordRequest(LogRecordTypeCode.InnerErrorCode, "日志内容");

            for (int i = 0; i < 200 && success == null; i++)
            {
                System.Threading.Thread.Sleep(50);
            }
            Assert.True(success);
            var log = (Dictionary<string, object>)server.Store("sdp/stxx/jcxx/insertlog").Last()["log"];
            var entry = (Dictionary<string, object>)((object[])log["logs"])[0];
            Assert.Equal("日志内容", entry["content"]);
            Assert.Equal(LogRecordTypeCode.InnerErrorCode.ToString(), entry["logType"]);
            Assert.True(((Dictionary<string, object>)log["device"]).ContainsKey("mac"));
        }

        [Fact]
        public void TaobaoLookupAnswersThisMachinesRegion()
        {
            if (!ServerFixture.AnswersTaobao)
            {
                return; // only where /etc/hosts points the lookup host at this machine, as .ci/run does
            }
            var service = new IpInfosApiService();
            string json = null;
            service.AsyncGetTbIpInfosByJsonCompleted += (s, e) => json = e.Result;
            service.AsyncGetTbIpInfos();
            Assert.Contains("重庆市", ServerFixture.WaitFor(() => json));

            // a caller listening only for the model: its JSON lookup raises nothing, its model lookup is answered
            var modelOnly = new IpInfosApiService();
            TbIpInfo model = null;
            modelOnly.AsyncGetTbIpInfosByModelCompleted += (s, e) => model = e.Result;
            modelOnly.AsyncGetTbIpInfos();
            modelOnly.AsyncGetTbIpInfos("myip", IpInfosApiService.ReturnType.MODEL);
            Assert.NotNull(ServerFixture.WaitFor(() => model));
        }
    }
}
