/*
 * Lists a folder's numbered *.msg files in numeric order and turns each into a Preview only as it
 * is enumerated. Previews walks Messages, reads each whole file and cuts the header fields at
 * fixed offsets, leaving the kludge lines in the body for Preview to separate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace FidoAccess.Base
{
    /// <summary>
    /// An area kept as a folder of *.MSG files.
    /// </summary>
    public class MsgArea : FidoArea
    {
        #region Public Properties

        /// <summary>
        /// The N.MSG files, in number order.
        /// </summary>
        public override ICollection Messages
        {
            get
            {
                // Rebuilt from the directory on each access; names that are not whole numbers are
                // skipped, and two names with one number, such as 1.msg and 01.msg, make Add
                // throw.
                SortedList<Int32, String> Files = new SortedList<Int32, String>();
                foreach (String FileName in Directory.GetFiles(Path, "*.msg", new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive }))
                {
                    Int32 Number;
                    if (Int32.TryParse(System.IO.Path.GetFileNameWithoutExtension(FileName), out Number))
                    {
                        Files.Add(Number, FileName);
                    }
                }
                // The keys keep the paths in number order, so 2.msg comes before 10.msg, not after
                // it as in string order.
                return new List<String>(Files.Values);
            }
        }

        public override IEnumerable<Preview> Previews
        {
            get
            {
                foreach (String FileName in Messages)
                {
                    // The kludges argument is empty because this format keeps them inside the
                    // body, and the date text must match the pattern exactly, such as 05 Jan 06
                    // 21:15:42, or ParseExact throws.
                    Byte[] Data = File.ReadAllBytes(FileName);
                    // Read the 190-byte header, then the text to its first NUL.
                    yield return new Preview(DateTime.ParseExact(Preview.GetString(Data, 144, 20), "dd MMM yy  HH:mm:ss", CultureInfo.InvariantCulture),
                        Preview.GetString(Data, 0, 36), Preview.GetString(Data, 36, 36), Preview.GetString(Data, 72, 72),
                        "", Preview.GetString(Data, 190, Data.Length - 190));
                }
            }
        }

        #endregion
    }

}
