using System;

namespace MelroLia
{
	/// <summary>
	/// Exception thrown when an email account requires interactive user authentication (e.g., MFA).
	/// </summary>
	public class InteractiveAuthRequiredException : Exception
	{
		private readonly string username;
		public InteractiveAuthRequiredException(string username) : base($"Email account '{username}' requires interactive authentication.")
		{
			// Null becomes empty so Username never returns null; the message shows '' either way.
			this.username = username ?? string.Empty;
		}

		public string Username => username;
	}
}
