using System;
using System.IO;

namespace Zenranix.RALMETIX
{
	public class BinaryFileTypeInformation
	{
		/// <summary>
		/// http://en.wikipedia.org/wiki/Portable_Executable
		/// </summary>
		const UInt16 IMAGE_FILE_MACHINE_AMD64 = 0x8664;

		/// <summary>
		/// http://en.wikipedia.org/wiki/Portable_Executable
		/// </summary>
		const UInt16 IMAGE_FILE_MACHINE_I386 = 0x014c;

		/// <summary>
		/// http://en.wikipedia.org/wiki/Portable_Executable
		/// </summary>
		const UInt16 IMAGE_FILE_MACHINE_IA64 = 0x0200;

		/// <summary>
		/// http://en.wikipedia.org/wiki/DOS_MZ_executable
		/// </summary>
		const UInt16 MZ_IMAGE = 0x5A4D;

		/// <summary>
		/// http://msdn.microsoft.com/en-us/library/ms809762.aspx
		/// </summary>
		const Int64 PE_POINTER_OFFSET = 0x3c;

		/// <summary>
		/// http://en.wikibooks.org/wiki/X86_Disassembly/Windows_Executable_Files#COFF_File_Header
		/// </summary>
		const Int64 MACHINE_OFFSET = 0x4;

		/// <summary>
		/// Returns the "binary type" of the given file path
		/// http://www.codeproject.com/Articles/15966/Subset-of-PE-COFF-File-Format
		/// </summary>
		/// <param name="filePath">The file to examine</param>
		/// <returns>A BinaryType instance describing the binary files metadata</returns>
		public static BinaryType GetBinaryType(String filePath)
		{
			// Reads only the DOS header, the PE pointer and the COFF machine field. A file shorter
			// than those offsets makes BinaryReader throw EndOfStreamException instead of
			// returning UNKNOWN.
			using (Stream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
			using (BinaryReader br = new BinaryReader(fs))
			{
				// Check if this is an MZ image
				UInt16 mz = br.ReadUInt16();
				// Files without the "MZ" magic, read little-endian as 0x5A4D, are reported as
				// UNKNOWN without further reads.
				if (mz == MZ_IMAGE)
				{
					// The DOS header stores the file offset of the "PE\0\0" signature at 0x3C. The
					// machine field sits 4 bytes past that signature.
					fs.Position = PE_POINTER_OFFSET;
					UInt32 peOffset = br.ReadUInt32();

					fs.Position = peOffset + MACHINE_OFFSET;
					UInt16 machineUint = br.ReadUInt16();

					// Only I386 and AMD64 map to a bitness. IA64 and every other machine value
					// fall through to UNKNOWN.
					switch (machineUint)
					{
						case IMAGE_FILE_MACHINE_I386:
							return BinaryType.BINARY_32BIT;
						case IMAGE_FILE_MACHINE_AMD64:
							return BinaryType.BINARY_64BIT;
						case IMAGE_FILE_MACHINE_IA64:
						default:
							break;
					}
				}
			}

			return BinaryType.UNKNOWN;
		}
	}
}
