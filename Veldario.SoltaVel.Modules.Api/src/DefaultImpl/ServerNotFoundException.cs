/*
 * Serializable exception with the usual constructors: none, message, message with inner exception,
 * and a protected one rebuilding it from serialization info and streaming context.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
	[Serializable]
	// ReSharper disable once UnusedMember.Global
	public class ServerNotFoundException : Exception
	{
		public ServerNotFoundException() { }
		public ServerNotFoundException(string message) : base(message) { }
		public ServerNotFoundException(string message, Exception inner) : base(message, inner) { }
		protected ServerNotFoundException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
	}
}
