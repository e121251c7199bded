/*
 * Tests RTComm alone, with no form, against a FarEnd on COM3.
 */
using Xunit;

namespace V8_Customizer.Tests
{
    public class RTCommTests
    {
        [Fact]
        public void get_loaded_application_reads_id_and_version_after_0x84()
        {
            using (new Bench())
            using (new FarEnd("COM3", new byte[] { 0x84, 0x08, 0x02 }, new byte[] { 0x81 }))
            {
                RTComm reader = new RTComm();
                Assert.True(reader.open("COM3"));
                AppInfo info = reader.get_loaded_application();
                // The 0x84 answer gives id 8 and version 2. The next answer, 0x81, gives null.
                Assert.Equal(new[] { 0x08, 0x02 }, new[] { info.id, info.version });
                Assert.Null(reader.get_loaded_application());
                reader.close();
            }
        }

        [Fact]
        public void send_command_frames_0x03_with_each_FE_doubled()
        {
            using (new Bench())
            using (FarEnd far = new FarEnd("COM3"))
            {
                RTComm reader = new RTComm();
                Assert.True(reader.open("COM3"));
                reader.send_command(new byte[] { 0x41, 0xFE, 0x42 });
                reader.close();
                // Gives the Serve thread, which polls every 20 ms, time to record the bytes.
                System.Threading.Thread.Sleep(200);
                // FE 00 03, then the payload with its FE sent as FE FE, then FE 01.
                Assert.Equal(new byte[] { 0xFE, 0x00, 0x03, 0x41, 0xFE, 0xFE, 0x42, 0xFE, 0x01 }, far.Received);
            }
        }
    }
}
