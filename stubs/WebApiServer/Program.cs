// 替身：公司的 Web API 伺服器，只提供更新程式呼叫的版本查詢與下載
// 用法：WebApiServer.exe http://localhost:5080/ 發行資料夾
namespace WebApiServer
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Threading;
    using BrasaRio.Model;
    using BrasaRio.ProjectSetting;
    using HungwinLibrary.Model;
    using HungwinLibrary.Network;
    using HungwinLibrary.Util;
    using ICSharpCode.SharpZipLib.Zip;
    using Newtonsoft.Json;

    public static class Program
    {
        static void Main(string[] args)
        {
            Start(args[0], args[1]);
            Console.WriteLine("WebApiServer 在 " + args[0] + " 服務中");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(string prefix, string releaseDir)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try { Handle(listener.GetContext(), releaseDir); }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Handle(HttpListenerContext context, string releaseDir)
        {
            string path = context.Request.Url.AbsolutePath;
            string name = Path.GetFileNameWithoutExtension(path);
            string dir = Path.Combine(releaseDir, name);
            byte[] body = new byte[0];
            if (context.Request.HttpMethod == "POST" && path == "/Api/GetWeekTemperatureVersion")
            {
                ApiModelBase input = JsonConvert.DeserializeObject<ApiModelBase>(new StreamReader(context.Request.InputStream).ReadToEnd());
                WebApiModel.GetVersionOut rtn = new WebApiModel.GetVersionOut();
                rtn.errMsg = WebApiUtil.ValidToken(input.Token, SysConf.EncyptKey);
                if (rtn.errMsg == "")
                {
                    rtn.Token = SecurityUtil.Encode3DES(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), SysConf.EncyptKey);
                    rtn.Version = FileVersionInfo.GetVersionInfo(Path.Combine(releaseDir, "RaltetixTemperatureConvert", "RaltetixTemperatureConvert.exe")).ProductVersion;
                }
                body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(rtn));
            }
            else if (context.Request.HttpMethod == "GET" && path == "/Download/" + name + ".zip" && Directory.Exists(dir))
            {
                // 直接寫入不可定位的回應串流，各項目的大小記在資料之後
                using (ZipOutputStream zipStream = new ZipOutputStream(context.Response.OutputStream) { IsStreamOwner = false })
                {
                    foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                    {
                        zipStream.PutNextEntry(new ZipEntry(name + "/" + file.Substring(dir.Length + 1)));
                        byte[] data = File.ReadAllBytes(file);
                        zipStream.Write(data, 0, data.Length);
                    }
                }
            }
            else
                context.Response.StatusCode = 404;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
