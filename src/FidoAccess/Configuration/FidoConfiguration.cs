using System;
using System.IO;
using FidoAccess.Base;

namespace FidoAccess.Configuration
{
    /// <summary>
    /// The Squish tosser's configuration file.
    /// </summary>
    public class FidoConfiguration
    {
        #region Private Members

        private String FileName;
        private static readonly String[] Keywords = { "netarea", "echoarea", "badarea", "dupearea", "localarea" };

        #endregion
        #region Constructors

        public FidoConfiguration(String FileName)
        {
            this.FileName = FileName;
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Read the areas, in the file's order.
        /// </summary>
        public FidoAreaCollection GetAreas()
        {
            FidoAreaCollection Areas = new FidoAreaCollection();
            foreach (String Line in File.ReadAllLines(FileName))
            {
                // Words split on spaces and tabs, and the keyword matches in any case. Only the
                // exact word "-$" at the fourth word or later marks a Squish base, so "-$m100"
                // gives a *.MSG area.
                String[] Words = Line.Split(new Char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                // Skip comments, blank lines and other keywords.
                if (Words.Length < 3 || Array.IndexOf(Keywords, Words[0].ToLower()) < 0)
                {
                    continue;
                }
                // A -$ option names a Squish base, else a *.MSG folder.
                FidoArea Area = Array.IndexOf(Words, "-$", 3) > 0 ? new SquishArea() : new MsgArea();
                Area.Name = Words[1];
                Area.Path = Words[2];
                // Areas keep the file's order.
                Areas.Add(Area);
            }
            return Areas;
        }

        #endregion
    }

}
