// 替身：更新程式所啟動的 RaltetixTemperatureConvert，只在目前資料夾的記錄檔加上一行版本，讓人看得出它已啟動
namespace RaltetixTemperatureConvert
{
    using System;
    using System.IO;

    static class Program
    {
        static void Main()
        {
            File.AppendAllText("RaltetixTemperatureConvert.log", "RaltetixTemperatureConvert " + typeof(Program).Assembly.GetName().Version + " 已啟動" + Environment.NewLine);
        }
    }
}
