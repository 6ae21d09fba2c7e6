using System;

namespace Renraro
{
	/// <summary>The request body is of a kind that is not accepted (415).</summary>
	public class UnsupportedMediaTypeException : Exception
	{
		public UnsupportedMediaTypeException(string message) : base(message)
		{
		}
	}

	/// <summary>The application server has written no recent heartbeat, so no job would run (503).</summary>
	public class ApplicationServerNotRunningException : Exception
	{
		public ApplicationServerNotRunningException() : base("The application server is not running")
		{
		}
	}
}
