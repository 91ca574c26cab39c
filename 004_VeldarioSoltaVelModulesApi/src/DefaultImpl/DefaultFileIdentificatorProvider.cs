using System;
using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultFileIdentificatorProvider : IFileIdentificatorProvider
    {
        /// <summary>
        /// The result is a random non-negative integer, " - ", then the user id.
        /// </summary>
        public string GetFileIdentificator(string userId, string templateId)
        {
            Random rnd = new Random();
            var id = String.Format("{0} - {1}", rnd.Next(), userId);
            return id;
        }

        public void AssignIdentificator(File file, string userId, string templateId)
        {
            file.CommonInfo.Identificator = GetFileIdentificator(userId, templateId);
        }
    }
}
