using System;

namespace Pims
{
	/// <summary>A query or call that is faulty as written.</summary>
	public class PDeveloperException : Exception
	{
		public PDeveloperException(string message) : base(message)
		{
		}
	}
}
