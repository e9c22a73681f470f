// Stands in for OpenNETCF.IO.FileEx of the OpenNETCF Smart Device Framework (not served as a package):
// the file calls the callers use, done with this machine's file system.
using System.IO;

namespace OpenNETCF.IO
{
    public static class FileEx
    {
        public static void SetAttributes(string fileName, FileAttributes attributes)
        {
            File.SetAttributes(fileName, attributes);
        }

        // Like the device's DeleteFile, a file that is not there is an error.
        public static void Delete(string fileName)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("File not found", fileName);
            File.Delete(fileName);
        }
    }
}
