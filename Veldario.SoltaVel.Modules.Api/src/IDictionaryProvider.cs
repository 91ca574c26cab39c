/*
 * Lists the available dictionary descriptions and looks one up by its element type.
 */
using System;
using System.Collections.Generic;


namespace Veldario.SoltaVel.Modules.Api
{
	public interface IDictionaryProvider
	{
		IEnumerable<IDictionaryDescription> GetDictionaries();
		IDictionaryDescription GetDictionariesByType(Type type);
	}
}
