/*
 * A case comment with date, author and body; ToString shows a shortened body preview, or a fixed
 * caption when the body is empty.
 */
using System;

using Veldario.SoltaVel.Modules.Api.Entities.Folders;
using Veldario.SoltaVel.Modules.Api.Entities.Json;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;
using Newtonsoft.Json;
namespace Veldario.SoltaVel.Modules.Api.Entities
{
	/// <summary>
	/// Комментарий к делу.
	/// </summary>
    public sealed class Comment : FileItem
	{
		public Comment()
		{
		}

		/// <summary>
		/// Дата добавления.
		/// </summary>
		public DateTime AddedDate { get; set; }

		/// <summary>
		/// Добавивший комментарий.
		/// </summary>
		public UserInfo Author { get; set; }

		/// <summary>
		/// Текст комментария.
		/// </summary>
		public string Body { get; set; }

        public override string ToString()
        {
            return (!string.IsNullOrEmpty(Body)) ? TrimComment() : "Комментарий";
        }

        private string TrimComment()
        {
            // Bodies under 16 characters are returned whole; a 20-character body becomes its first
            // 14 characters plus "...", 17 in total.
            if (Body.Length < 16)
                return Body;

            return Body.Substring(0, 14) + "...";
        }
        
    }
}
