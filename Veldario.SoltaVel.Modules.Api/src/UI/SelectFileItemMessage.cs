/*
 * A message naming an item by file id and full rec id. The parameterless constructor allows the
 * object initializers used by the related-item view models.
 */
namespace Veldario.SoltaVel.Modules.Api.UI
{
    public class SelectFileItemMessage
    {
        public SelectFileItemMessage()
        {
        }

        public SelectFileItemMessage(string fileId, string fullRecId)
        {
            FileId = fileId;
            FullRecId = fullRecId;
        }

        public string FullRecId { get; set; }

        public string FileId { get; set; }
    }
}
