using System;
using System.Security.Cryptography;
using System.Text;

namespace FidoAccess.Base
{
    /// <summary>
    /// A message read from a message base.
    /// </summary>
    public class Preview
    {
        #region Public Members

        public DateTime Date;
        public String From;
        public String To;
        public String Subject;
        // The message's text without kludges.
        public String Text = "";
        // The MSGID kludge's value.
        public String MessageID = "";

        #endregion
        #region Constructors

        /// <summary>
        /// Runs before any use of Preview, the static GetString included, so code page 866 resolves
        /// in every path.
        /// </summary>
        static Preview()
        {
            // Register the DOS code pages.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Construct a message from its header's fields, its kludges and its text.
        /// </summary>
        internal Preview(DateTime Date, String From, String To, String Subject, String Kludges, String Body)
        {
            this.Date = Date;
            this.From = From;
            this.To = To;
            this.Subject = Subject;
            // Take the kludges out of the text lines.
            foreach (String Line in (Kludges.Replace("\x01", "\r\x01") + "\r" + Body.TrimEnd('\r')).Split('\r'))
            {
                // The prefix is 8 characters: \x01, "MSGID:" and a space. A later MSGID line
                // replaces an earlier one.
                if (Line.StartsWith("\x01MSGID: ", StringComparison.Ordinal))
                {
                    MessageID = Line.Substring(8);
                }
                else if (!Line.StartsWith('\x01'))
                {
                    // When the kludges are empty or start with \x01, the split's first item is
                    // always "". For example, kludges "\x01A\x01B" and body "Hi\r" split to "",
                    // "\x01A", "\x01B", "Hi".
                    Text += Line + "\n";
                }
            }
            // Drop the line that joins the kludges to the text.
            Text = Text.Substring(1);
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Compute the MD5 hash of the message's text.
        /// </summary>
        public Byte[] ComputeHash()
        {
            // The text has \n line ends and no kludges, so neither affects the hash.
            return MD5.HashData(Encoding.GetEncoding(866).GetBytes(Text));
        }

        /// <summary>
        /// Read a fixed size text field that ends at its first NUL.
        /// </summary>
        internal static String GetString(Byte[] Data, Int32 Offset, Int32 Length)
        {
            // Searches only inside the field, and with no NUL the whole Length is taken. For
            // example, "All" in a 36-byte field gives 3 bytes.
            Int32 End = Array.IndexOf(Data, (Byte)0, Offset, Length);
            return Encoding.GetEncoding(866).GetString(Data, Offset, (End < 0 ? Offset + Length : End) - Offset);
        }

        #endregion
    }

}
