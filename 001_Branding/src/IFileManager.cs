/*
 * Async contract for reading and writing text by file name and saving image bytes to a picture
 * library.
 */
using System.Threading.Tasks;

namespace Branding
{
    public interface IFileManager
    {
        Task<string> ReadAllText(string file);

        Task WriteString(string file, string content);

        Task SavePictureInLibrary(string file, byte[] imageData);
    }
}
