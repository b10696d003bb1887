/*
 * Reply model for the version query: inherited Token and errMsg, plus Version.
 */
namespace BrasaRio.Model
{
    using HungwinLibrary.Model;

    public class WebApiModel
    {
        // Api/GetWeekTemperatureVersion 的回覆
        public class GetVersionOut : ApiModelBase
        {
            public string Version { get; set; }
        }
    }
}
