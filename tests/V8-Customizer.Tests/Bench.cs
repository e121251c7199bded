/*
 * Fixtures for the UI and reader tests. Bench moves the process into a fresh temporary directory
 * that holds the device list, and it opens and clicks forms. FarEnd is made inside a Bench: it
 * links a pseudo-terminal there under a port name and serves it from a thread. Both share the
 * process's working directory, so tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace V8_Customizer.Tests
{
    // A working directory of its own, with the devices that pnp-entities.txt lists there
    class Bench : IDisposable
    {
        /// <summary>
        /// Device-list lines: ID, a tab, then a caption ending in the port name.
        /// </summary>
        public const string USB3 = "USB\\VID_10C4&PID_EA60\\0001\tSilicon Labs CP210x USB to UART Bridge (COM3)";
        public const string BLUETOOTH5 = "BTHENUM\\{00001101-0000-1000-8000-00805F9B34FB}_LOCALMFG&0002\\7&2C0A&0&0\tStandard Serial over Bluetooth link (COM5)";

        private readonly string previous = Environment.CurrentDirectory;
        private readonly List<Form> forms = new List<Form>();

        public Bench(params string[] devices)
        {
            // A random directory per Bench keeps each test's device list and port links apart, and
            // relative paths such as pnp-entities.txt resolve here.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // With no devices no file is written, so the device query finds none.
            if (devices.Length > 0)
                File.WriteAllLines("pnp-entities.txt", devices);
        }

        public MainForm Open()
        {
            MainForm form = new MainForm();
            forms.Add(form);
            // DoEvents runs the pending messages, so the form's start-up work is done before the
            // caller looks at it.
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        // Clicks a button as a user would, closing each message box that it opens; returns their texts
        public static List<string> Click(Form form, string button)
        {
            List<string> messages = new List<string>();
            List<Form> closed = new List<Form>();
            // This timer ticks on the UI thread. A message box's modal loop keeps pumping
            // messages, so the ticks still run while the click waits on a box.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                // closed stops a box from being read twice while it lingers in OpenForms.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && !closed.Contains(f)).ToList())
                {
                    // Mono's message box keeps its text in the private field msgbox_text.
                    messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    closed.Add(box);
                    box.Close();
                }
            };
            timer.Start();
            // PerformClick returns only after the handler and its boxes finish, so stopping the
            // timer here loses nothing.
            Find<Button>(form, button).PerformClick();
            timer.Stop();
            return messages;
        }

        public void Dispose()
        {
            forms.ForEach(f => f.Dispose());
            Environment.CurrentDirectory = previous;
        }
    }

    // The far end of a serial port: a pseudo-terminal linked as the port's name in the working directory.
    // It keeps what the program sends, and answers each frame (FE 00 ... FE 01) with the next of its answers.
    class FarEnd : IDisposable
    {
        [DllImport("libc")] static extern int openpty(out int master, out int slave, IntPtr name, IntPtr termios, IntPtr winsize);
        [DllImport("libc")] static extern IntPtr ttyname(int fd);
        [DllImport("libc")] static extern int symlink(string target, string link);
        [DllImport("libc")] static extern int poll(int[] fds, int count, int timeout);
        [DllImport("libc")] static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] static extern int close(int fd);

        private readonly string port;
        private readonly int master, slave;
        private readonly Queue<byte[]> answers;
        private readonly List<byte> received = new List<byte>();
        private readonly Thread thread;
        private volatile bool stopped;

        public FarEnd(string port, params byte[][] answers)
        {
            this.port = port;
            this.answers = new Queue<byte[]>(answers);
            openpty(out master, out slave, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            // The link is relative, so it lands in the Bench directory, where the port name
            // resolves to the pseudo-terminal's slave side.
            symlink(Marshal.PtrToStringAnsi(ttyname(slave)), port);
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public byte[] Received
        {
            get { lock (received) return received.ToArray(); }
        }

        private void Serve()
        {
            byte[] buffer = new byte[256];
            bool escape = false;
            while (!stopped)
            {
                // The array is laid out as one pollfd: the descriptor, then events asking for
                // readable data (1). The 20 ms timeout lets the loop notice stopped.
                if (poll(new[] { master, 1 }, 1, 20) <= 0)
                    continue;
                int n = (int)read(master, buffer, (IntPtr)buffer.Length);
                for (int i = 0; i < n; i++)
                {
                    // Locked because the test reads Received from its own thread.
                    lock (received) received.Add(buffer[i]);
                    if (escape && buffer[i] == 0x01 && answers.Count > 0)
                    {
                        byte[] answer = answers.Dequeue();
                        write(master, answer, (IntPtr)answer.Length);
                    }
                    // A doubled FE clears escape, so FE FE is a literal byte and only FE 01 sends
                    // an answer, while any remain. PING traced: FE sets escape, 00 clears it, FE
                    // sets it, 01 answers.
                    escape = !escape && buffer[i] == 0xFE;
                }
            }
        }

        public void Dispose()
        {
            // Stopping and joining first keeps Serve from reading a closed descriptor. Deleting
            // the link frees the name for the next FarEnd.
            stopped = true;
            thread.Join();
            close(master);
            close(slave);
            File.Delete(port);
        }
    }
}
