/*
 * Queues an action through ActionsExecutionQueueDb from an authenticated POST that names an action
 * id and may carry a JSON body, and returns the queue call's result in a JSON object. The body is
 * converted to XML first. The caller's identity name is recorded with the request; if the
 * principal is missing or the name is empty, the request fails with an exception before
 * CreateActionToExecute is called.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pims.Dal;
using Pims.Dal.ActionsQueue;
using Pims.Web.Authentication;
using System;
using System.Security.Principal;
using System.Web.Http;

namespace Renraro.APIService.Controllers
{
    public class ActionController : BaseController
    {
        [RenraroApiAuthentication]
        [HttpPost]
        [Route("execute-action/{actionId}")]
        public JObject ExecuteAction([FromUri] int actionId, [FromBody] JObject actionInput)
        {
            System.Xml.Linq.XDocument actionInputXml = null;

            if (actionInput != null)
            {
                // Json.NET requires a single top-level property here, so a body like
                // {"input":{...}} becomes an <input> root element, and a body with two top-level
                // properties throws. With no body, null XML is queued.
                actionInputXml = JsonConvert.DeserializeXNode(actionInput.ToString());
            }

            return JObject.FromObject(
                    new
                    {
                        actionQueueId = new ActionsExecutionQueueDb(ConnectionStringSettings.DatabaseConnectionString).CreateActionToExecute(ActionsQueueSource.ApiCall, 0, actionId,
                            getUsername(),
                            actionInputXml
                        )
                    });
        }

        /// <summary>
        /// Reads the principal for the current request and throws a plain Exception if there is
        /// none or its identity name is null or empty, so a queued action always carries a
        /// non-empty user name.
        /// </summary>
        private string getUsername()
        {
            IPrincipal user = User;

            if (user == null)
            {
                throw new Exception("IPrincipal user undefined!");
            }

            if (string.IsNullOrEmpty(user.Identity.Name))
            {
                throw new Exception("Username undefined!");
            }

            return user.Identity.Name;
        }
    }
}
