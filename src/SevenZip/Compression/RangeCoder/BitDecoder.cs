/*
 * Decode splits the decoder's Range by Prob, takes the bit from the side of the split where Code
 * lies, and then adapts Prob.
 */
namespace SevenZip.Compression.RangeCoder
{
	// One adaptive bit: Prob is the 11-bit probability of a 0, moved 1/32 toward each decoded bit.
	struct BitDecoder
	{
		public const int kNumBitModelTotalBits = 11;
		public const uint kBitModelTotal = 1 << kNumBitModelTotalBits;
		const int kNumMoveBits = 5;
		uint Prob;

		public void Init()
		{
			Prob = kBitModelTotal >> 1;
		}

		public uint Decode(Decoder rangeDecoder)
		{
			// Range is shifted down 11 bits first, so the product with an 11-bit Prob stays within
			// 32 bits.
			uint bound = (rangeDecoder.Range >> kNumBitModelTotalBits) * Prob;
			uint bit;
			if (rangeDecoder.Code < bound)
			{
				rangeDecoder.Range = bound;
				Prob += (kBitModelTotal - Prob) >> kNumMoveBits;
				bit = 0;
			}
			else
			{
				rangeDecoder.Range -= bound;
				rangeDecoder.Code -= bound;
				Prob -= Prob >> kNumMoveBits;
				bit = 1;
			}
			// Normalize reads in a byte once Range falls below 2^24.
			rangeDecoder.Normalize();
			return bit;
		}
	}
}
