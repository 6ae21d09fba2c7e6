using Newtonsoft.Json.Linq;
using Pims;
using Pims.Web.Authentication;
using System.Web.Http;

namespace Renraro.APIService.Controllers
{
    public class GetVersionController : BaseController
    {
        /// <summary>
        /// Needs authentication even though it only reports the version.
        /// </summary>
        [RenraroApiAuthentication]
        [HttpGet]
        [Route("get-version")]
        public JObject GetVersion()
        {
            // The response is a single field, pimsVersion, holding the named version.
            string pimsVersion = APP.NamedVersion;
            return JObject.FromObject(new { pimsVersion });
        }
    }
}
