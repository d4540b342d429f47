/*
 * Console entry point that prints a banner, creates one indexer and runs the actions named on the
 * command line, in the order given; usage text appears only when there are no arguments.
 */
using System;

namespace SquishIndexer
{
    internal static class Program
    {
        /// <summary>
        /// COM objects from the Google Desktop library are created on this thread, which is marked
        /// as a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] Arguments)
        {
            Console.WriteLine("Squish Indexer for Google Desktop Search.");
            Console.WriteLine("Developed by John Smith (jsmith@mail.example), 2006.");
            Console.WriteLine();

            // Create a new indexer.
            SquishIndexer Indexer = new SquishIndexer();

            // Arguments are matched exactly and case-sensitively; unknown ones are ignored and
            // repeated ones run again, so "-register -execute" registers, then indexes.
            foreach (string Argument in Arguments)
            {
                if (Argument.Equals("-register"))
                {
                    // Register a component.
                    Indexer.RegisterComponent();
                }
                if (Argument.Equals("-unregister"))
                {
                    // Unregister a component.
                    Indexer.UnregisterComponent();
                }
                if (Argument.Equals("-execute"))
                {
                    // Start indexing process.
                    Indexer.Execute();
                }
            }

            // Any argument, even an unrecognised one, suppresses the usage text.
            if (Arguments.Length == 0)
            {
                Console.WriteLine("Usage:");
                // Register a component.
                Console.WriteLine("-register    - Register component.");
                // Unregister a component.
                Console.WriteLine("-unregister  - Unregister component.");
                // Start indexing process.
                Console.WriteLine("-execute     - Start indexing process.");
            }
        }
    }
}
