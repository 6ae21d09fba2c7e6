// Stand-in for the OWIN packages (Owin and Microsoft.Owin.Host.SystemWeb), which can't be had here. The
// module runs the start-up class named by the appSetting "owin:AppStartup" once and hands each request
// to the handlers it registered; there is no OWIN pipeline or environment.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using Owin;

namespace Owin
{
	public interface IAppBuilder
	{
		/// <summary>Adds a handler; it returns true when it has answered the request.</summary>
		void Use(Func<HttpContext, bool> handler);
	}
}

namespace Microsoft.Owin.Host.SystemWeb
{
	/// <summary>Registered in Web.config's httpModules.</summary>
	public class OwinHttpModule : IHttpModule, IAppBuilder
	{
		private static readonly List<Func<HttpContext, bool>> handlers = new List<Func<HttpContext, bool>>();
		private static bool started;

		public void Init(HttpApplication application)
		{
			lock (handlers)
			{
				if (!started)
				{
					started = true;
					Type startup = Type.GetType(ConfigurationManager.AppSettings["owin:AppStartup"], true);
					startup.GetMethod("Configuration").Invoke(Activator.CreateInstance(startup), new object[] { this });
				}
			}
			application.BeginRequest += (sender, e) =>
			{
				if (handlers.Any(handler => handler(application.Context)))
				{
					application.CompleteRequest();
				}
			};
		}

		public void Use(Func<HttpContext, bool> handler)
		{
			handlers.Add(handler);
		}

		public void Dispose()
		{
		}
	}
}
