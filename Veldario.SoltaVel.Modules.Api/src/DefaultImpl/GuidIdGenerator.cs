/*
 * Produces identifiers as freshly generated GUID strings, ignoring the item passed in.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
	public class GuidIdGenerator<T>: IIdGenerator<T>
	{
		public string GenerateId()
		{
			return Guid.NewGuid().ToString();
		}

		public string GenerateId( T item )
		{
			return GenerateId();
		}
	}
}
