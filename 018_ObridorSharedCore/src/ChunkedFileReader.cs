using System;
using System.IO;

namespace Obridor.Shared.Core
{
    public class ChunkedFileReader:IDisposable
    {
        /// <summary>
        /// A full block is returned as this array itself. The next ReadFileBlock clears and refills
        /// it, so callers must copy a block before reading the next one.
        /// </summary>
        string[] lines = new string[0];

        public ChunkedFileReader(String filename, int blockSize = 10000)
        {
            Filename = filename;
            BlockSize = blockSize;
            lines = new string[BlockSize];
        }

        private StreamReader streamReader = null;

        public void Dispose() {
            if (streamReader != null)
            {
                streamReader.Dispose();
                streamReader = null;
                // The buffer is cleared only when a reader had been opened.
                Array.Clear(lines, 0, lines.Length);
            }
        }

        public String Filename { get; private set; }
       
        public int BlockSize { get; private set; }

        public bool EoF
        {
            get
            {   if (streamReader == null) return true;
                // Before the first ReadFileBlock no reader exists, so EoF reads true until a block
                // has been read.
                return streamReader.Peek() == -1 ;
            }
        }

        public string[] ReadFileBlock(bool ignoreEmpty = false)
        {
            Array.Clear(lines, 0, lines.Length);

            int length = 0; 
            // The file is opened on the first read, not in the constructor.
            if (streamReader == null) streamReader = new StreamReader(Filename);
            while (length < BlockSize && streamReader.Peek() > -1)
            {
                var line = streamReader.ReadLine();
                // Skipped blank or whitespace-only lines do not count toward BlockSize.
                if (ignoreEmpty && string.IsNullOrEmpty(line.Trim()))
                {
                    continue;
                }
                lines[length++] = line;
            }

            // The final short block is an exact-length copy. For example, 25,000 lines with a
            // BlockSize of 10,000 give blocks of 10,000, 10,000 and 5,000.
            if (length < BlockSize)
            {
                var newLines = new string[length];
                Array.Copy(lines, newLines, length);
                return newLines;   // The last chunk must be less than the blocksize
            }
            return lines;
        }

        public void Close()
        {
            this.Dispose();
        }
    }
}
