// Stand-in for the maker's Unity plugin: text file access, done by the device API's file functions.
namespace SG.Util
{
    public static class FileIO
    {
        /// <summary> Writes (or appends) lines to dir/fileName, creating the folder if needed. Returns true on success. </summary>
        public static bool SaveTxtFile(string dir, string fileName, string[] lines, bool append = false)
        {
            return SGCore.Util.FileIO.SaveTxtFile(dir, fileName, lines, append);
        }

        /// <summary> Reads all lines of a text file. Returns false if it can't be read. </summary>
        public static bool ReadTxtFile(string path, out string[] lines)
        {
            return SGCore.Util.FileIO.ReadTxtFile(path, out lines);
        }
    }
}
