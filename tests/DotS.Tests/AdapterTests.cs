/*
 * Checks the adapter side against a StandIn process. The tests cover the window's name and version
 * labels through connect and disconnect, which reported names Connect accepts or refuses, and how
 * error replies map to exception types. Each test opens the port itself or through ConnectedForm
 * and disposes it before the process is killed.
 */
using System.Windows.Forms;
using Xunit;

namespace DotS.Tests {
    public class AdapterTests {
        [Fact]
        public void WindowConnectsShowsNameAndVersionAndDisconnects() {
            using ( StandIn standIn = new StandIn( "--version 2.5" ) )
            using ( dotSForm form = standIn.ConnectedForm() ) {
                Assert.Equal( "Adapter: ZL.S-F32", StandIn.Find<Label>( form, "nameLabel" ).Text );
                Assert.Equal( "Version: 2.5", StandIn.Find<Label>( form, "versionLabel" ).Text );
                Assert.True( StandIn.Find<Button>( form, "disconnectButton" ).Enabled );

                StandIn.Find<Button>( form, "disconnectButton" ).PerformClick();
                // After the disconnect both labels read Unknown again, so the adapter's name and
                // version are cleared.
                Assert.Equal( "Adapter: Unknown", StandIn.Find<Label>( form, "nameLabel" ).Text );
                Assert.Equal( "Version: Unknown", StandIn.Find<Label>( form, "versionLabel" ).Text );
                Assert.True( StandIn.Find<Button>( form, "connectButton" ).Enabled );
            }
        }

        [Fact]
        public void ConnectSwitchesModeFromF64AndRejectsUnknownNames() {
            using ( StandIn standIn = new StandIn( "--name ZTC-F64" ) ) {
                SerialInterface serialInterface = StandIn.Open( standIn.Port );
                Adapter adapter = new Adapter( serialInterface );
                string seen = null;
                // The handler records the name and version at the moment Connected fires, so the
                // check covers what the adapter reports during connect.
                adapter.Connected += () => seen = adapter.Name + " " + adapter.SoftwareVersion;
                adapter.Connect();
                // An adapter that first reports another name ends up reporting the expected name,
                // with version 1.0, by the time Connected fires.
                Assert.Equal( "ZL.S-F32 1.0", seen );
                serialInterface.Dispose();
            }

            using ( StandIn standIn = new StandIn( "--name ZX-99" ) ) {
                SerialInterface serialInterface = StandIn.Open( standIn.Port );
                Adapter adapter = new Adapter( serialInterface );
                // A name Connect doesn't accept comes back on the exception, and the adapter stays
                // disconnected with its name still Unknown.
                AdapterUnsupportedException e = Assert.Throws<AdapterUnsupportedException>( () => adapter.Connect() );
                Assert.Equal( "ZX-99", e.Name );
                Assert.False( adapter.IsConnected );
                Assert.Equal( "Unknown", adapter.Name );
                serialInterface.Dispose();
            }
        }

        [Fact]
        public void ErrorRepliesMapToExceptions() {
            using ( StandIn standIn = new StandIn() ) {
                SerialInterface serialInterface = StandIn.Open( standIn.Port );
                // HandleError is fed raw reply strings directly; each error number gives its own
                // exception type.
                Assert.Throws<InvalidPropertyException>( () => serialInterface.HandleError( ">Error2" ) );
                Assert.Throws<WriteToReadonlyPropertyException>( () => serialInterface.HandleError( ">Error3" ) );
                Assert.Throws<DeviceTimeoutException>( () => serialInterface.HandleError( ">Error9" ) );
                Assert.Throws<InvalidResponseException>( () => serialInterface.HandleError( ">Error5" ) );
                // A read of adapter property 12 gets an error reply that surfaces as
                // InvalidPropertyException.
                Assert.Throws<InvalidPropertyException>( () => serialInterface.ReadAdapterProperty( 12 ) );
                serialInterface.Dispose();
            }
        }
    }
}
