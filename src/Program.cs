/*
 * Reads the file named by the first argument, decompresses it from offset 0 and writes the bytes
 * to "output" in the working directory. Decompress reads a big-endian 32-bit header, then handles
 * one command byte at a time, appending a back-reference copy, literals, a repeated byte or zeros
 * to a growing list.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Mystical_Ninja_Compression
{
    class Program
    {
        static void Main(string[] args)
        {
            if(args.Length == 0)
            {
                Console.WriteLine("Mystical Ninja for N64 compression");
                Console.WriteLine("By LorbeVan");
                Console.WriteLine("Drag and drop a compressed file to decompress it");
                Console.Read();
                return;
            }
            FileStream file = new FileStream(args[0], FileMode.Open);

            byte[] inputFile = new byte[file.Length];
            file.Read(inputFile, 0, inputFile.Length);
            file.Close();

            byte[] outputFile = Decompress(inputFile, 0);
            FileStream output = new FileStream("output", FileMode.Create);

            output.Write(outputFile, 0, outputFile.Length);
            output.Flush();
            output.Close();
            
        }


        public static byte[] Decompress(byte[] inputFile, int startOffset)
        {
            uint decompSize = (uint)((inputFile[startOffset] << 24) + (inputFile[startOffset + 1] << 16) + (inputFile[startOffset + 2] << 8) + (inputFile[startOffset + 3]));
            List<byte> output = new List<byte>();
            uint j = (uint)startOffset + 4;
            int cmdChar = inputFile[j];
            j++;
            // The header value bounds the input position j, not the output length.
            while (j < decompSize+startOffset)
            {
                if (cmdChar < 0x80)
                {
                    int b2 = inputFile[j];
                    j++;
                    // The low 2 bits of the command and the next byte give a 10-bit distance back,
                    // and the count is bits 2-6 plus 2; for example 0x05,0x10 copies 3 bytes
                    // starting 272 back. Copying byte by byte lets an overlapping copy repeat
                    // recent output.
                    int offset = ((cmdChar << 8) + b2) & 0x3FF;
                    offset = output.Count - offset;
                    for (int count = (cmdChar >> 2) + 2; count > 0; count--)
                    {
                        output.Add(output[offset]);
                        offset++;
                    }
                }
                else if (cmdChar < 0xA0)
                {
                    // 0x80-0x9F copy as many literal bytes as the low 5 bits say, 0 to 31.
                    for (int count = cmdChar & 0x1F; count > 0; count--)
                    {
                        output.Add(inputFile[j]);
                        j++;
                    }
                }
                else if (cmdChar < 0xE0)
                {
                    // 0xA0-0xDF repeat the next byte (low 5 bits + 2) times.
                    int count = (cmdChar & 0x1F) + 2;
                    byte value = inputFile[j];
                    j++;
                    for (; count > 0; count--)
                    {
                        output.Add(value);
                    }
                }
                else if (cmdChar < 0xFF)
                {
                    // 0xE0-0xFE write (low 5 bits + 2) zeros, at most 32.
                    for (int count = (cmdChar & 0x1F) + 2; count > 0; count--)
                    {
                        output.Add(0);
                    }
                }
                else
                {
                    // 0xFF takes its zero count from the next byte, giving 2 to 257.
                    byte count = inputFile[j];
                    j++;
                    for (int amt = count + 2; amt > 0; amt--)
                    {
                        output.Add(0);
                    }
                }
                // Each pass ends by fetching the next command, so one byte past the last command's
                // data is read.
                cmdChar = inputFile[j];
                j++;
            }

            return output.ToArray();
        }
    }
}
