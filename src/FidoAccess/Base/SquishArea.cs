using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace FidoAccess.Base
{
    /// <summary>
    /// An area kept in a Squish base (PATH.sqd and PATH.sqi).
    /// </summary>
    public class SquishArea : FidoArea
    {
        #region Public Properties

        /// <summary>
        /// The frame offsets of the index, in message order.
        /// </summary>
        public override ICollection Messages
        {
            get
            {
                // Each 12-byte .sqi record starts with the frame's offset in .sqd. A partial
                // record at the end is ignored.
                Byte[] Index = File.ReadAllBytes(Path + ".sqi");
                List<Int32> Offsets = new List<Int32>();
                // Take the offset of each 12-byte record.
                for (Int32 Position = 0; Position + 12 <= Index.Length; Position += 12)
                {
                    Offsets.Add(BitConverter.ToInt32(Index, Position));
                }
                return Offsets;
            }
        }

        public override IEnumerable<Preview> Previews
        {
            get
            {
                Byte[] Data = File.ReadAllBytes(Path + ".sqd");
                foreach (Int32 Frame in Messages)
                {
                    // Skip the frame header to the message header.
                    Int32 Header = Frame + 28;
                    Int32 Control = BitConverter.ToInt32(Data, Frame + 20);
                    // The message length covers the 238-byte header, the control info and the
                    // text. For example, 300 with 40 bytes of control leaves 22 for the text.
                    Int32 Length = BitConverter.ToInt32(Data, Frame + 16) - 238 - Control;
                    yield return new Preview(GetDate(BitConverter.ToUInt16(Data, Header + 164), BitConverter.ToUInt16(Data, Header + 166)),
                        Preview.GetString(Data, Header + 4, 36), Preview.GetString(Data, Header + 40, 36), Preview.GetString(Data, Header + 76, 72),
                        Preview.GetString(Data, Header + 238, Control), Preview.GetString(Data, Header + 238 + Control, Length));
                }
            }
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Convert the DOS date and time words.
        /// </summary>
        private static DateTime GetDate(UInt16 Date, UInt16 Time)
        {
            // The date has the year since 1980 in bits 15-9, the month in 8-5 and the day in 4-0.
            // The time has the hour in 15-11, the minute in 10-5 and seconds/2 in 4-0. A zero date
            // word gives month 0, which DateTime rejects.
            return new DateTime(1980 + (Date >> 9), (Date >> 5) & 15, Date & 31, Time >> 11, (Time >> 5) & 63, (Time & 31) * 2);
        }

        #endregion
    }

}
