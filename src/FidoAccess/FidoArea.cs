using System;
using System.Collections;
using System.Collections.Generic;
using FidoAccess.Base;

namespace FidoAccess
{
    /// <summary>
    /// A message area of the tosser.
    /// </summary>
    public abstract class FidoArea
    {
        #region Public Members

        // The area's tag.
        public String Name;
        // The area's message base path.
        public String Path;

        #endregion
        #region Public Properties

        /// <summary>
        /// The area's messages, in order.
        /// </summary>
        public abstract ICollection Messages { get; }

        /// <summary>
        /// Read each message, in order.
        /// </summary>
        public abstract IEnumerable<Preview> Previews { get; }

        #endregion
    }

    /// <summary>
    /// The tosser's areas, in order.
    /// </summary>
    public class FidoAreaCollection : List<FidoArea>
    {
    }

}
