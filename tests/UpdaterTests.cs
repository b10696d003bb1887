/*
 * Tests start the stub web API server on a free local port, serving a fresh temp release folder
 * that holds the executable copied from the test output. They point SysConf at that server and
 * move the current directory to a work folder inside the release folder. Each form test runs
 * FormUpdate and waits for the launched program's log line. Token tests check ValidToken and
 * CallPostModel failures directly. Parallel runs are disabled because tests change static SysConf
 * fields and the process-wide current directory.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BrasaRio.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Windows.Forms;
    using BrasaRio.Model;
    using BrasaRio.ProjectSetting;
    using BrasaRio.ProjectShared;
    using HungwinLibrary.Model;
    using HungwinLibrary.Network;
    using HungwinLibrary.Util;
    using Xunit;

    public class UpdaterTests : IDisposable
    {
        const string Exe = "RaltetixTemperatureConvert";
        readonly string home = Environment.CurrentDirectory;
        /// <summary>
        /// xUnit creates one instance per test, so each test gets its own folder and server.
        /// </summary>
        readonly string release = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly string url = "http://localhost:" + FreePort() + "/";
        readonly HttpListener server;

        public UpdaterTests()
        {
            Directory.CreateDirectory(Path.Combine(release, Exe));
            // The server reports this file's ProductVersion and zips this folder, so the
            // assertions compare against it.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Exe + ".exe"), Path.Combine(release, Exe, Exe + ".exe"));
            server = WebApiServer.Program.Start(url, release);
            SysConf.WebApiServer = url;
            SysConf.ExecEnv = ExecEnvEnum.Production;
            // Relative paths such as the log file and the program folder resolve inside the work
            // folder; Dispose puts the old directory back.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(release, "work")).FullName;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = home;
            server.Stop();
        }

        static int FreePort()
        {
            // Port 0 lets the OS choose an unused port, which is then released for the caller to
            // bind.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string Now(int addMinutes = 0) => DateTime.Now.AddMinutes(addMinutes).ToString("yyyy/MM/dd HH:mm:ss");

        // 如 Program.Main 執行表單，等到替身寫下記錄
        static FormUpdate RunUntilStarted()
        {
            FormUpdate form = new FormUpdate();
            // Application.Run blocks until the form closes, so the form must close itself for the
            // test to go on.
            Application.Run(form);
            // Polls up to 100 times at 100 ms, about ten seconds, because the launched process
            // writes its log on its own schedule; if the file never appears, ReadAllText throws
            // and the test fails.
            for (int i = 0; i < 100 && !File.Exists(Exe + ".log"); i++)
                Thread.Sleep(100);
            Assert.Contains(Exe, File.ReadAllText(Exe + ".log"));
            return form;
        }

        [Fact]
        public void UpdateDownloadsUnzipsAndStarts()
        {
            RunUntilStarted();
            Assert.Equal(File.ReadAllBytes(Path.Combine(release, Exe, Exe + ".exe")), File.ReadAllBytes(Path.Combine(Exe, Exe + ".exe")));
        }

        [Fact]
        public void UpToDateStartsWithoutDownload()
        {
            Directory.CreateDirectory(Exe);
            File.Copy(Path.Combine(release, Exe, Exe + ".exe"), Path.Combine(Exe, Exe + ".exe"));
            RunUntilStarted();
            // With the same executable already in place, no zip named after the program may be
            // left in the work folder.
            Assert.False(File.Exists(Exe + ".zip"));
        }

        [Fact]
        public void TestEnvironmentAsksTestWebApiServer()
        {
            SysConf.ExecEnv = ExecEnvEnum.Test;
            SysConf.TestWebApiServer = url;
            // Nothing listens on this fresh port, so only the test address can answer the form.
            SysConf.WebApiServer = "http://localhost:" + FreePort() + "/";
            Assert.EndsWith(" (測試環境)", RunUntilStarted().Text);
        }

        [Fact]
        public void ValidTokenAcceptsOnlyFreshTokensOfTheKey()
        {
            string key = SysConf.EncyptKey;
            Assert.Equal("", WebApiUtil.ValidToken(SecurityUtil.Encode3DES(Now(), key), key));
            // A different key makes decryption fail or produce text that does not parse.
            Assert.Equal("Token 無法解讀", WebApiUtil.ValidToken(SecurityUtil.Encode3DES(Now(), "另一把金鑰"), key));
            // Sixty minutes old is past the five-minute window.
            Assert.Equal("Token 已過期", WebApiUtil.ValidToken(SecurityUtil.Encode3DES(Now(-60), key), key));
            Assert.Equal("Token 無法解讀", WebApiUtil.ValidToken("不是 Token", key));
        }

        [Fact]
        public void CallPostModelReturnsErrors()
        {
            ApiModelBase badToken = new ApiModelBase { Token = SecurityUtil.Encode3DES(Now(), "另一把金鑰") };
            // No listener on this port, so the connection error comes back as errMsg.
            Assert.NotEmpty(WebApiUtil.CallPostModel<WebApiModel.GetVersionOut>("http://localhost:" + FreePort() + "/Api/GetWeekTemperatureVersion", badToken).errMsg);
            // The server's own rejection reaches the caller unchanged through the deserialised
            // reply.
            Assert.Equal("Token 無法解讀", WebApiUtil.CallPostModel<WebApiModel.GetVersionOut>(url + "Api/GetWeekTemperatureVersion", badToken).errMsg);
        }
    }
}
