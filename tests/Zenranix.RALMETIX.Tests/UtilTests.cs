/*
 * Tests the TextUtil string helpers and BinaryFileTypeInformation.GetBinaryType, writing small
 * handmade file contents into one temporary file that is deleted afterwards.
 */
using System;
using System.IO;
using Xunit;

namespace Zenranix.RALMETIX.Tests
{
	public class UtilTests
	{
		[Fact]
		public void TextUtilNormalisesLinesAndWhiteSpace()
		{
			string nl = Environment.NewLine;
			Assert.Equal("", TextUtil.FixNewLines(null));
			// Each CRLF, LF or lone CR becomes Environment.NewLine, and null becomes empty.
			Assert.Equal("a" + nl + "b" + nl + "cd", TextUtil.FixNewLines("a\r\nb\ncd\r"));
			Assert.Equal("", TextUtil.RemoveWhiteSpace(""));
			// Runs of whitespace collapse into one space, leading and trailing runs included.
			Assert.Equal(" a b ", TextUtil.RemoveWhiteSpace("\ta \r\n b  "));
			Assert.Equal("", TextUtil.FirstLineEllipsis(null));
			Assert.Equal(" one ", TextUtil.FirstLineEllipsis(" one "));
			// A single line comes back untrimmed; a multi-line text is cut to its trimmed first
			// line plus " (...)".
			Assert.Equal("one (...)", TextUtil.FirstLineEllipsis("  one\r\ntwo"));
		}

		[Fact]
		public void BinaryFileTypeReadsTheMachineOfAPortableExecutable()
		{
			string path = Path.GetTempFileName();
			try
			{
				Assert.Equal(BinaryType.BINARY_32BIT, TypeOf(path, PortableExecutable(0x014c)));
				Assert.Equal(BinaryType.BINARY_64BIT, TypeOf(path, PortableExecutable(0x8664)));
				// A machine value the reader does not map, followed by a file without the MZ
				// header.
				Assert.Equal(BinaryType.UNKNOWN, TypeOf(path, PortableExecutable(0x0200)));
				Assert.Equal(BinaryType.UNKNOWN, TypeOf(path, new byte[] { (byte)'#', (byte)'!', 0, 0 }));
			}
			finally
			{
				File.Delete(path);
			}
		}

		static BinaryType TypeOf(string path, byte[] content)
		{
			File.WriteAllBytes(path, content);
			return BinaryFileTypeInformation.GetBinaryType(path);
		}

		/// <summary>
		/// Builds 0x90 bytes: "MZ" at 0, the PE header offset 0x80 at 0x3c, "PE" followed by two
		/// zero bytes at 0x80, then the machine little-endian at 0x84, so 0x8664 puts 0x64 at 0x84
		/// and 0x86 at 0x85.
		/// </summary>
		static byte[] PortableExecutable(ushort machine)
		{
			var bytes = new byte[0x90];
			bytes[0] = (byte)'M';
			bytes[1] = (byte)'Z';
			bytes[0x3c] = 0x80;
			bytes[0x80] = (byte)'P';
			bytes[0x81] = (byte)'E';
			bytes[0x84] = (byte)(machine & 0xff);
			bytes[0x85] = (byte)(machine >> 8);
			return bytes;
		}
	}
}
