/*
 * Starts a Python script that answers as the adapter on a port, and finds that script by walking
 * up from the test binaries. It also helps tests open the port, build a connected window and look
 * up controls by name. Dispose kills the process and waits for it. Parallel runs are turned off
 * for the assembly, so the tests run one at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace DotS.Tests {
    /// <summary>
    /// Runs stubs/adapter.py with the given options and holds the port path it prints.
    /// </summary>
    public sealed class StandIn : IDisposable {
        private Process process;

        public string Port { get; private set; }

        public StandIn( string options = "" ) {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while ( !Directory.Exists( Path.Combine( root, "stubs" ) ) ) {
                // BaseDirectory ends in a slash, and GetDirectoryName of such a path returns the
                // same folder, so trimming the slash makes each pass move up one level.
                root = Path.GetDirectoryName( root.TrimEnd( '/' ) );
            }

            ProcessStartInfo info = new ProcessStartInfo( "python3", Path.Combine( root, "stubs", "adapter.py" ) + " " + options );
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            process = Process.Start( info );
            // Blocks until the script prints its first line, the port path.
            Port = process.StandardOutput.ReadLine();
        }

        public static SerialInterface Open( string port ) {
            // The same serial settings the window uses.
            SerialInterface serialInterface = new SerialInterface( 9600, Parity.None, 8, StopBits.One, 1000 );
            serialInterface.Connect( port );
            return serialInterface;
        }

        public dotSForm ConnectedForm() {
            dotSForm form = new dotSForm();
            form.Show();
            Find<ComboBox>( form, "portBox" ).Text = Port;
            Find<Button>( form, "connectButton" ).PerformClick();
            return form;
        }

        public static T Find<T>( Form form, string name ) where T : Control {
            // Searches nested controls too; Single throws unless exactly one control has the name.
            return (T)form.Controls.Find( name, true ).Single();
        }

        public void Dispose() {
            // WaitForExit makes sure the process is gone before the next test starts its own.
            process.Kill();
            process.WaitForExit();
        }
    }
}
