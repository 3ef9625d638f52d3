/*
 * Checks the signal check boxes in the window and the adapter's refusal to toggle the read-only
 * signals, with StandIn setting the starting signal states through --signal.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DotS.Tests {
    public class SignalTests {
        [Fact]
        public void WindowShowsTogglesAndRefreshesSignals() {
            using ( StandIn standIn = new StandIn( "--signal FLT=1" ) )
            using ( dotSForm form = standIn.ConnectedForm() ) {
                // FLT=1 shows as checked right after connect, filled in by adapter_Connected.
                Assert.True( StandIn.Find<CheckBox>( form, "signalFLT" ).Checked );
                Assert.False( StandIn.Find<CheckBox>( form, "signalDIR" ).Checked );

                // A CheckBox has no PerformClick; its Click handler is raised as a click would.
                CheckBox dir = StandIn.Find<CheckBox>( form, "signalDIR" );
                typeof( Control ).GetMethod( "OnClick", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( dir, new object[] { EventArgs.Empty } );
                // The box is checked only because the adapter toggled DIR and reported it back,
                // since AutoCheck is off.
                Assert.True( dir.Checked );

                // Cleared by hand, so only a read from the stand-in can show it again.
                dir.Checked = false;
                StandIn.Find<Button>( form, "refreshButton" ).PerformClick();
                Assert.True( dir.Checked );
            }
        }

        [Fact]
        public void ReadOnlySignalsAreRefusedAndNotWritten() {
            using ( StandIn standIn = new StandIn() ) {
                SerialInterface serialInterface = StandIn.Open( standIn.Port );
                Adapter adapter = new Adapter( serialInterface );
                adapter.Connect();

                // Assert.Throws passes only for exactly Exception, not a subclass, so these calls
                // must throw the base type.
                Assert.Throws<Exception>( () => adapter.ToggleUpstreamSignal( Signal.RTS ) );
                Assert.Throws<Exception>( () => adapter.ToggleUpstreamSignal( Signal.FLT ) );
                // A fresh read shows RTS and FLT still clear, so the refused toggles wrote
                // nothing.
                adapter.ReadUpstreamSignals( serialInterface );
                Assert.False( adapter.GetUpstreamSignal( Signal.RTS ) );
                Assert.False( adapter.GetUpstreamSignal( Signal.FLT ) );
                serialInterface.Dispose();
            }
        }
    }
}
