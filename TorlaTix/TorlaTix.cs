/*
 * Provides small record classes, a logging wrapper that takes the product name and version from
 * assembly metadata and changes header and duplicate-line handling under INTEGRITY, and a
 * table-driven CRC-32 checksum over streams.
 */
using System;
using System.IO;

using PelvatraCommon;
using PelvatraOmegaCommon;

using CAL_DATA;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Security.Cryptography;

namespace TorlaTix
{
    class MachineWithComment
    {
        public string RELATOR { get; set; }
        public string MACHINE { get; set; }
        public string COMMENT { get; set; }
    }

    class FoundRecord
    {
        public string table { get; set; }
        public string name { get; set; }
    }

    class Log4NetWrapper: PelvatraCommon.Log4NetWrapperBase
    {
        public override string GetProductName()
        {
            return ((System.Reflection.AssemblyProductAttribute)System.Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyProductAttribute), false)).Product;
        }
        
        public override string GetProductVersion()
        {
            // The version comes from the entry assembly, while the product name above comes from
            // the executing assembly.
            return System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
        }
        
        protected override string GetLogFilePath()
        {
            try
            {
                return GlobalVariables.LogPath;

            }
            catch(Exception)
            {
                // Used when reading GlobalVariables.LogPath throws; this relative path resolves
                // against the current working directory.
                return @"LOGS\Log.txt";
            }
        }

        public override bool SkipHeader(string fileName)
        {
            return (GlobalVariables.g_option == CLIOption.INTEGRITY);
        }

        protected override void SetSuppressLogLineSeconds()
        {
            // Under INTEGRITY, IgnoreDuplicateSeconds is set to zero instead of taking the base
            // class setting.
            if(GlobalVariables.g_option == CLIOption.INTEGRITY)
                IgnoreDuplicateSeconds = 0;
            else
                base.SetSuppressLogLineSeconds();
        }
    }

    public class AnonymousModel {
        public string From { get; set; }
        public string To { get; set; }
    }

    public class CRC32
    {
        private static readonly uint[] Crc32Table;

        static CRC32()
        {
            Crc32Table = new uint[256];

            for (uint i = 0; i < 256; i++)
            {
                uint entry = i;
                for (uint j = 8; j > 0; j--)
                {
                    if ((entry & 1) == 1)
                    {
                        // 0xEDB88320 is the reflected CRC-32 polynomial, which gives the standard
                        // IEEE CRC-32.
                        entry = (entry >> 1) ^ 0xEDB88320;
                    }
                    else
                    {
                        entry >>= 1;
                    }
                }
                Crc32Table[i] = entry;
            }
        }

        public static uint Calculate(Stream stream)
        {
            // Starting from all ones and inverting at the end is standard CRC-32, so an empty
            // stream returns 0.
            uint crc = uint.MaxValue;
            byte[] buffer = new byte[8192];
            int bytesRead;

            // Reads from the stream's current position to its end; the stream is neither rewound
            // nor closed here.
            while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < bytesRead; i++)
                {
                    // & binds tighter than ^, so the low byte of crc is XORed with the input byte
                    // to pick the table entry.
                    byte index = (byte)(crc & 0xFF ^ buffer[i]);
                    crc = (crc >> 8) ^ Crc32Table[index];
                }
            }

            return ~crc;
        }
    }

}
