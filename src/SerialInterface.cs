/*
 * Speaks a line-based ASCII protocol over a serial port. Each command is one line ending in a
 * carriage return and is followed by reading one reply line, which must echo the command before
 * its value or status. Connect must be called before any command, and every line sent and received
 * is written to log.txt. HandleError maps error replies to exceptions, and a port that fails
 * mid-operation is disconnected and reported as SerialPortFaultException. Read timeouts surface as
 * TimeoutException from SerialPort.
 */
using System;
using System.IO;
using System.IO.Ports;

namespace DotS {
    /// <summary>
    /// Exceptions raised by this class; InvalidResponseException means a reply lacked the expected
    /// echo or status.
    /// </summary>
    public class SerialPortFaultException : Exception { }
    public class InvalidPropertyException : Exception { }
    public class InvalidResponseException : Exception { }
    public class WriteToReadonlyPropertyException : Exception { }

    public class SerialInterface {
        private static readonly string LOG_FILENAME = "log.txt";

        public event Event Connected;
        public event Event Disconnected;

        private SerialPort port;
        private StreamWriter log;

        private int baudRate;
        private Parity parity;
        private int dataBits;
        private StopBits stopBits;
        /// <summary>
        /// Read timeout in milliseconds, applied to SerialPort.ReadTimeout.
        /// </summary>
        private int timeOut;

        private bool isConnected;
        public bool IsConnected {
            get { return isConnected; }
            // Events fire only when the value actually flips, so disconnecting twice raises
            // Disconnected once.
            protected set {
                if (isConnected != value) {
                    isConnected = value;

                    if (isConnected && Connected != null) {
                        Connected();
                    } else if (!isConnected && Disconnected != null) {
                        Disconnected();
                    }
                }
            }
        }

        public SerialInterface( int baudRate, Parity parity, int dataBits, StopBits stopBits, int timeOut ) {
            this.baudRate = baudRate;
            this.parity = parity;
            this.dataBits = dataBits;
            this.stopBits = stopBits;
            this.timeOut = timeOut;

            // Opened once per instance, overwriting any earlier log.txt, and kept open until
            // Dispose.
            log = new StreamWriter( LOG_FILENAME );
        }

        /// <summary>
        /// Calling this again closes the earlier port first.
        /// </summary>
        public void Connect( string portName ) {
            Disconnect();
            port = new SerialPort( portName, baudRate, parity, dataBits, stopBits );
            port.ReadTimeout = timeOut;
            // The same terminator ends outgoing lines and marks where ReadLine stops; ReadLine
            // leaves it out of the result.
            port.NewLine = "\r";
            port.Open();
            // Discarding both buffers keeps stale bytes from being taken as the reply to the first
            // command.
            port.DiscardInBuffer();
            port.DiscardOutBuffer();

            IsConnected = true;
        }

        private string CreateActionCommand( string address, byte property ) {
            // Address 3 with action 40 gives "3A40".
            return address + "A" + property.ToString();
        }

        private string CreateReadPropertyCommand( string address, byte property ) {
            // Address 3 with property 7 gives "3P7?"; the write form "3P7=" is also the prefix of
            // a successful read reply.
            return address + "P" + property.ToString() + "?";
        }

        private string CreateWritePropertyCommand( string address, byte property ) {
            return address + "P" + property.ToString() + "=";
        }

        public void Disconnect() {
            if ( port != null ) {
                if ( port.IsOpen ) {
                    port.Close();
                }
                port.Dispose();
            }

            IsConnected = false;
        }

        public void Dispose() {
            Disconnect();

            log.Close();
        }

        /// <summary>
        /// Always throws: the three known codes get specific exceptions and any other text gets
        /// InvalidResponseException, so callers never continue past this call.
        /// </summary>
        public void HandleError( string error ) {
            switch ( error ) {
                case ">Error2":
                    throw new InvalidPropertyException();

                case ">Error3":
                    throw new WriteToReadonlyPropertyException();

                case ">Error9":
                    throw new DeviceTimeoutException();

                default:
                    throw new InvalidResponseException();
            }
        }

        public void PerformAction( byte address, byte action ) {
            string actionCommand = CreateActionCommand( address.ToString(), action );

            TransmitData( actionCommand );

            string response = ReceiveData();

            // The reply must start with the echoed command, as in "3A40>OK"; the text after the
            // echo is the status.
            if ( response.Substring( 0, actionCommand.Length ) != actionCommand ) {
                throw new InvalidResponseException();
            }

            string responseValue = response.Substring( actionCommand.Length );

            if ( responseValue != ">OK" ) {
                HandleError( responseValue );
            }
        }

        public string ReadAdapterProperty( byte property ) {
            string propertyReadCommand = CreateReadPropertyCommand( "$", property );
            string propertyWriteCommand = CreateWritePropertyCommand( "$", property );

            TransmitData( propertyReadCommand );

            string response = ReceiveData().Trim();

            // A good reply is "$P7=value". Otherwise, if the reply echoes the full read command,
            // as in "$P7?" followed by an error, the rest goes to HandleError, which throws; any
            // other shape gives InvalidResponseException.
            if ( response.Substring( 0, propertyWriteCommand.Length ) != propertyWriteCommand ) {

                if ( response.Substring( 0, propertyReadCommand.Length ) == propertyReadCommand ) {
                    HandleError( response.Substring( propertyReadCommand.Length ) );
                }

                throw new InvalidResponseException();
            }

            return response.Substring( propertyWriteCommand.Length );
        }

        public string ReadDeviceProperty( byte address, byte property ) {
            string propertyReadCommand = CreateReadPropertyCommand( address.ToString(), property );
            string propertyWriteCommand = CreateWritePropertyCommand( address.ToString(), property );

            TransmitData( propertyReadCommand );

            string response = ReceiveData().Trim();

            if ( response.Substring( 0, propertyWriteCommand.Length ) != propertyWriteCommand ) {
                // Device error replies are matched against the read command without its "?". For
                // "3P7?", a reply starting "3P7" passes the text after those three characters to
                // HandleError.
                int endOfCommandLength = propertyReadCommand.Length - 1;
                if ( response.Substring( 0, endOfCommandLength ) == propertyReadCommand.Substring( 0, endOfCommandLength ) ) {
                    HandleError( response.Substring( endOfCommandLength ) );
                }

                throw new InvalidResponseException();
            }

            // A trimmed reply "3P7=12" returns "12".
            return response.Substring( propertyWriteCommand.Length );
        }

        public bool ReadUpstreamSignal( Signal signal ) {
            string propertyReadCommand = "$U" + signal.ToString() + "?";
            string propertyWriteCommand = "$U" + signal.ToString() + "=";

            TransmitData( propertyReadCommand );

            string response = ReceiveData().Trim();

            if ( response.Substring( 0, propertyWriteCommand.Length ) != propertyWriteCommand ) {

                if ( response.Substring( 0, propertyReadCommand.Length ) == propertyReadCommand ) {
                    HandleError( response.Substring( propertyReadCommand.Length ) );
                }

                throw new InvalidResponseException();
            }

            // Any non-zero integer is true; non-numeric text throws FormatException.
            return int.Parse( response.Substring( propertyWriteCommand.Length ) ) != 0;
        }

        private string ReceiveData() {
            string data;
            try {
                // Blocks for up to timeOut milliseconds; a TimeoutException passes straight
                // through without logging or disconnecting.
                data = port.ReadLine();
            } catch ( InvalidOperationException ) {
                // InvalidOperationException here means the port is not open, so connection state
                // is reset before the fault is reported.
                Disconnect();
                throw new SerialPortFaultException();
            }

            log.WriteLine( "RX: " + data );

            return data;
        }

        private void TransmitData( string data ) {
            try {
                port.WriteLine( data );
            } catch ( InvalidOperationException ) {
                Disconnect();
                throw new SerialPortFaultException();
            }

            // Logged only after a successful write.
            log.WriteLine( "TX: " + data );
        }

        public void WriteBroadcastProperty( byte property, string value ) {
            string propertyWriteCommand = CreateWritePropertyCommand( "*", property );
            // Address "*" targets all devices: property 7 with value 12 is sent as "*P7=12", and
            // the reply must be "*P7=12>OK".
            string command = propertyWriteCommand + value;

            TransmitData( command );

            // Unlike the reads, this reply is not trimmed, so trailing whitespace after the status
            // fails the ">OK" check.
            string response = ReceiveData();

            if ( response.Substring( 0, command.Length ) != command ) {
                throw new InvalidResponseException();
            }

            string responseValue = response.Substring( command.Length );

            if ( responseValue != ">OK" ) {
                HandleError( responseValue );
            }
        }

        public void WriteDeviceProperty( byte address, byte property, string value ) {
            string propertyWriteCommand = CreateWritePropertyCommand( address.ToString(), property );
            string command = propertyWriteCommand + value;

            TransmitData( command );

            string response = ReceiveData();

            if ( response.Substring( 0, command.Length ) != command ) {
                throw new InvalidResponseException();
            }

            string responseValue = response.Substring( command.Length );

            if ( responseValue != ">OK" ) {
                HandleError( responseValue );
            }
        }

        public void WriteModeSwitch() {
            // A fixed command with a fixed expected reply, compared after trimming.
            TransmitData( "F32" );

            string response = ReceiveData().Trim();

            if ( response != "> ok" ) {
                throw new InvalidResponseException();
            }
        }

        public void WriteUpstreamSignal( Signal signal, bool value ) {
            string propertyWriteCommand = "$U" + signal.ToString() + "=";
            // true is sent as 1 and false as 0, after "$U", the signal's ToString() text and "=".
            string command = propertyWriteCommand + ( value ? "1" : "0" );

            TransmitData( command );

            string response = ReceiveData();

            if ( response.Substring( 0, command.Length ) != command ) {
                throw new InvalidResponseException();
            }

            string responseValue = response.Substring( command.Length );

            if ( responseValue != ">OK" ) {
                HandleError( responseValue );
            }
        }
    }
}
