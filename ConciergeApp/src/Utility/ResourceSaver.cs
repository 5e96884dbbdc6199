/*
 * Moves a finished temporary file into a target folder under a usable, non-colliding name, and
 * offers a helper that truncates names to a length. saveFile replaces characters the file system
 * forbids with '$', asks getUniqueFullPath for a free path, then moves the file there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using log4net;
using System.Text.RegularExpressions;

namespace ConciergeApp.Utility
{
    public class ResourceSaver : IResourceSaver
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ResourceSaver));

        private static char CONVERT_INVALID_CHAR = '$';
        /// <summary>
        /// Matches a trailing " (n)" suffix, so a renumbered name does not stack brackets.
        /// </summary>
        private static Regex FILE_TAIL_BRACKETS = new Regex(@"\s\([0-9]+\)$");

        /// <summary>
        /// Keeps the first limitLength characters; e.g. "abcdef" with 4 gives "abcd", and text
        /// already that short is returned unchanged.
        /// </summary>
        public string limitNameLength(string targetText, int limitLength)
        {
            int displayTextLength = targetText.Length;
            if (displayTextLength <= limitLength)
            {
                return targetText;
            }

            return targetText.Remove(limitLength, displayTextLength - limitLength);
        }

        public void saveFile(string saveDirectoryFullPath, string fileName, string tempFileFullPath)
        {

            foreach (char invalidChar in Path.GetInvalidFileNameChars())
            {

                fileName = fileName.Replace(invalidChar, CONVERT_INVALID_CHAR);
            }


            // Numbering starts at 1, so the first alternative name gets (2).
            string saveFileFullPath = getUniqueFullPath(saveDirectoryFullPath, fileName, 1);
            if (log.IsInfoEnabled)
            {
                log.InfoFormat("file will move tempFilFullPath = {0}, saveFileFullPath = {1}", tempFileFullPath, saveFileFullPath);
            }

            File.Move(tempFileFullPath, saveFileFullPath);
            if (log.IsInfoEnabled)
            {
                log.InfoFormat("move succeeded");
            }

        }

        /// <summary>
        /// Recurses until a name is free: if "rec.wma" exists it tries "rec (2).wma", then "rec
        /// (3).wma", stripping the previous " (n)" each time. A base name that already ends in "
        /// (n)" loses that suffix when it collides.
        /// </summary>
        private string getUniqueFullPath(string dirName, string fileName, int tailBracketNumber)
        {
            string ext = Path.GetExtension(fileName);
            string basename = Path.GetFileNameWithoutExtension(fileName);


            string candidatePath = Path.Combine(dirName, fileName);
            if (File.Exists(candidatePath))
            {
                basename = FILE_TAIL_BRACKETS.Replace(basename, ""); // remove existing bracket and number

                string newFileName = string.Format("{0} ({1}){2}", basename, ++tailBracketNumber, ext);

                return getUniqueFullPath(dirName, newFileName, tailBracketNumber);

            }
            else
            {
                return candidatePath;
            }
        }
    }
}
