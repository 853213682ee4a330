/*
 * Reads settings stored at the end of a file. The last text line has the form BytesToRead:<n>, and
 * the final n bytes of the file hold key:value lines. startConfDetailExtraction finds n, then
 * readConfigDetails and tokenizeMultipleLines fill cxUDR, cxWebServer and cxSrc, which stay "" for
 * keys that are absent.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

public class ConfDetailExtractor
{
    /// <summary>
    /// Set by startConfDetailExtraction; readConfigDetails relies on it being set first.
    /// </summary>
    public int numberOfBytes = 0;
    public string injectedUnattended_device_register = "unattended_device_register:";
    public string injectedWebServer = "WebServer:";
    public string injectedSrc = "src:";
    public string injectedBytesToRead = "BytesToRead:";

    public string cxUDR = "";
    public string cxWebServer = "";
    public string cxSrc = "";

    public string filePath = "";

    public ConfDetailExtractor(string filePath)
    {
        this.filePath = filePath;
    }

    /// <summary>
    /// Reads every line to keep the last one, so BytesToRead:120 gives numberOfBytes 120. Returns
    /// false when the trailer is missing, the number does not parse or the tail read throws.
    /// </summary>
    public bool startConfDetailExtraction()
    {
        try
        {
            using (StreamReader reader = new StreamReader(filePath))
            {
                string lastLine = "";
                string line;
                int dataStartIndex = 0;

                while ((line = reader.ReadLine()) != null)
                {
                    lastLine = line;
                }

                if (!lastLine.Contains(injectedBytesToRead))
                {
                    return false;
                }

                dataStartIndex = lastLine.IndexOf(':');
                var startString = new string(lastLine.Skip(dataStartIndex + 1).ToArray());

                numberOfBytes = int.Parse(startString);
                readConfigDetails();
                return true;
            }
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Reads the last numberOfBytes bytes and decodes them with the system default encoding. A
    /// count larger than the file makes Seek throw, and a negative count makes the buffer
    /// allocation throw.
    /// </summary>
    public void readConfigDetails()
    {
        using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
        {
            // Calculate the starting byte position
            long startPosition = (fileStream.Length - numberOfBytes);

            // Seek to the starting position
            fileStream.Seek(startPosition, SeekOrigin.Begin);

            // Create a buffer to store the data
            byte[] buffer = new byte[numberOfBytes];

            // Read the specified number of bytes from the file
            int bytesRead = fileStream.Read(buffer, 0, numberOfBytes);

            // Convert the byte array to a string
            string data = Encoding.Default.GetString(buffer, 0, bytesRead);

            tokenizeMultipleLines(data);
        }
    }

    /// <summary>
    /// Splits on '\n' only, so values from CRLF data keep a trailing '\r'. A value is everything
    /// after the first colon: WebServer:host:8080 gives host:8080. Keys match case-insensitively, a
    /// later duplicate overwrites an earlier one, and unmatched lines are ignored.
    /// </summary>
    public void tokenizeMultipleLines(string injectedData)
    {
        // Split the string into lines
        string[] lines = injectedData.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

        // Iterate over each line
        foreach (string line in lines)
        {
            int dataStartIndex = line.IndexOf(':');

            var result = new string(line.Skip(dataStartIndex + 1).ToArray());

            if (line.StartsWith(injectedUnattended_device_register, StringComparison.OrdinalIgnoreCase))
            {
                cxUDR = result;
            }
            else if (line.StartsWith(injectedWebServer, StringComparison.OrdinalIgnoreCase))
            {
                cxWebServer = result;
            }
            else if (line.StartsWith(injectedSrc, StringComparison.OrdinalIgnoreCase))
            {
                cxSrc = result;
            }
        }
    }
}
