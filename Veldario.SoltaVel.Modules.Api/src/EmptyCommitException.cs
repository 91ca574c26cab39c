/*
 * Serializable exception type whose only constructor takes the message text.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api
{
	[Serializable]
	// ReSharper disable once UnusedMember.Global
	public class EmptyCommitException : Exception
	{
		public EmptyCommitException(string message) : base(message) { }
	}
}
