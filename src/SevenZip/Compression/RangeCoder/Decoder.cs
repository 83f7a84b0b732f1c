using System.IO;

namespace SevenZip.Compression.RangeCoder
{
	// Range decoder: Code is kept below Range; a byte is shifted in whenever Range drops under 2^24.
	class Decoder
	{
		public const uint kTopValue = 1 << 24;
		public uint Range;
		public uint Code;
		Stream stream;

		public void Init(Stream inStream)
		{
			stream = inStream;
			Range = 0xFFFFFFFF;
			Code = 0;
			// The first byte is always 0; Code must start below Range.
			if (ReadByte() != 0)
				throw new DataErrorException();
			for (int i = 0; i < 4; i++)
				Code = (Code << 8) | ReadByte();
			if (Code == Range)
				throw new DataErrorException();
		}

		public void ReleaseStream()
		{
			stream = null;
		}

		uint ReadByte()
		{
			int b = stream.ReadByte();
			if (b < 0)
				throw new DataErrorException();
			return (uint)b;
		}

		public void Normalize()
		{
			if (Range < kTopValue)
			{
				Code = (Code << 8) | ReadByte();
				Range <<= 8;
			}
		}

		// Bits with probability 1/2, most significant first.
		public uint DecodeDirectBits(int numTotalBits)
		{
			uint result = 0;
			for (int i = 0; i < numTotalBits; i++)
			{
				Range >>= 1;
				uint bit = 0;
				if (Code >= Range)
				{
					Code -= Range;
					bit = 1;
				}
				result = (result << 1) | bit;
				Normalize();
			}
			return result;
		}
	}
}
