using System;
using System.IO;
using System.Net;
using System.Text;

namespace Obridor.Shared.Core
{
    public class Streams
    {
        private Streams() { }

        /// <summary>
        /// Copies the whole response body, rewinds the copy to 0 for the caller and closes the
        /// response stream. The response object itself is not closed here.
        /// </summary>
        public static MemoryStream MemoryStreamFromHttpWebResponse(HttpWebResponse response)
        {
            MemoryStream ms = new MemoryStream();
            byte[] buffer = new byte[4097];
            int bytesRead = 0;

            Stream respStream = response.GetResponseStream();
            do
            {
                // The final pass reads 0 bytes and writes nothing, which ends the loop.
                bytesRead = respStream.Read(buffer, 0, buffer.Length);
                ms.Write(buffer, 0, bytesRead);

            } while (bytesRead != 0);

            ms.Position = 0;
            respStream.Close();

            return ms;
        }

        public static string StreamToString(Stream stream)
        {
            StringBuilder sb = new StringBuilder();
            using (StringWriter writer = new StringWriter(sb))
            {
                // The reader is never disposed, so the stream is not closed here.
                StreamReader sr = new StreamReader(stream);
                writer.Write(sr.ReadToEnd());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Reads from the current position to the end and does not close the stream.
        /// </summary>
        public static byte[] ReadStream(Stream stream)
        {
            byte[] buffer = new byte[32768];
            int read = 0;
            int chunk;

            while ((chunk = stream.Read(buffer, read, buffer.Length - read)) > 0)
            {
                read += chunk;

                // If we've reached the end of our buffer, check to see if there's 
                // any more information
                if (read == buffer.Length)
                {
                    // This one-byte probe tells a buffer filled exactly at end of stream from one
                    // with more data waiting. A 32768-byte stream stops here, while one more byte
                    // doubles the buffer to 65536.
                    int nextByte = stream.ReadByte();

                    // End of stream? If so, we don't need to worry about resizing the 
                    // buffer
                    if (nextByte == -1)
                    {
                        break;
                    }

                    // Nope. Resize the buffer, put in the byte we've just 
                    // read, and continue
                    byte[] tempBuffer = new byte[buffer.Length * 2];
                    Array.Copy(buffer, tempBuffer, buffer.Length);
                    tempBuffer[read] = (byte)nextByte;
                    buffer = tempBuffer;
                    read++;
                }
            }

            // Buffer is now too big. Shrink it.
            byte[] ret = new byte[read];
            Array.Copy(buffer, ret, read);
            return ret;
        }
    }
}
