/*
 * Builds message bases byte by byte in a temporary folder and checks the readers directly, or runs
 * the built program as a separate dotnet process and checks what it prints. Each run points
 * GOOGLE_DESKTOP_HOME into the same folder, so the registration files and events.txt stay there
 * and carry from one run of a test to the next. Each test starts from a fresh folder that Dispose
 * deletes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using FidoAccess;
using FidoAccess.Base;
using FidoAccess.Configuration;
using Xunit;

namespace SquishIndexer.Tests
{
    /// <summary>
    /// Starts the built program in a temporary folder, as its users do, and reads the message bases.
    /// </summary>
    public class IndexerTests : IDisposable
    {
        #region Helpers

        /// <summary>
        /// xUnit makes a new instance for each test, so no two tests share a folder or a
        /// registration.
        /// </summary>
        private String Folder = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Start the program with its own config and return what it prints.
        /// </summary>
        private String Run(String Arguments)
        {
            // Swaps the test project's part of the output path for the program's, so both must be
            // built under the same layout, e.g. tests/FidoGDSIndexer.Tests/bin/Debug/... becomes
            // src/FidoGDSIndexer/bin/Debug/....
            String Program = AppContext.BaseDirectory.Replace(Path.Combine("tests", "FidoGDSIndexer.Tests"), Path.Combine("src", "FidoGDSIndexer"));
            ProcessStartInfo Start = new ProcessStartInfo("dotnet", Path.Combine(Program, "FidoGDSIndexer.dll") + " " + Arguments);
            Start.WorkingDirectory = Folder;
            Start.RedirectStandardOutput = true;
            // Keeps the registration files and events.txt under Folder/GoogleDesktop, where the
            // tests read them back.
            Start.Environment["GOOGLE_DESKTOP_HOME"] = Path.Combine(Folder, "GoogleDesktop");
            using (Process Process = System.Diagnostics.Process.Start(Start))
            {
                // The output is read to its end before waiting, so a full output pipe cannot block
                // the child while the parent waits.
                String Output = Process.StandardOutput.ReadToEnd();
                Process.WaitForExit();
                return Output;
            }
        }

        /// <summary>
        /// Writes no terminator; the NUL that ends each field comes from the zeroed array.
        /// </summary>
        private static void Put(Byte[] Data, Int32 Offset, String Value)
        {
            Encoding.ASCII.GetBytes(Value).CopyTo(Data, Offset);
        }

        /// <summary>
        /// Write a Squish base with a message for each subject.
        /// </summary>
        private static void WriteSquish(String Base, params String[] Subjects)
        {
            MemoryStream Data = new MemoryStream(), Index = new MemoryStream();
            // The base header.
            Data.Write(new Byte[256]);
            foreach (String Subject in Subjects)
            {
                String Control = "\x01MSGID: 2:5020/1 " + Subject, Text = "\x01PID: Test\rHello " + Subject + "\r";
                // 266 is the 28-byte frame header plus the 238-byte message header; for "One" the
                // control is 20 chars and the text 21, so the frame is 307 bytes.
                Byte[] Frame = new Byte[266 + Control.Length + Text.Length];
                // The reader takes 238 and the control length from this value to get the text
                // length: 279 - 238 - 20 = 21 for "One".
                BitConverter.GetBytes(238 + Control.Length + Text.Length).CopyTo(Frame, 16);
                BitConverter.GetBytes(Control.Length).CopyTo(Frame, 20);
                // Offsets 32, 68 and 104 are the frame header's 28 plus the reader's 4, 40 and 76.
                Put(Frame, 32, "John Smith");
                Put(Frame, 68, "All");
                Put(Frame, 104, Subject);
                // 15 Mar 2006, 10:30:10.
                BitConverter.GetBytes((UInt16)(26 << 9 | 3 << 5 | 15)).CopyTo(Frame, 192);
                // Seconds are stored in 2-second units, so 5 reads back as 10; the date word at
                // 192 gives 1980 + 26 = 2006.
                BitConverter.GetBytes((UInt16)(10 << 11 | 30 << 5 | 5)).CopyTo(Frame, 194);
                Put(Frame, 266, Control + Text);
                // Each index record holds the frame's start, the stream's length before the frame
                // is written, so the first is 256.
                Index.Write(BitConverter.GetBytes((Int32)Data.Length));
                // Pads the record to 12 bytes; the reader uses only its first 4.
                Index.Write(new Byte[8]);
                Data.Write(Frame);
            }
            File.WriteAllBytes(Base + ".sqd", Data.ToArray());
            File.WriteAllBytes(Base + ".sqi", Index.ToArray());
        }

        /// <summary>
        /// Write a *.MSG file.
        /// </summary>
        private static void WriteMsg(String Folder, Int32 Number, String Subject)
        {
            Directory.CreateDirectory(Folder);
            Byte[] Data = new Byte[300];
            Put(Data, 0, "Jane Doe");
            Put(Data, 36, "John Smith");
            Put(Data, 72, Subject);
            Put(Data, 144, "05 Jan 06  21:15:42");
            // The MSGID before the text and the Via line after it are dropped by Preview, and the
            // reader stops at the NUL, so Garbage never reaches the text.
            Put(Data, 190, "\x01MSGID: 2:5020/2 " + Number + "\rText " + Subject + "\r\x01Via 2:5020/2\r\0Garbage");
            File.WriteAllBytes(Path.Combine(Folder, Number + ".MSG"), Data);
        }

        /// <summary>
        /// Write a squish.cfg with a Squish area and a *.MSG area, two messages each.
        /// </summary>
        private void WriteAreas()
        {
            WriteSquish(Path.Combine(Folder, "echo"), "One", "Two");
            WriteMsg(Path.Combine(Folder, "net"), 1, "Three");
            WriteMsg(Path.Combine(Folder, "net"), 2, "Four");
            // Only ECHO carries -$, so it opens as a Squish base and NET as a *.MSG folder.
            File.WriteAllText(Path.Combine(Folder, "squish.cfg"), "EchoArea ECHO " + Path.Combine(Folder, "echo") + " -$ 2:5020/1\nNetArea NET " + Path.Combine(Folder, "net") + "\n");
        }

        #endregion
        #region Jobs

        [Fact]
        public void UsageWithoutArguments()
        {
            String Output = Run("");
            Assert.Contains("Usage:", Output);
            Assert.Contains("-execute     - Start indexing process.", Output);
        }

        [Fact]
        public void RegisterRefusesSecondTime()
        {
            Assert.Contains("Registration completed successfully!", Run("-register"));
            String Output = Run("-register");
            Assert.Contains("Error in registration process.", Output);
            Assert.Contains("Its possible the component is already registered.", Output);
        }

        [Fact]
        public void UnregisterRemovesComponent()
        {
            Run("-register");
            Assert.Contains("Component unregistered successfully!", Run("-unregister"));
            Assert.Contains("Registration completed successfully!", Run("-register"));
        }

        [Fact]
        public void ExecuteIndexesNewMessagesOnce()
        {
            Run("-register");
            WriteAreas();
            String Output = Run("-execute");
            Assert.Contains("Scaning area: ECHO (2 messages)...", Output);
            Assert.Contains("Scaning area: NET (2 messages)...", Output);
            Assert.Contains("4 messages indexed.", Output);
            String Events = File.ReadAllText(Path.Combine(Folder, "GoogleDesktop", "events.txt"));
            Assert.Contains("subject=Two", Events);
            Assert.Contains("subject=Four", Events);
            // A rerun with no new messages indexes none, so messages already sent are not sent
            // again.
            Assert.Contains("0 messages indexed.", Run("-execute"));
            // A message added since is indexed on the next run.
            WriteMsg(Path.Combine(Folder, "net"), 3, "Five");
            // Only the newly added 3.MSG counts.
            Assert.Contains("1 messages indexed.", Run("-execute"));
            // A message twice in a base does not stop the rest of its area.
            WriteSquish(Path.Combine(Folder, "echo"), "One", "Two", "Two", "Six");
            // Of One, Two, Two and Six only Six is new, and the repeated Two does not keep it from
            // being indexed.
            Assert.Contains("1 messages indexed.", Run("-execute"));
        }

        [Fact]
        public void ExecuteBeforeRegisterSendsLater()
        {
            WriteAreas();
            String Output = Run("-execute");
            // Without registration each event fails, and those messages are not counted as sent,
            // so the later run still indexes all 4.
            Assert.Contains("The component is not registered.", Output);
            Assert.Contains("0 messages indexed.", Output);
            Run("-register");
            Assert.Contains("4 messages indexed.", Run("-execute"));
        }

        #endregion
        #region Message Bases

        [Fact]
        public void ConfigurationListsAreasAndSkipsOtherLines()
        {
            // The ; line and Origin EchoArea fail the keyword test, the blank line and BadArea
            // have fewer than 3 words, ECHOAREA matches after lowering, and -$m100 is not the
            // exact word -$, so NET is a *.MSG area.
            File.WriteAllText(Path.Combine(Folder, "squish.cfg"), "; EchoArea OLD c:\\old -$\n\nOrigin EchoArea\nECHOAREA ECHO c:\\echo -p2:5020/1 -$\nnetarea NET c:\\net -$m100\nBadArea\n");
            FidoAreaCollection Areas = new FidoConfiguration(Path.Combine(Folder, "squish.cfg")).GetAreas();
            Assert.Equal(2, Areas.Count);
            Assert.IsType<SquishArea>(Areas[0]);
            Assert.Equal("ECHO", Areas[0].Name);
            Assert.Equal("c:\\echo", Areas[0].Path);
            Assert.IsType<MsgArea>(Areas[1]);
            Assert.Equal("NET", Areas[1].Name);
        }

        [Fact]
        public void SquishReaderReadsFields()
        {
            WriteSquish(Path.Combine(Folder, "echo"), "One", "Two");
            // Previews is read lazily, and the list forces every frame to be decoded.
            List<Preview> Previews = new List<Preview>(new SquishArea { Path = Path.Combine(Folder, "echo") }.Previews);
            Assert.Equal(2, Previews.Count);
            Assert.Equal("John Smith", Previews[1].From);
            Assert.Equal("All", Previews[1].To);
            Assert.Equal("Two", Previews[1].Subject);
            Assert.Equal(new DateTime(2006, 3, 15, 10, 30, 10), Previews[1].Date);
            Assert.Equal("2:5020/1 Two", Previews[1].MessageID);
            Assert.Equal("Hello Two\n", Previews[1].Text);
        }

        [Fact]
        public void MsgReaderReadsFieldsInNumberOrder()
        {
            // 10 is written first, but the number order puts 2.MSG first.
            WriteMsg(Path.Combine(Folder, "net"), 10, "Ten");
            WriteMsg(Path.Combine(Folder, "net"), 2, "Two");
            List<Preview> Previews = new List<Preview>(new MsgArea { Path = Path.Combine(Folder, "net") }.Previews);
            Assert.Equal("Two", Previews[0].Subject);
            Assert.Equal("Jane Doe", Previews[1].From);
            Assert.Equal("John Smith", Previews[1].To);
            Assert.Equal(new DateTime(2006, 1, 5, 21, 15, 42), Previews[1].Date);
            Assert.Equal("2:5020/2 10", Previews[1].MessageID);
            // The Via kludge and the bytes after the NUL are dropped, leaving one text line.
            Assert.Equal("Text Ten\n", Previews[1].Text);
        }

        #endregion
    }

}
