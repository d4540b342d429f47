/*
 * Wraps the Google Desktop COM API for one indexing component identified by a GUID: registering it
 * with a title, description and icon, unregistering it, and creating events for the caller to fill
 * and send. Each method builds a fresh COM object and passes the GUID wrapped in braces. COM
 * failures are rethrown as plain exceptions with the original as inner exception, except one
 * unregister code that is ignored.
 */
using System;
using System.ComponentModel;


namespace SquishIndexer
{
    class IndexerHelper
    {
        /// <summary>
        /// Component identity, fixed at construction; the doubled braces in "{{{0}}}" are literal,
        /// so C3B5B387-... is passed as "{c3b5b387-fbe0-4d4e-8602-0d7706692dee}".
        /// </summary>
        private Guid GUID;

        public IndexerHelper(Guid GUID)
        {
            this.GUID = GUID;
        }

        public void RegisterComponent(string Title, string Description, string Icon)
        {
            try
            {
                GoogleDesktopAPILib.GoogleDesktopIndexingComponentRegisterClass GDS = new GoogleDesktopAPILib.GoogleDesktopIndexingComponentRegisterClass();
                // Component details go as one flat array of alternating name and value entries.
                GDS.RegisterIndexingComponent(String.Format("{{{0}}}", GUID),
                    new Object[] { "Title", Title, "Description", Description, "Icon", Icon });
            }
            catch (System.Runtime.InteropServices.COMException CExcp)
            {
                // http://desktop.google.com/enterprise/developer/igoogledesktopcollection_obj.html
                switch ((uint)CExcp.ErrorCode)
                {
                    // ErrorCode is a signed HRESULT; the uint cast lets it match hexadecimal case
                    // labels above int.MaxValue.
                    case 0x80040006:
                        throw new Exception("Its possible the component is already registered.", CExcp);
                    default:
                        throw new Exception("The component is already registered with GDS.", CExcp);
                }
            }
        }

        public void UnregisterComponent()
        {
            try
            {
                // Create a new indexing component register.
                GoogleDesktopAPILib.GoogleDesktopIndexingComponentRegisterClass GDS
                    = new GoogleDesktopAPILib.GoogleDesktopIndexingComponentRegisterClass();
                GDS.UnregisterIndexingComponent(String.Format("{{{0}}}", GUID));
            }
            catch (System.Runtime.InteropServices.COMException CExcp)
            {
                // http://desktop.google.com/enterprise/developer/igoogledesktopcollection_obj.html
                switch ((uint)CExcp.ErrorCode)
                {
                    // This code is swallowed so the call returns normally; any other failure is
                    // rethrown with the COM exception as inner exception.
                    case 0x80040002:
                        break;
                    default:
                        throw new Exception("An exception occured when unregistering the component with GDS.", CExcp);
                }
            }
        }

        /// <summary>
        /// Returns a new event bound to this component and the given schema; COM exceptions are not
        /// caught here and reach the caller.
        /// </summary>
        public GoogleDesktopAPILib.IGoogleDesktopEvent CreateEvent(string Schema)
        {
            // Create a new GDS wrapper.
            GoogleDesktopAPILib.GoogleDesktopClass GDS = new GoogleDesktopAPILib.GoogleDesktopClass();
            // Create a new event.
            return (GoogleDesktopAPILib.IGoogleDesktopEvent)GDS.CreateEvent(String.Format("{{{0}}}", GUID), Schema);
        }

    }

}
