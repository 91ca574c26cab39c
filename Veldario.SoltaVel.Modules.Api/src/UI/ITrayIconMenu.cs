/*
 * Contract for a group of menu items with a numeric order and a flag marking it as separate.
 */
using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api.UI
{
	public interface ITrayIconMenu
	{
		double Order { get; }
		bool IsSeparate { get; }
		IEnumerable<ITrayIconMenuItem> Items { get; }
	}
}
