/*
 * Indexes Fido message base areas into Google Desktop as email events, skipping messages recorded
 * by an earlier run. The constructor wires an IndexerHelper for the component GUID, two Markers
 * and the data file path from app settings. Execute loads the earlier marks, scans every
 * configured area through ScanArea, which sends an event for each new preview and records every
 * preview it reaches in the current marker, then saves the current marks over the data file for
 * the next run. Registering and unregistering delegate to the helper and report to the console.
 */
using System;
using System.Runtime.InteropServices;
using System.Configuration;
using FidoAccess;
using FidoAccess.Base;


namespace SquishIndexer
{
    /// <summary>
    /// The attribute and the GUID field hold the same value; the field is what the helper receives.
    /// </summary>
    [Guid("C3B5B387-FBE0-4d4e-8602-0D7706692DEE")]
    public class SquishIndexer
    {
        #region Members

        // The indexing component's title.
        public String Title = "SquishIndexer";
        // The indexing component's GUID.
        public Guid GUID = new Guid("C3B5B387-FBE0-4d4e-8602-0D7706692DEE");

        /// <summary>
        /// Path from the DataFile app setting with %NAME% environment references expanded; Execute
        /// both reads and writes it.
        /// </summary>
        private String DataFile;
        private IndexerHelper Helper;
        /// <summary>
        /// PreviousMarker holds the marks read from the data file and decides which messages are
        /// new; CurrentMarker collects marks for messages reached in this run and is what gets
        /// saved.
        /// </summary>
        private Marker PreviousMarker, CurrentMarker;

        #endregion
        #region Constructor

        /// <summary>
        /// Construct a new indexer.
        /// </summary>
        public SquishIndexer()
        {
            // Create a new indexer helper.
            Helper = new IndexerHelper(GUID);
            // Create a new message markers.
            PreviousMarker = new Marker();
            CurrentMarker = new Marker();
            // Get a messages data file path.
            DataFile = Environment.ExpandEnvironmentVariables(ConfigurationManager.AppSettings["DataFile"]);
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Returns true on success; on failure prints the message and any inner COM error text,
        /// then returns false instead of throwing.
        /// </summary>
        public Boolean RegisterComponent()
        {
            try
            {
                Helper.RegisterComponent(Title, "Indexes FIDO Squish/*.MSG messagebases", "no icon");
                Console.WriteLine("Registration completed successfully!");
                return true;
            }
            catch (Exception Fail)
            {
                Console.WriteLine("Error in registration process.");
                Console.WriteLine(Fail.Message);
                if (Fail.InnerException != null)
                {
                    Console.WriteLine(Fail.InnerException.Message);
                }
                return false;
            }
        }

        /// <summary>
        /// Reports like RegisterComponent; the error code the helper ignores also counts as success
        /// here.
        /// </summary>
        public Boolean UnregisterComponent()
        {
            try
            {
                // Unregister component.
                Helper.UnregisterComponent();
                Console.WriteLine("Component unregistered successfully!");
                return true;
            }
            catch (Exception Fail)
            {
                Console.WriteLine("Error in unregistration process.");
                Console.WriteLine(Fail.Message);
                if (Fail.InnerException != null)
                {
                    Console.WriteLine(Fail.InnerException.Message);
                }
                return false;
            }
        }

        /// <summary>
        /// A failure before CurrentMarker.Save leaves the data file as it was; exceptions are
        /// printed, not rethrown.
        /// </summary>
        public void Execute()
        {
            try
            {
                // Get a configuration.
                FidoAccess.Configuration.FidoSection Config = (FidoAccess.Configuration.FidoSection)ConfigurationManager.GetSection("FidoAccess");
                // Get a message base areas.
                FidoAreaCollection Areas = Config.GetConfiguration().GetAreas();
                // Load a previous message markers.
                PreviousMarker.Load(DataFile);
                // Indexed messages count.
                Int32 Count = 0;
                // Scan each area.
                foreach (FidoArea Area in Areas)
                {
                    // Inform an user.
                    Console.WriteLine("Scaning area: {0} ({1} messages)...", Area.Name, Area.Messages.Count);
                    // Update message count.
                    Count += ScanArea(Area);
                }
                // Save a message markers.
                CurrentMarker.Save(DataFile);
                // Count is the number of events sent, not the number of messages scanned.
                Console.WriteLine("{0} messages indexed.", Count);
            }
            catch (Exception Fail)
            {
                Console.WriteLine(Fail.Message);
                if (Fail.InnerException != null)
                {
                    Console.WriteLine(Fail.InnerException.Message);
                }
            }
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Returns how many events were sent for this area. Every preview reached is registered in
        /// CurrentMarker, new or not, so it stays marked next run. Both catches sit outside the
        /// loop, so the first exception ends this area's scan, keeping the count and marks so far,
        /// while Execute still goes on to the remaining areas.
        /// </summary>
        private Int32 ScanArea(FidoArea Area)
        {
            Int32 Count = 0;
            try
            {
                foreach (Preview Preview in Area.Previews)
                {
                    // Verify message presence.
                    if (PreviousMarker.Verify(Preview.Date, Preview.From, Preview.MessageID, Preview.ComputeHash()))
                    {
                        // Create an event.
                        GoogleDesktopAPILib.IGoogleDesktopEvent Event = Helper.CreateEvent("Google.Desktop.Email");
                        // These properties fill the email schema requested above, with the body
                        // sent as plain text.
                        Event.AddProperty("content", Preview.Text);
						Event.AddProperty("format", "text/plain");
                        Event.AddProperty("subject", Preview.Subject);
                        Event.AddProperty("from", Preview.From);
                        Event.AddProperty("to", Preview.To);
                        // The date is converted to UTC and then to an OLE Automation date, a
                        // double counting days and fractions of a day, so noon adds 0.5.
                        Event.AddProperty("received", Preview.Date.ToUniversalTime().ToOADate());
                        // The area name serves as the folder the message appears under.
                        Event.AddProperty("folder_name", Area.Name);
                        // Send a new event.
                        Event.Send(1);
                        // Update a counter.
                        Count += 1;
                    }
                    // Regiser message.
                    CurrentMarker.Register(Preview.Date, Preview.From, Preview.MessageID, Preview.ComputeHash());
                }
            }
            catch (System.Runtime.InteropServices.COMException Fail)
            {
                // http://desktop.google.com/enterprise/developer/igoogledesktopcollection_obj.html
                switch ((uint)Fail.ErrorCode)
                {
                    // These codes print their own text; any other COM error prints its message and
                    // inner message like the general catch.
                    case 0x80040005:
                        Console.WriteLine("Google Desktop Search: Component is disabled.");
                        break;
                    case 0x80040008:
                        Console.WriteLine("Google Desktop Search: Event is too large.");
                        break;
                    case 0x80040009:
                        Console.WriteLine("Google Desktop Search: Service is not running.");
                        break;
                    default:
                        Console.WriteLine(Fail.Message);
                        if (Fail.InnerException != null)
                        {
                            Console.WriteLine(Fail.InnerException.Message);
                        }
                        break;
                }
            }
            catch (Exception Fail)
            {
                Console.WriteLine(Fail.Message);
                if (Fail.InnerException != null)
                {
                    Console.WriteLine(Fail.InnerException.Message);
                }
            }
            return Count;
        }

        #endregion
    }

}
