/*
 * Checks a remote Web API for the current version of a converter program, downloads and extracts
 * its zip when the local copy differs, and then launches it. On each timer tick, the startStatus
 * field gates the work so the check runs at most once. A mismatch leads to a streamed download,
 * with progress bar updates, then UnZip, then DoStartExec. A match goes straight to DoStartExec,
 * which starts the executable and closes the form.
 */
namespace BrasaRio
{
    using HungwinLibrary.Base;
    using ICSharpCode.SharpZipLib.Zip;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Net.Http;
    using HungwinLibrary.Network;
    using HungwinLibrary.Util;
    using BrasaRio.ProjectShared;
    using BrasaRio.ProjectSetting;
    using BrasaRio.Model;
    using HungwinLibrary.Model;

    public partial class FormUpdate : Form
    {
        readonly HttpClient httpClient = new HttpClient();
        string apiServer = "";
        string zipName = "";
        string downloadPath = "";
        /// <summary>
        /// -1 before Load or after a failure, 0 once Load has armed the check, 1 once a tick has
        /// begun it; only the value 0 lets timer1_Tick do work.
        /// </summary>
        int startStatus = -1;

        public FormUpdate()
        {
            InitializeComponent();
            progressBar1.Visible = false;
        }

        private void FormUpdate_Load(object sender, EventArgs e)
        {
            apiServer = SysConf.WebApiServer;
            // The base URL is joined directly with "Api/..." and "Download/..." paths below, so
            // either setting must end with a slash.
            if (SysConf.ExecEnv == ExecEnvEnum.Test)
            {
                this.Text += " (測試環境)";
                apiServer = SysConf.TestWebApiServer;
            }
            this.BackColor = Color.FromArgb(53, 71, 128);

            // The timer interval is 1000 ms, so the first check runs about a second after the form
            // loads rather than inside Load itself.
            timer1.Start();
            startStatus = 0;
        }

        private async Task DownloadFileTaskAsync()
        {
            double dTotalBytes;
            byte[] buffer = new byte[1024];
            int intCurrSize;
            int intTempSize;
            int iProgress = 0;

            using (Stream stream = await(await httpClient.GetAsync(downloadPath)).Content.ReadAsStreamAsync())
            {
                // The size is stored as a double so the percentage below uses floating division
                // instead of integer division.
                dTotalBytes = stream.Length;
                intCurrSize = 0;

                using FileStream DestinationStream = new FileStream(zipName  + ".zip", FileMode.Create, FileAccess.Write);
                do
                {
                    intTempSize = stream.Read(buffer, 0, buffer.Length);
                    intCurrSize += intTempSize;
                    // For example, 512 of 2048 bytes gives 512 / 2048.0 * 100 = 25.
                    int iTempProg = Convert.ToInt32(intCurrSize / dTotalBytes * 100.00);
                    // The bar is only touched when the whole percentage rises, so most 1024-byte
                    // reads cause no UI call.
                    if (iTempProg > iProgress)
                    {
                        iProgress = iTempProg;
                        this.InvokeIfRequired(() =>
                        {
                            progressBar1.Value = iProgress;
                        });
                    }
                    // The final read returns 0 and ends the loop without writing anything.
                    if (intTempSize > 0)
                    {
                        DestinationStream.Write(buffer, 0, intTempSize);
                    }
                } while (intTempSize > 0);
                DestinationStream.Close();
            }
            // Extraction starts only after the zip has been fully written and its stream released.
            UnZip(zipName + ".zip");
            DoStartExec();
        }

        private void UnZip(string zipFileName)
        {
            ZipEntry theEntry;
            string baseDir = Path.GetFullPath(Environment.CurrentDirectory);
            // The trailing separator keeps the prefix test below from matching a sibling folder,
            // such as "app2" against "app".
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;
            using ZipInputStream ZipStream = new ZipInputStream(File.Open(zipFileName, FileMode.Open));
            while ((theEntry = ZipStream.GetNextEntry()) != null)
            {
                if (theEntry.IsFile)
                {
                    string entryPath = Path.GetFullPath(Path.Combine(baseDir, theEntry.Name));
                    // Entries whose resolved path falls outside the working directory are skipped.
                    if (!entryPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                        continue;
                    FileInfo fi = new FileInfo(entryPath);
                    if (fi.Directory.Exists == false)
                        fi.Directory.Create();
                    using FileStream streamWriter = fi.Create();
                    // ZipInputStream reads only the current entry's data, so this copies exactly
                    // one file.
                    ZipStream.CopyTo(streamWriter);
                    streamWriter.Close();
                }
            }
            ZipStream.Close();

        }

        private void DoStartExec()
        {
            // The executable is expected at <working dir>\<zipName>\<zipName>.exe, the layout the
            // zip extracts to and the layout the version check reads.
            ProcessStartInfo processStartInfo = new ProcessStartInfo(Environment.CurrentDirectory + "\\" + zipName + "\\" + zipName + ".exe");
            using (Process process = new Process())
            {
                process.StartInfo = processStartInfo;
                process.Start();
            }
            // Closing this form ends Application.Run in Program, while the started process keeps
            // running.
            this.Close();
        }

        private async void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                if (startStatus == 0)
                {
                    // The status is set before any await, so ticks that fire during the download
                    // do nothing.
                    startStatus = 1;
                    //取得版本號
                    ApiModelBase apiModel = new ApiModelBase();
                    // The token is the current timestamp encoded with the shared key.
                    apiModel.Token = SecurityUtil.Encode3DES(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), SysConf.EncyptKey);
                    var rtn = WebApiUtil.CallPostModel<WebApiModel.GetVersionOut>(apiServer + "Api/GetWeekTemperatureVersion", apiModel);
                    if (!string.IsNullOrEmpty(rtn.errMsg))
                    {
                        startStatus = -1;
                        MessageBox.Show(rtn.errMsg);
                        return;
                    }
                    // An empty string means the returned token passed validation.
                    string szChkRtn = WebApiUtil.ValidToken(rtn.Token, SysConf.EncyptKey);
                    if (szChkRtn != "")
                    {
                        startStatus = -1;
                        MessageBox.Show(szChkRtn);
                        return;
                    }
                    string szFile = @"RaltetixTemperatureConvert/RaltetixTemperatureConvert.exe";
                    this.zipName = "RaltetixTemperatureConvert";
                    string szFileVer = "";
                    // If the file is missing, the version stays empty and never equals the
                    // server's version, so a download is forced.
                    if (File.Exists(szFile))
                    {
                        szFileVer = StrUtil.CheckNull(FileVersionInfo.GetVersionInfo(szFile).ProductVersion, "");
                    }
                    if (szFileVer != rtn.Version)
                    {
                        downloadPath = apiServer + "Download/" + zipName + ".zip";
                        this.progressBar1.Visible = true;

                        await DownloadFileTaskAsync();
                    }
                    else
                        DoStartExec();
                }
            }
            catch (Exception ex)
            {
                // Any failure shows the message and closes the form without launching anything.
                startStatus = -1;
                MessageBox.Show(ex.Message);
                this.Close();
            }
        }
    }
}
