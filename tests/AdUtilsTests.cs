using System;
using System.IO;
using System.Text;
using Xunit;

namespace Tests
{
    public class AdUtilsTests
    {
        [Fact]
        public void ConfDetailExtractorReadsTheSettingsAppendedToTheFileTail()
        {
            string path = Path.GetTempFileName();
            string settings = "unattended_device_register:REG-1\nWebServer:localhost:8443\nsrc:BULK\nBytesToRead:";
            byte[] body = Encoding.ASCII.GetBytes(new string('x', 500) + "\n");
            // The count covers the settings block including its own last line.
            string tail = settings + (settings.Length + 3);
            File.WriteAllBytes(path, body);
            File.AppendAllText(path, tail);

            var extractor = new ConfDetailExtractor(path);
            Assert.True(extractor.startConfDetailExtraction());
            Assert.Equal("REG-1", extractor.cxUDR);
            Assert.Equal("localhost:8443", extractor.cxWebServer);
            Assert.Equal("BULK", extractor.cxSrc);

            File.WriteAllText(path, "no settings here\n");
            Assert.False(new ConfDetailExtractor(path).startConfDetailExtraction());
        }
    }
}
