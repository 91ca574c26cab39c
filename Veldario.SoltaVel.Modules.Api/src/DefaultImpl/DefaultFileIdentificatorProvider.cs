using System;
using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultFileIdentificatorProvider : IFileIdentificatorProvider
    {
        /// <summary>
        /// One generator for every call: generators made in quick succession are seeded alike and
        /// give the same number.
        /// </summary>
        private static readonly Random rnd = new Random();

        /// <summary>
        /// The result is a random non-negative integer, " - ", then the user id.
        /// </summary>
        public string GetFileIdentificator(string userId, string templateId)
        {
            lock (rnd)
            {
                return String.Format("{0} - {1}", rnd.Next(), userId);
            }
        }

        public void AssignIdentificator(File file, string userId, string templateId)
        {
            file.CommonInfo.Identificator = GetFileIdentificator(userId, templateId);
        }
    }
}
