/*
 * A message naming an item by file id and full rec id, set in the constructor and writable
 * afterwards.
 */
namespace Veldario.SoltaVel.Modules.Api.UI
{
    public class LazySelectFileItemMessage 
    {
        public LazySelectFileItemMessage(string fileId, string fullRecId)
        {
            FileId = fileId;
            FullRecId = fullRecId;
        }

        public string FullRecId { get; set; }
        public string FileId { get; set; }
    }
}
