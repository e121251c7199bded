/*
 * Finds serial ports whose Plug and Play device IDs match one USB pattern or one Bluetooth
 * pattern, and caches one PortInfo per COM number for the life of the process. Each RTComm
 * instance wraps one SerialPort at 9600 baud, 8 data bits, no parity and 1 stop bit. Calls must
 * come in the order open, then ping, which also sets the timeouts, then commands and reads, then
 * close. Commands are framed between PROLOG and EPILOG, with any 0xFE byte in the payload doubled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Collections;

namespace V8_Customizer
{
    /// <summary>
    /// ToString returns caption, so the combo box shows the caption while name is what SerialPort
    /// opens.
    /// </summary>
    public class PortInfo
    {
        public string caption;
        public string name;
        public Bus bus;
        public bool wired;

        public override string ToString() { return caption; }
    }

    public class RTComm
    {
        // communication protocol bytes
        private static byte[] PROLOG = { 0xFE, 0x00 };
        /// <summary>
        /// Both markers begin with 0xFE; send_escaped_bytes doubles payload 0xFE bytes, so a single
        /// 0xFE from this sender is always followed by a marker byte.
        /// </summary>
        private static byte[] EPILOG = { 0xFE, 0x01 };
        private static byte[] CMD_LOCK = { 0x00 };
        private static byte[] CMD_LOAD_SLICE = { 0x01 };
        private static byte[] CMD_UNLOCK = { 0x02 };
        private static byte[] CMD_SEND_BYTES = { 0x03 };
        /// <summary>
        /// Null until open is called; ping, reads and writes use it without a check, so open must
        /// come first.
        /// </summary>
        private System.IO.Ports.SerialPort m_port;

        /// <summary>
        /// Static cache keyed by COM number that outlives calls and instances; a port keeps its
        /// first caption, bus and wired flag even if it later appears on the other bus.
        /// </summary>
        private static Hashtable m_ports = new Hashtable();

        public static PortInfo[] getPorts()
        {
            List<PortInfo> ports = new List<PortInfo>();
            System.Management.ManagementObjectCollection mbsList;
            using (var searcher = new System.Management.ManagementObjectSearcher("Select Caption,PNPDeviceID From Win32_PnPEntity Where PNPDeviceID Like 'USB\\\\VID_10C4&PID_EA60%' or PNPDeviceID Like 'BTHENUM\\\\{00001101-0000-1000-8000-00805F9B34FB}%'"))
            {
                mbsList = searcher.Get();
            }

            foreach (System.Management.ManagementBaseObject mo in mbsList)
            {
                string caption = (string)mo.GetPropertyValue("Caption");
                Console.WriteLine(caption);
                // Only entries whose caption holds "(COMn)" are kept. Example: "Serial device
                // (COM7)" gives n = "7" and n_ = 7.
                Match match = Regex.Match(caption, @".*\(COM([0-9]+)\).*", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    string n = match.Groups[1].Value;
                    int n_ = 0;
                    // A digit string too large for int makes TryParse fail and leaves n_ at 0.
                    int.TryParse(n, out n_);
                    string pnp_id = (string)mo.GetPropertyValue("PNPDeviceID");
                    // Anything not starting with "USB" matched the Bluetooth pattern of the query.
                    if (pnp_id.StartsWith("USB"))
                    {
                        // A Hashtable returns null for a missing key, which triggers creating and
                        // caching a new entry.
                        PortInfo pinfo = (PortInfo)m_ports[n_];
                        if (pinfo == null)
                        {
                            pinfo = new PortInfo();
                            pinfo.caption = "COM" + n + " (USB)";
                            pinfo.name = "COM" + n;
                            pinfo.bus = Bus.USB;
                            m_ports[n_] = pinfo;
                        }
                        ports.Add(pinfo);
                    }
                    else
                    {
                        PortInfo pinfo = (PortInfo)m_ports[n_];
                        if (pinfo == null)
                        {
                            pinfo = new PortInfo();
                            pinfo.caption = "COM" + n + " (Bluetooth)";
                            pinfo.name = "COM" + n;
                            pinfo.bus = Bus.Bluetooth;
                            m_ports[n_] = pinfo;
                        }
                        ports.Add(pinfo);
                    }
                }
            }
            mbsList.Dispose();
            return ports.ToArray();
        }

        // Sends an arrays of bytes, escaping 0xfe bytes
        private void send_escaped_bytes(byte[] bytes, int offset, int length)
        {
            // Sized for the worst case where every byte is 0xFE; i counts the bytes actually used.
            // Example: {0x41, 0xFE} becomes {0x41, 0xFE, 0xFE} with i = 3.
            byte[] escaped_bytes = new byte[2 * length];
            int i = 0;
            for (int c = 0; c < length; c++)
            {
                byte b = bytes[offset + c];
                escaped_bytes[i++] = b;

                // if 0xfe is found : escape with an additional 0xfe byte
                if (b == 0xFE)
                    escaped_bytes[i++] = b;
            }
            m_port.Write(escaped_bytes, 0, i);
        }

        public bool open(String pname)
        {
            // Timeouts stay at the SerialPort defaults until ping sets them.
            m_port = new System.IO.Ports.SerialPort(pname, 9600, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
            try
            {
                // On failure m_port stays non-null but closed, which close handles.
                m_port.Open();
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        public bool ping(int ntries)
        {
            // An empty frame, PROLOG then EPILOG; a 0x80 reply counts as an answer, and any other
            // byte or a timeout moves on to the next try.
            byte[] cmd = { 0xfe, 0x00, 0xfe, 0x01 };
            m_port.WriteTimeout = 500;
            m_port.ReadTimeout = 500;
            for (int c = 0; c < ntries; c++)
            {
                try
                {
                    m_port.Write(cmd, 0, cmd.Length);
                    int ret = m_port.ReadByte();
                    if (ret == 0x80)
                    {
                        // The longer timeout applies to every later read on this port.
                        m_port.ReadTimeout = 2500;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                }
            }
            return false;
        }

        public AppInfo get_loaded_application()
        {
            // Command byte 0x04 in a frame; a 0x84 reply is followed by id and version bytes, and
            // anything else, or a timeout, gives null.
            byte[] cmd = { 0xfe, 0x00, 0x04, 0xfe, 0x01 };
            try
            {
                m_port.Write(cmd, 0, cmd.Length);
                int ret = m_port.ReadByte();
                if (ret == 0x84)
                {
                    AppInfo info = new AppInfo();
                    info.id = m_port.ReadByte();
                    info.version = m_port.ReadByte();
                    return info;
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        /// <summary>
        /// The command byte goes out unescaped and only the payload is escaped; write errors are
        /// swallowed, so callers learn of failure only from the reply.
        /// </summary>
        public void send_command(byte[] command)
        {
            try
            {
                m_port.Write(PROLOG, 0, PROLOG.Length);
                m_port.Write(CMD_SEND_BYTES, 0, CMD_SEND_BYTES.Length);
                send_escaped_bytes(command, 0, command.Length);
                m_port.Write(EPILOG, 0, EPILOG.Length);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same framing without a command byte; MainForm places its own leading byte inside the
        /// payload.
        /// </summary>
        public void send_raw_command(byte[] command)
        {
            try
            {
                m_port.Write(PROLOG, 0, PROLOG.Length);
                send_escaped_bytes(command, 0, command.Length);
                m_port.Write(EPILOG, 0, EPILOG.Length);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Uses the timeout set by ping and throws on expiry.
        /// </summary>
        public int ReadByte()
        {
            return m_port.ReadByte();
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            // May return fewer bytes than count.
            return m_port.Read(buffer, offset, count);
        }

        /// <summary>
        /// Does nothing when open was never called or failed, so send_write_on can call it on any
        /// path after a failed ping.
        /// </summary>
        public void close()
        {
            if (m_port != null && m_port.IsOpen)
            {
                m_port.Close();
            }
        }
    }
}
