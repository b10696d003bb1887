/*
 * Reads appSettings once, on first use of SysConf, into public static fields that code and tests
 * can overwrite at runtime.
 */
namespace BrasaRio.ProjectShared
{
    public enum ExecEnvEnum
    {
        Production,
        Test
    }
}

namespace BrasaRio.ProjectSetting
{
    using System.Configuration;
    using BrasaRio.ProjectShared;

    // 系統設定，取自 App.config 的 appSettings
    public static class SysConf
    {
        public static string WebApiServer = ConfigurationManager.AppSettings["WebApiServer"];
        public static string TestWebApiServer = ConfigurationManager.AppSettings["TestWebApiServer"];
        /// <summary>
        /// Enum.Parse is case-sensitive and throws on a missing or unknown ExecEnv value, which
        /// breaks the type's initialisation.
        /// </summary>
        public static ExecEnvEnum ExecEnv = (ExecEnvEnum)Enum.Parse(typeof(ExecEnvEnum), ConfigurationManager.AppSettings["ExecEnv"]);
        public static string EncyptKey = ConfigurationManager.AppSettings["EncyptKey"];
    }
}
