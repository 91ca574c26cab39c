/*
 * A generic envelope that pairs a payload with an id, a creation time and the creating user.
 */
using System;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api
{
	public class RepositoryPackage<T>
	{
		public string Id { get; set; }
		public DateTime CreatedAt { get; set; }
		public UserInfo CreatedBy { get; set; }
		public T Data { get; set; }
	}
}
