/*
 * Shared helpers that run an action on a control's UI thread, encrypt text with 3DES under a
 * passphrase, and call a JSON web API with a time-based token check. ApiModelBase carries Token
 * and errMsg, so every reply model reports errors in the same field. CallPostModel never throws:
 * failures in the network call, an HTTP error status or bad JSON all come back as errMsg on a new
 * T. ValidToken works only with tokens that Encode3DES made from a yyyy/MM/dd HH:mm:ss time string
 * under the same key.
 */
namespace HungwinLibrary.Base
{
    public static class ControlExtension
    {
        // 在建立控制項的執行緒上執行動作
        public static void InvokeIfRequired(this Control control, Action action)
        {
            // InvokeRequired is true when the caller is on another thread; Invoke then blocks
            // until the action has finished on the control's thread.
            if (control.InvokeRequired)
                control.Invoke(action);
            else
                action();
        }
    }
}

namespace HungwinLibrary.Model
{
    // Web API 的請求模型，也是各回覆模型的基底
    public class ApiModelBase
    {
        public string Token { get; set; }
        public string errMsg { get; set; }
    }
}

namespace HungwinLibrary.Util
{
    using System.Security.Cryptography;
    using System.Text;

    public static class SecurityUtil
    {
        // 以金鑰文字的 MD5 作為 3DES 金鑰
        static TripleDES Create3DES(string key)
        {
            TripleDES des = TripleDES.Create();
            // MD5 always yields 16 bytes, a valid two-key TripleDES key length, so a passphrase of
            // any length works, and the same passphrase always gives the same key.
            using (MD5 md5 = MD5.Create())
                des.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
            // ECB takes no IV, so decoding needs only the key, and the same text and key always
            // give the same ciphertext.
            des.Mode = CipherMode.ECB;
            return des;
        }

        public static string Encode3DES(string text, string key)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            using (TripleDES des = Create3DES(key))
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
        }

        public static string Decode3DES(string text, string key)
        {
            // Text that is not Base64 throws FormatException here, and a wrong key usually throws
            // on padding in TransformFinalBlock.
            byte[] data = Convert.FromBase64String(text);
            using (TripleDES des = Create3DES(key))
                return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
        }
    }

    public static class StrUtil
    {
        public static string CheckNull(object value, string defaultValue)
        {
            // Only null gets the default; an empty string is returned unchanged.
            return value == null ? defaultValue : value.ToString();
        }
    }
}

namespace HungwinLibrary.Network
{
    using System.Globalization;
    using System.Net;
    using System.Text;
    using HungwinLibrary.Model;
    using HungwinLibrary.Util;
    using Newtonsoft.Json;

    public static class WebApiUtil
    {
        // 以 JSON POST 模型並取回 JSON 回覆；任何錯誤都放進回覆的 errMsg
        public static T CallPostModel<T>(string url, object model) where T : ApiModelBase, new()
        {
            try
            {
                // WebClient 為同步呼叫，在 UI 執行緒上呼叫不會鎖死
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    return JsonConvert.DeserializeObject<T>(client.UploadString(url, JsonConvert.SerializeObject(model)));
                }
            }
            catch (Exception ex)
            {
                // The new() constraint lets the catch build an empty reply whose only content is
                // the exception message.
                return new T { errMsg = ex.Message };
            }
        }

        // Token 須以金鑰解得五分鐘內的時間，通過時回傳空字串
        public static string ValidToken(string token, string key)
        {
            DateTime time;
            try
            {
                time = DateTime.ParseExact(SecurityUtil.Decode3DES(token, key), "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return "Token 無法解讀";
            }
            // Math.Abs accepts times up to five minutes in either direction, so a token four
            // minutes in the future passes and one six minutes old fails; both sides use local
            // time.
            if (Math.Abs((DateTime.Now - time).TotalMinutes) > 5)
                return "Token 已過期";
            // An empty string means the token is valid, and callers test for "".
            return "";
        }
    }
}
