/*
 * Writes a slice of a byte buffer as gzip data to a file or stream, and reads gzip data back fully
 * into memory. Compression pushes the slice through a GZipStream over the target. In the browser,
 * the async path compresses into a memory buffer first and then copies that buffer to the
 * destination. Decompression reads the whole gzip stream in 2048-byte chunks and returns a new
 * MemoryStream over the collected bytes, starting at position 0.
 */
using System.IO;
using System.Threading.Tasks;
using System.IO.Compression;

namespace App;

public class GzipFile
{
        public static void CompressToFile (string path, byte[] buffer, int offset, int count)
        {
                using (Stream fileStream = System.IO.File.Open (path, System.IO.FileMode.Create))
                using (Stream zipStream = new GZipStream (fileStream, CompressionLevel.Optimal))
                {
                        // The gzip stream is disposed before the file stream, so its final block
                        // and trailer reach the file before the file is closed.
                        zipStream.Write(buffer, offset, count);
                }
        }
      
        public static async Task CompressAsync (Stream destination, byte[] buffer, int offset, int count)
        {
                #pragma warning disable CA1416 // Validate platform compatibility

                // work around the bug with GZipStream.WriteAsync and "browser"
                // due to this bug:
                // https://github.com/dotnet/runtime/issues/66081

                if (System.OperatingSystem.IsBrowser())
                {
                        using (var memoryStream = new System.IO.MemoryStream())
                        {
                                var length = 0;

                                // leaveOpen is true, so disposing the gzip stream writes its
                                // trailer without closing memoryStream, and the length can still
                                // be read afterwards.
                                using (var zipStream = new GZipStream(memoryStream, CompressionLevel.Optimal, true))
                                {
                                        await zipStream.WriteAsync(buffer, offset, count);
                                        await zipStream.FlushAsync();
                                }

                                length = (int) memoryStream.Length;

                                memoryStream.Close();

                                // GetBuffer returns the whole internal array, which can be longer
                                // than the data. For example, 40 compressed bytes in a 256-byte
                                // buffer write only 40.
                                await destination.WriteAsync(memoryStream.GetBuffer(), 0, length);
                        }

                        return;
                }

                #pragma warning restore CA1416

                // Disposing this gzip stream also closes destination, because leaveOpen is left at
                // its default of false.
                using (var zipStream = new GZipStream(destination, CompressionLevel.Optimal))
                {
                        await zipStream.WriteAsync(buffer, offset, count);
                }
        }
      
        public static Stream DecompressFile (string path)
        {
                using (var fileStream = System.IO.File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                        // Decompress reads everything into memory before returning, so the
                        // returned stream stays valid after the file is closed here.
                        return Decompress (fileStream);
                }
        }

        public static Stream Decompress (Stream inputStream)
        {
                // Disposing the gzip stream closes inputStream too. Callers cannot keep using it
                // afterwards.
                using (var zipStream = new GZipStream(inputStream, CompressionMode.Decompress))
                {
                        var bytes = new System.Collections.Generic.List<byte>();
                        var chunk = new byte[2048];

                        while (true)
                        {
                                var read = zipStream.Read(chunk, 0, chunk.Length);

                                // A read of 0 marks the end of the decompressed data. For example,
                                // 5000 bytes arrive as reads of 2048, 2048 and 904, and then 0.
                                if (read == 0)
                                {
                                        break;
                                }

                                for (int i = 0; i < read; i++)
                                {
                                        bytes.Add(chunk[i]);
                                }
                        }

                        // The result is a fixed-size stream over a copy of the collected bytes.
                        return new System.IO.MemoryStream (bytes.ToArray(), 0, bytes.Count);
                }
        }

        public static async Task <Stream> DecompressAsync (Stream inputStream)
        {
                using (System.IO.Compression.GZipStream zipStream = new System.IO.Compression.GZipStream(inputStream, CompressionMode.Decompress))
                {
                        System.Collections.Generic.List<byte>? bytes = new System.Collections.Generic.List<byte>();
                        byte[]? chunk = new byte[2048];

                        while (true)
                        {
                                // This loop is the same as the one in Decompress, but each chunk
                                // is awaited.
                                var read = await zipStream.ReadAsync(chunk, 0, chunk.Length);

                                if (read == 0)
                                {
                                        break;
                                }

                                for (var i = 0; i < read; i++)
                                {
                                        bytes.Add(chunk[i]);
                                }
                        }

                        return new System.IO.MemoryStream (bytes.ToArray(), 0, bytes.Count);
                }
        }
}
