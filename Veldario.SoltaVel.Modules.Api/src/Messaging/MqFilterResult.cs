/*
 * Holds three lists of items to update, delete and add. The constructor stores them exactly as
 * given, including null.
 */
using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api.Messaging
{
	public class MqFilterResult<T> where T : class
	{
		public IList<T> ToUpdate { get; private set; }
		public IList<T> ToDelete { get; private set; }
		public IList<T> ToAdd { get; private set; }

		public MqFilterResult(IList<T> toUpdate, IList<T> toDelete, IList<T> toAdd)
		{
			ToAdd = toAdd;
			ToDelete = toDelete;
			ToUpdate = toUpdate;
		}
	}
}
