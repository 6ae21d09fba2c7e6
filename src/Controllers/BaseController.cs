/*
 * Base for the API controllers. It holds the connection-string settings, either the default
 * RenraroConnectionStringSettings or injected settings that must not be null. It builds the
 * session info each request uses from those settings and the request identity.
 */
using JetBrains.Annotations;
using Pims;
using Renraro.Data;
using Renraro.Lib.Exceptions;
using System.Web.Http;

namespace Renraro.APIService.Controllers
{
    public class BaseController : ApiController
    {
        protected const int LanguageParameterMaxLength = 7;

        public BaseController()
            : this(new RenraroConnectionStringSettings())
        {
        }

        public BaseController([NotNull] IRenraroConnectionStringSettings connectionStringSettings)
        {
            ArgumentValidation.ThrowIfNull(connectionStringSettings, nameof(connectionStringSettings));
            this.ConnectionStringSettings = connectionStringSettings;
        }

        [NotNull]
        protected IRenraroConnectionStringSettings ConnectionStringSettings
        {
            get;
        }

        [NotNull]
        protected ISesInfo CreateSesInfo()
        {
            // User may be null here; the null-conditional passes a null identity to the factory
            // instead of throwing.
            return SesInfoFactory.CreateSesInfo(this.ConnectionStringSettings, this.User?.Identity);
        }
    }
}
