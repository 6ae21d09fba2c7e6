/*
 * Serves query results as JSON over two authenticated "data" routes. POST runs a query supplied in
 * the body, and GET runs the query stored for a search feature item, with optional paging. Both
 * create a session from the request identity and pass a PXmlQuery to ExecutePJsonQuery. That
 * method runs the query through RenraroApi with secure security handling and parses the returned
 * text into a JObject. Both routes treat errors the same way: a PDeveloperException becomes 400
 * with its message, and anything else becomes 500 with the exception.
 */
using Newtonsoft.Json.Linq;
using Renraro.Api;
using Pims;
using Pims.Api.Queries;
using Pims.Dal;
using Pims.Web.Authentication;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace Renraro.APIService.Controllers
{
    public class DataController : BaseController
    {
        /// <summary>
        /// Executes a PIMS query, which must be a Renraro API query! XML from enterprise syntax is not allowed for security reasons
        /// </summary>
        /// <param name="query">SQL statement of the query to be executed</param>
        /// <returns>Any data retrieved from a SELECT statement</returns>
        [RenraroApiAuthentication]
        [HttpPost]
        [Route("data")]
        public HttpResponseMessage GetFromQuery([FromBody] JObject query)
        {
            try
            {
                // The bound JObject is null when the body is missing or cannot be read as a JSON
                // object, so this answers 400 before any session is created.
                if (query == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Body could not be parsed as JSON!");
                }

                ISesInfo sesInfo = CreateSesInfo();
                // The body is serialized back to text and parsed only as JSON input; this route
                // offers no XML path.
                PXmlQuery q = new PXmlQuery(query.ToString(), InputType.Json);
                JObject result = ExecutePJsonQuery(q, sesInfo);
                return Request.CreateResponse(HttpStatusCode.OK, result);
            }
            catch (Exception ex)
            {
                if (ex is PDeveloperException)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Renraro query is incorrect! Message: " + ex.Message);
                }
                else
                {
                    return Request.CreateErrorResponse(HttpStatusCode.InternalServerError, ex);
                }
            }

        }

        /// <summary>
        /// Gets data as JSON for a given search feature item
        /// </summary>
        [RenraroApiAuthentication]
        [HttpGet]
        [Route("data")]
        public HttpResponseMessage GetFromSearch([FromUri] int searchId, [FromUri] int? index = null, [FromUri] int? maxCount = null)
        {
            try
            {
                // Ids of zero or below are rejected before any database lookup.
                if (searchId <= 0)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Invalid search feature item id supplied!");
                }

                // Counts how many of the two paging values were supplied. Zero means no paging and
                // two means paging, while exactly one is refused: for example, index=10 without
                // maxCount returns 400.
                int suppliedParameterCount = new[] { index.HasValue, maxCount.HasValue }.Count(b => b);
                if (suppliedParameterCount == 1)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Parameters index and maxCount are required together! Use both or none, to determine pageing in the query!");
                }

                ISesInfo sesInfo = CreateSesInfo();
                PXmlQuery query = getQueryFromSearch(sesInfo, searchId, index, maxCount);
                JObject result = ExecutePJsonQuery(query, sesInfo);
                return Request.CreateResponse(HttpStatusCode.OK, result);
            }
            catch (Exception ex)
            {
                if (ex is PDeveloperException)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Renraro query is incorrect! Message: " + ex.Message);
                }
                else
                {
                    return Request.CreateErrorResponse(HttpStatusCode.InternalServerError, ex);
                }
            }

        }

        private PXmlQuery getQueryFromSearch(ISesInfo sesInfo, int searchItemId, int? index, int? maxCount)
        {
            // The stored query text may be either form. The text is parsed as JSON when
            // TryGetJsonApiMethod returns true, and as XML otherwise.
            string queryXml = sesInfo.DAL.Specs.GetQueryFromSearchFeatureData(searchItemId);

            PXmlQuery query;
            if (RenraroApi.TryGetJsonApiMethod(queryXml))
            {
                query = new PXmlQuery(queryXml, InputType.Json);
            }
            else
            {
                query = new PXmlQuery(queryXml, InputType.Xml);
            }

            // The URL's paging overrides the stored query's Select.Index and Select.MaxCount only
            // when both values are present; the check in GetFromSearch ensures they arrive
            // together or not at all.
            if (index != null && maxCount != null)
            {
                query.Select.Index = index.Value;
                query.Select.MaxCount = maxCount.Value;
            }

            return query;
        }

        private JObject ExecutePJsonQuery(PXmlQuery query, ISesInfo sesInfo)
        {
            RenraroApi renraroApi = new RenraroApi(sesInfo);
            string queryResultString = renraroApi.ExecuteQueryAsJson(query, securityHandling: SecurityHandling.Secure);
            // The query result is text, so Parse throws if it is not a single JSON object, for
            // example an array. That exception lands in the caller's 500 branch.
            return JObject.Parse(queryResultString);
        }
    }
}
