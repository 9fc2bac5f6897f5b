using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

// Mono's Windows Forms is not thread-safe
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace M1KPTProgrammer.Tests
{
    /// <summary>
    /// Builds small S-record images and reaches the private steps that sit behind the file and folder dialogs
    /// </summary>
    internal static class TestData
    {
        public const uint BootLoaderSpan = 0x10000;
        public const uint ApplicationSpan = 0x70000;

        public static string SRecord(int RecordType, uint Address, byte[] Data)
        {
            // Types 1, 2 and 3 carry 2, 3 and 4 address bytes; every other type is given 2.
            int AddressBytes = RecordType == 1 ? 2 : RecordType == 2 ? 3 : RecordType == 3 ? 4 : 2;
            List<byte> Body = new List<byte>();
            for (int b = AddressBytes - 1; b >= 0; b--)
            {
                Body.Add((byte)(Address >> (8 * b)));
            }
            Body.AddRange(Data);
            // The count covers the address, the data and the sum byte.
            int Count = Body.Count + 1;
            // This is the one's complement of the low byte of count plus body. SRecord(1, 0x1234,
            // {0xAB}) gives count 4, total 0xF5 and "S1041234AB0A".
            byte Sum = (byte)~(Count + Body.Sum(x => x));
            return "S" + RecordType + Count.ToString("X2") + string.Concat(Body.Select(x => x.ToString("X2"))) + Sum.ToString("X2");
        }

        /// <summary>
        /// A boot loader or application area: start address word, version and checksum words,
        /// the checksum words either the development ones (00 FF 00 FF) or the real sum and its complement
        /// </summary>
        public static string[] Region(uint Start, byte[] Version, bool ValidChecksum)
        {
            // The address is stored big-endian and points 0x100 past the area start.
            byte[] StartAddress = BitConverter.GetBytes(Start + 0x100).Reverse().ToArray();
            byte[] ChecksumWords = { 0x00, 0xFF, 0x00, 0xFF };
            if (ValidChecksum)
            {
                ushort Sum = RegionChecksum(Start, Version);
                // Each byte and its complement add to 0xFF, so these four bytes always sum to
                // 0x1FE, the same as 00 FF 00 FF.
                ChecksumWords = new byte[] { (byte)(Sum >> 8), (byte)Sum, (byte)~(Sum >> 8), (byte)~Sum };
            }
            return new string[]
            {
                SRecord(3, Start, StartAddress),
                SRecord(3, Start + 0x3E2, Version.Concat(new byte[] { 0 }).ToArray()),
                SRecord(3, Start + 0x3FC, ChecksumWords)
            };
        }

        /// <summary>
        /// Sum of the area's bytes with the gaps filled with 0xFF; a checksum and its complement
        /// add up to the same as the development words, so the sum is the same either way
        /// </summary>
        public static ushort RegionChecksum(uint Start, byte[] Version)
        {
            // Only a start of zero is the boot loader; any other start uses the application span.
            uint Span = Start == 0 ? BootLoaderSpan : ApplicationSpan;
            // Byte order does not change the start address sum, 0x1FE stands for the checksum
            // words, and the version's zero adds nothing. Span - 12 counts the 0xFF bytes left
            // after 4 start address bytes, 3 version bytes with their zero and 4 checksum bytes,
            // so this holds for a 3-byte version.
            int Sum = BitConverter.GetBytes(Start + 0x100).Sum(x => x) + Version.Sum(x => x) + 0x1FE + 0xFF * (int)(Span - 12);
            return (ushort)Sum;
        }

        public static string WriteMot(params IEnumerable<string>[] Parts)
        {
            // A new folder per file keeps tests from sharing files.
            string FileName = Path.Combine(NewFolder(), "test.mot");
            List<string> Lines = new List<string> { SRecord(0, 0, System.Text.Encoding.ASCII.GetBytes("M1KPT TEST")) };
            foreach (IEnumerable<string> Part in Parts)
            {
                Lines.AddRange(Part);
            }
            // This S7 end record has start address 0x00010100; its count 05 and sum F8 follow the
            // rule in SRecord.
            Lines.Add("S70500010100F8");
            File.WriteAllLines(FileName, Lines);
            return FileName;
        }

        public static string NewFolder()
        {
            string Folder = Path.Combine(Path.GetTempPath(), "M1KPT" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            return Folder;
        }

        public static object Call(object Target, string MethodName, params object[] Arguments)
        {
            // GetMethod throws AmbiguousMatchException when the name is overloaded, so the name
            // must be unique on the type.
            MethodInfo Method = Target.GetType().GetMethod(MethodName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            try
            {
                return Method.Invoke(Target, Arguments);
            }
            catch (TargetInvocationException ex)
            {
                // Passes on the method's own exception so tests can assert its type.
                throw ex.InnerException;
            }
        }

        public static object GetField(object Target, string FieldName)
        {
            // GetType() gives the runtime type, and private fields declared on a base class are
            // not found through it.
            return Target.GetType().GetField(FieldName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Target);
        }
    }
}
