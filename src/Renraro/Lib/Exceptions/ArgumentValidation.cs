using System;

namespace Renraro.Lib.Exceptions
{
	/// <summary>Argument checks that throw ArgumentException (400 through the exception handler).</summary>
	public static class ArgumentValidation
	{
		public static void ThrowIfNull(object value, string name)
		{
			if (value == null)
			{
				throw new ArgumentNullException(name);
			}
		}

		/// <summary>Throws when the value is given and larger than max; no value passes.</summary>
		public static void ThrowIfLargerThan(int? value, int max, string name, string message)
		{
			if (value > max)
			{
				throw new ArgumentException(message, name);
			}
		}
	}

	/// <summary>The asked-for entity does not exist (404).</summary>
	public class NotFoundException : Exception
	{
		public NotFoundException(string message) : base(message)
		{
		}
	}
}
