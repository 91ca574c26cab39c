/*
 * Publishes the single file-template dictionary description supplied at construction, both as the
 * full list and through lookup by type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Провайдер описаний справочников из модулей
    /// </summary>
    public class ModulesApiDictionaryProvider : IDictionaryProvider
    {
        private readonly FileTemplateDictionaryDescription fileTemplateDictionaryDescription;

        public ModulesApiDictionaryProvider(FileTemplateDictionaryDescription fileTemplateDictionaryDescription)
        {
            this.fileTemplateDictionaryDescription = fileTemplateDictionaryDescription;
        }

        public IEnumerable<IDictionaryDescription> GetDictionaries()
        {
            // The iterator runs on enumeration and always yields exactly this one description.
            yield return fileTemplateDictionaryDescription;
        }

        public IDictionaryDescription GetDictionariesByType(Type type)
        {
            // Matches on exact Type equality, so base or derived types do not match and any other
            // type yields null.
            if (type == fileTemplateDictionaryDescription.Type)
                return fileTemplateDictionaryDescription;

            return null;
        }
    }
}
