/*
 * Checks the decompressor both as a running process and through Program.Decompress. Run starts the
 * built program with dotnet in a fresh temporary folder. The first two tests read its exit code,
 * console text and any file named output left there, and the last calls Decompress directly at
 * offsets zero and three.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Mystical_Ninja_Compression;
using Xunit;

namespace Decompressor.Tests
{
    public class ProgramTests
    {
        // A raw copy, an overlapping back-reference, a byte run and both zero runs; the last byte is read but not run.
        static readonly byte[] Compressed = { 0x00, 0x00, 0x00, 0x10, 0x83, 0x41, 0x42, 0x43, 0x10, 0x03, 0xC1, 0x7F, 0xE0, 0xFF, 0x01, 0x00 };
        static readonly byte[] Decompressed = { 0x41, 0x42, 0x43, 0x41, 0x42, 0x43, 0x41, 0x42, 0x43, 0x7F, 0x7F, 0x7F, 0, 0, 0, 0, 0 };

        // Runs the built program in the given folder with its standard input closed.
        static (int exitCode, string stdout) Run(string folder, params string[] arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardInput = true, RedirectStandardOutput = true };
            // The program's assembly is found next to the test assembly, while its output goes to
            // the working folder.
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Decompressor.dll"));
            foreach (string argument in arguments)
            {
                start.ArgumentList.Add(argument);
            }
            using Process process = Process.Start(start);
            // Closing input makes any read of standard input see end of stream, so the process
            // cannot block waiting for a key.
            process.StandardInput.Close();
            // Output is drained before waiting, so a full pipe cannot stall the child while the
            // test waits for it.
            string stdout = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, stdout);
        }

        [Fact]
        public void StartWithNoFilePrintsBannerAndWritesNothing()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            var (exitCode, stdout) = Run(folder);
            Assert.Equal(0, exitCode);
            Assert.Contains("Drag and drop a compressed file to decompress it", stdout);
            // Given no file, the program must leave the fresh folder without an output file.
            Assert.False(File.Exists(Path.Combine(folder, "output")));
        }

        [Fact]
        public void DecompressFileWritesOutputInCurrentFolder()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string path = Path.Combine(folder, "compressed.bin");
            File.WriteAllBytes(path, Compressed);
            Assert.Equal(0, Run(folder, path).exitCode);
            Assert.Equal(Decompressed, File.ReadAllBytes(Path.Combine(folder, "output")));
        }

        [Fact]
        public void DecompressRunsEveryCommandAtAnyStartOffset()
        {
            Assert.Equal(Decompressed, Program.Decompress(Compressed, 0));
            // Three filler bytes ahead of the data, read from offset 3, must decompress the same
            // as offset 0.
            byte[] embedded = new byte[] { 0xAA, 0xBB, 0xCC }.Concat(Compressed).ToArray();
            Assert.Equal(Decompressed, Program.Decompress(embedded, 3));
        }
    }
}
