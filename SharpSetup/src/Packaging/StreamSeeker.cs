/*
 * Finds a byte pattern in a stream: it first locates a separator, then the first occurrence of a
 * second pattern at or after that separator. The stream is read in 1000-byte chunks that overlap
 * by the pattern length. All of the work happens in the constructor. The stream's position is put
 * back to where the caller left it, and the result is kept in Offset.
 */
using System;
using System.IO;

namespace SharpSetup.Packaging
{
    public class StreamSeeker : IDisposable
    {
        #region Offset Property
        /// <summary>
        /// Stays -1 if the separator is never found. Otherwise it holds the position of
        /// offsetPattern, or the separator's position if offsetPattern never turns up.
        /// </summary>
        public long Offset
        {
            get;
            private set;
        }
        #endregion

        public StreamSeeker(Stream stream, byte[] separator, byte[] offsetPattern)
        {
            Offset = -1;
            int BUFFER_SIZE = 1000;
            byte[] buffer = new byte[BUFFER_SIZE];
            // Saved so that both exit paths can put the stream back where the caller left it.
            var position = stream.Position;
            for (long total = 0; total < stream.Length; )
            {
                bool found = false;
                for (int read = stream.Read(buffer, 0, BUFFER_SIZE), i = 0;
                    i < read - separator.Length; ++i)
                {
                    found = true;
                    for (int j = 0; j < separator.Length; j++)
                        if (buffer[i + j] != separator[j])
                        {
                            found = false;
                            break;
                        }

                    if (found)
                    {
                        // total counts bytes from where the scan began, plus the index within the
                        // current chunk.
                        Offset = total + i;
                        break;
                    }
                }

                if (found)
                    break;

                // Steps back by the separator length so that a match spanning two chunks is read
                // whole in the next chunk. For example, with a 4-byte separator the first chunk
                // covers bytes 0–999, and the next read starts at 996 with total set to 996.
                stream.Seek(-separator.Length, SeekOrigin.Current);
                total += BUFFER_SIZE - separator.Length;
            }

            if (Offset < 0)
            {
                stream.Seek(position, SeekOrigin.Begin);
                return;
            }

            // The second search starts at the separator's first byte, so a pattern that begins
            // inside the separator can also match.
            stream.Seek(Offset, SeekOrigin.Begin);

            // search for OffsetPattern that follows the separator
            for (long total = Offset; total < stream.Length; )
            {
                bool found = false;
                for (int read = stream.Read(buffer, 0, BUFFER_SIZE), i = 0; i < read - offsetPattern.Length; ++i)
                {
                    found = true;
                    for (int j = 0; j < offsetPattern.Length; j++)
                        if (buffer[i + j] != offsetPattern[j])
                        {
                            found = false;
                            break;
                        }

                    if (found)
                    {
                        // Replaces the separator position. If this line never runs, Offset keeps
                        // the separator's position.
                        Offset = total + i;
                        break;
                    }
                }

                if (found)
                    break;

                stream.Seek(-offsetPattern.Length, SeekOrigin.Current);
                total += BUFFER_SIZE - offsetPattern.Length;
            }

            stream.Seek(position, SeekOrigin.Begin);
        }

        /// <summary>
        /// Releases nothing, and the stream stays with the caller.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
