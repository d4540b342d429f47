// A stand-in for Google Desktop Search's COM API (GoogleDesktopAPILib), a discontinued Windows program.
// It keeps its state as files in the folder GOOGLE_DESKTOP_HOME, else GoogleDesktop under the local application data:
// a file for each registered component, and events.txt with each event sent.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace GoogleDesktopAPILib
{
    /// <summary>
    /// An event to index.
    /// </summary>
    public interface IGoogleDesktopEvent
    {
        void AddProperty(string name, object value);
        void Send(int eventFlags);
    }

    /// <summary>
    /// Registers the indexing components.
    /// </summary>
    public class GoogleDesktopIndexingComponentRegisterClass
    {
        public void RegisterIndexingComponent(string componentGuid, object componentDescription)
        {
            // Refuse a component registered already.
            if (File.Exists(GoogleDesktopClass.GetFile(componentGuid)))
            {
                throw new COMException("The component is registered already.", unchecked((int)0x80040006));
            }
            File.WriteAllText(GoogleDesktopClass.GetFile(componentGuid), String.Join("\n", (object[])componentDescription));
        }

        public void UnregisterIndexingComponent(string componentGuid)
        {
            GoogleDesktopClass.CheckComponent(componentGuid);
            File.Delete(GoogleDesktopClass.GetFile(componentGuid));
        }
    }

    /// <summary>
    /// Creates the events of the registered components.
    /// </summary>
    public class GoogleDesktopClass
    {
        public object CreateEvent(string componentGuid, string schemaName)
        {
            CheckComponent(componentGuid);
            return new GoogleDesktopEvent(schemaName);
        }

        /// <summary>
        /// Get a file of the stand-in's folder.
        /// </summary>
        internal static string GetFile(string Name)
        {
            string Home = Environment.GetEnvironmentVariable("GOOGLE_DESKTOP_HOME");
            if (String.IsNullOrEmpty(Home))
            {
                Home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GoogleDesktop");
            }
            Directory.CreateDirectory(Home);
            return Path.Combine(Home, Name);
        }

        /// <summary>
        /// Refuse a component that is not registered.
        /// </summary>
        internal static void CheckComponent(string componentGuid)
        {
            if (!File.Exists(GetFile(componentGuid)))
            {
                throw new COMException("The component is not registered.", unchecked((int)0x80040002));
            }
        }
    }

    /// <summary>
    /// An event that is appended to events.txt when sent.
    /// </summary>
    class GoogleDesktopEvent : IGoogleDesktopEvent
    {
        private StringBuilder Text = new StringBuilder();

        public GoogleDesktopEvent(string Schema)
        {
            Text.AppendLine(Schema);
        }

        public void AddProperty(string name, object value)
        {
            Text.AppendLine(name + "=" + value);
        }

        public void Send(int eventFlags)
        {
            File.AppendAllText(GoogleDesktopClass.GetFile("events.txt"), Text.AppendLine().ToString());
        }
    }
}
