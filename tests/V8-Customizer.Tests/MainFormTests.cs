/*
 * Drives MainForm as a user would. Each test builds a Bench with a device list, opens the form,
 * fills the text boxes or picks a port, and clicks buttons. It then checks the port list, the text
 * boxes, the saved port, the message boxes shown or the exact bytes a FarEnd received.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace V8_Customizer.Tests
{
    public class MainFormTests
    {
        /// <summary>
        /// A frame with nothing between FE 00 and FE 01; its FE 01 triggers FarEnd's first answer.
        /// </summary>
        static readonly byte[] PING = { 0xFE, 0x00, 0xFE, 0x01 };
        /// <summary>
        /// The answer a reader gives to the ping; WRITTEN answers the write.
        /// </summary>
        static readonly byte[] READER = { 0x80 };
        static readonly byte[] WRITTEN = { 0x85 };

        static string[] Ports(MainForm form)
        {
            return Bench.Find<ComboBox>(form, "portCombo").Items.Cast<object>().Select(p => p.ToString()).ToArray();
        }

        static void Type(MainForm form, string line1, string line2)
        {
            Bench.Find<MaskedTextBox>(form, "maskedTextBox1").Text = line1;
            Bench.Find<MaskedTextBox>(form, "maskedTextBox2").Text = line2;
        }

        static byte[] WriteFrame(byte[] lines)
        {
            // Expected traffic: the ping, then FE 00 05, the 32 bytes of both lines, then FE 01.
            // No FE is doubled, which holds because the test lines contain none.
            return PING.Concat(new byte[] { 0xFE, 0x00, 0x05 }).Concat(lines).Concat(new byte[] { 0xFE, 0x01 }).ToArray();
        }

        [Fact]
        public void Start_lists_the_readers_ports_of_the_device_list()
        {
            // The third device is expected to stay off the list. The other two follow Automatic,
            // which stays selected at index 0.
            using (Bench bench = new Bench(Bench.USB3, Bench.BLUETOOTH5, "USB\\VID_046D&PID_C52B\\6\tUSB Serial Device (COM9)"))
            {
                MainForm form = bench.Open();
                Assert.Equal(new[] { "Automatic", "COM3 (USB)", "COM5 (Bluetooth)" }, Ports(form));
                Assert.Equal(0, Bench.Find<ComboBox>(form, "portCombo").SelectedIndex);
            }
        }

        [Fact]
        public void Start_without_device_list_lists_only_Automatic()
        {
            using (Bench bench = new Bench())
            {
                Assert.Equal(new[] { "Automatic" }, Ports(bench.Open()));
            }
        }

        [Fact]
        public void Clear_empties_both_lines()
        {
            using (Bench bench = new Bench())
            {
                MainForm form = bench.Open();
                Type(form, "HELLO", "WORLD");
                Bench.Click(form, "clear_button");
                // Trim('_') lets the check pass whether or not the mask's prompt characters come
                // back in Text.
                Assert.Equal("", Bench.Find<MaskedTextBox>(form, "maskedTextBox1").Text.Trim('_'));
                Assert.Equal("", Bench.Find<MaskedTextBox>(form, "maskedTextBox2").Text.Trim('_'));
            }
        }

        [Fact]
        public void Port_picked_by_the_user_is_selected_at_next_start()
        {
            using (Bench bench = new Bench(Bench.USB3, Bench.BLUETOOTH5))
            {
                try
                {
                    ComboBox ports = Bench.Find<ComboBox>(bench.Open(), "portCombo");
                    ports.SelectedIndex = 2;
                    // Setting SelectedIndex from code raises no SelectionChangeCommitted, so the
                    // protected raiser is invoked by reflection, as a user pick would raise it.
                    typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ports, new object[] { EventArgs.Empty });
                    // Reload rereads the stored settings, so the second form proves the pick was
                    // saved.
                    Properties.Settings.Default.Reload();
                    Assert.Equal("COM5 (Bluetooth)", Bench.Find<ComboBox>(bench.Open(), "portCombo").SelectedItem.ToString());
                }
                finally
                {
                    // Clearing the saved port keeps it from leaking into later tests.
                    Properties.Settings.Default.Serial = "";
                    Properties.Settings.Default.Save();
                }
            }
        }

        // Writes two lines on the chosen port, COM3 (USB), whose reader answers the ping and the write
        static byte[] Write_on_COM3(string line1, string line2)
        {
            // Bench comes first so the COM3 link lands in its directory. Disposal runs in reverse,
            // so the link is removed before the directory is restored.
            using (Bench bench = new Bench(Bench.USB3))
            using (FarEnd reader = new FarEnd("COM3", READER, WRITTEN))
            {
                MainForm form = bench.Open();
                Bench.Find<ComboBox>(form, "portCombo").SelectedIndex = 1;
                Type(form, line1, line2);
                Assert.Equal(new[] { "OK" }, Bench.Click(form, "write_button"));
                // FarEnd records each byte before it answers, and OK needs the WRITTEN answer, so
                // the whole write is already in Received here.
                return reader.Received;
            }
        }

        [Fact]
        public void Write_on_the_chosen_port_sends_both_lines_and_shows_OK()
        {
            // Each line is padded with spaces to 16 bytes: HELLO gets 11, RT100 V8 gets 8, 32
            // bytes in all.
            Assert.Equal(WriteFrame(Encoding.ASCII.GetBytes("HELLO           RT100 V8        ")), Write_on_COM3("HELLO", "RT100 V8"));
        }

        [Fact]
        public void Write_of_two_blank_lines_sends_zero_bytes()
        {
            // Blank lines go out as 32 zero bytes, not spaces.
            Assert.Equal(WriteFrame(new byte[32]), Write_on_COM3("", ""));
        }

        [Fact]
        public void Write_tells_a_silent_reader_from_a_missing_transponder()
        {
            using (Bench bench = new Bench(Bench.USB3))
            {
                MainForm form = bench.Open();
                Bench.Find<ComboBox>(form, "portCombo").SelectedIndex = 1;
                // With no answers, the ping goes unanswered. The next FarEnd answers the ping,
                // then answers the write with 0x81. Each FarEnd removes its link before the next
                // one reuses COM3.
                using (new FarEnd("COM3"))
                {
                    Assert.Equal(new[] { "No reader found" }, Bench.Click(form, "write_button"));
                }
                using (new FarEnd("COM3", READER, new byte[] { 0x81 }))
                {
                    Assert.Equal(new[] { "No transponder found" }, Bench.Click(form, "write_button"));
                }
            }
        }

        [Fact]
        public void Automatic_write_without_ports_asks_to_connect_a_reader()
        {
            using (Bench bench = new Bench())
            {
                Assert.Equal(new[] { "Error, no serial port found. Please connect RT100v8 and turn it on ..." }, Bench.Click(bench.Open(), "write_button"));
            }
        }

        [Fact]
        public void Automatic_write_tries_USB_before_Bluetooth()
        {
            // The device list names Bluetooth first, so USB going first does not follow list
            // order.
            using (Bench bench = new Bench(Bench.BLUETOOTH5, Bench.USB3))
            using (FarEnd bluetooth = new FarEnd("COM5", READER, WRITTEN))
            using (FarEnd usb = new FarEnd("COM3", READER, WRITTEN))
            {
                Assert.Equal(new[] { "OK" }, Bench.Click(bench.Open(), "write_button"));
                Assert.NotEmpty(usb.Received);
                Assert.Empty(bluetooth.Received);
            }
        }
    }
}
