/*
 * Reads a fixed-width symbol from the range decoder, one modelled bit at a time. The bit models
 * form a binary tree: node m has children 2m and 2m+1. Decode takes the bits most significant
 * first; ReverseDecode takes them least significant first.
 */
using System;

namespace SevenZip.Compression.RangeCoder
{
	struct BitTreeDecoder
	{
		BitDecoder[] Models;
		int NumBitLevels;

		public BitTreeDecoder(int numBitLevels)
		{
			NumBitLevels = numBitLevels;
			// The root is at index 1 and index 0 is never used, which is why Init starts at 1.
			Models = new BitDecoder[1 << numBitLevels];
		}

		public void Init()
		{
			for (uint i = 1; i < (1 << NumBitLevels) ; i++)
				Models[i].Init();
		}

		public uint Decode(Decoder rangeDecoder)
		{
			uint m = 1;
			for (int bitIndex = NumBitLevels; bitIndex > 0; bitIndex--)
				m = (m << 1) + Models[m].Decode(rangeDecoder);
			// m ends with a leading 1 above the decoded bits, which this subtraction removes. With
			// 3 levels and bits 1,1,0, m goes 1, 3, 7, 14, giving 14 - 8 = 6.
			return m - ((uint)1 << NumBitLevels);
		}

		public uint ReverseDecode(Decoder rangeDecoder)
		{
			uint m = 1;
			uint symbol = 0;
			for (int bitIndex = 0; bitIndex < NumBitLevels; bitIndex++)
			{
				uint bit = Models[m].Decode(rangeDecoder);
                m <<= 1;
				m += bit;
				// Each bit goes to the next higher position, so bits 1,1,0 give 3 rather than 6.
				symbol |= (bit << bitIndex);
			}
			return symbol;
		}

		/// <summary>
		/// Same as ReverseDecode, on a tree stored in a shared array starting at startIndex.
		/// </summary>
		public static uint ReverseDecode(BitDecoder[] Models, UInt32 startIndex, 
			Decoder rangeDecoder, int NumBitLevels)
		{
			uint m = 1;
			uint symbol = 0;
			for (int bitIndex = 0; bitIndex < NumBitLevels; bitIndex++)
			{
				uint bit = Models[startIndex + m].Decode(rangeDecoder);
				m <<= 1;
				m += bit;
				symbol |= (bit << bitIndex);
			}
			return symbol;
		}
	}
}
