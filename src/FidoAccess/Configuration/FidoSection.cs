using System;
using System.Configuration;

namespace FidoAccess.Configuration
{
    /// <summary>
    /// The FidoAccess configuration section.
    /// </summary>
    public class FidoSection : ConfigurationSection
    {
        #region Public Properties

        /// <summary>
        /// The Squish tosser's configuration file path.
        /// </summary>
        [ConfigurationProperty("SquishConfig", IsRequired = true)]
        public String SquishConfig
        {
            get
            {
                // The attribute is required, so a section without it fails to load.
                return (String)this["SquishConfig"];
            }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Get the tosser's configuration.
        /// </summary>
        public FidoConfiguration GetConfiguration()
        {
            // Only stores the path; the file is first read by GetAreas.
            return new FidoConfiguration(SquishConfig);
        }

        #endregion
    }

}
