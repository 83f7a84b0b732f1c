/*
 * Create sizes the buffer and Init binds the stream and rewinds. PutByte and CopyBlock then write
 * decoded bytes, and ReleaseStream flushes the rest and detaches the stream.
 */
using System.IO;

namespace SevenZip.Compression.LZ
{
	// Circular dictionary of the last windowSize output bytes, flushed to the stream each time it wraps.
	class OutWindow
	{
		byte[] buffer;
		uint pos;
		uint windowSize;
		uint streamPos;
		Stream stream;

		public void Create(uint size)
		{
			if (windowSize != size)
				buffer = new byte[size];
			windowSize = size;
		}

		public void Init(Stream outStream)
		{
			stream = outStream;
			pos = 0;
			streamPos = 0;
		}

		public void ReleaseStream()
		{
			Flush();
			stream = null;
		}

		public void Flush()
		{
			if (pos > streamPos)
				stream.Write(buffer, (int)streamPos, (int)(pos - streamPos));
			if (pos >= windowSize)
				pos = 0;
			streamPos = pos;
		}

		public void PutByte(byte b)
		{
			buffer[pos++] = b;
			if (pos >= windowSize)
				Flush();
		}

		// distance 0 is the last byte written.
		public byte GetByte(uint distance)
		{
			uint p = pos - distance - 1;
			if (p >= windowSize)
				p += windowSize;
			return buffer[p];
		}

		public void CopyBlock(uint distance, uint len)
		{
			uint p = pos - distance - 1;
			// When distance reaches back past pos, the unsigned subtraction wraps and adding
			// windowSize lands in the tail. For example, pos 2, distance 4 and windowSize 8 give p
			// = 5.
			if (p >= windowSize)
				p += windowSize;
			// The copy goes byte by byte, so a source overlapping the output repeats itself:
			// distance 0 writes the last byte len times.
			for (; len > 0; len--)
			{
				if (p >= windowSize)
					p = 0;
				PutByte(buffer[p++]);
			}
		}
	}
}
