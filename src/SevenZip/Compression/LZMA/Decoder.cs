/*
 * Decodes a raw LZMA stream. SetDecoderProperties must run first to size the literal models and
 * the output window. Code then decodes packets until outSize bytes are written or the end marker
 * appears. Under the current state and position, isMatch picks a literal; otherwise isRep picks a
 * new match or a reuse of one of the last four distances, rep0 to rep3. The twelve-value state
 * tracks recent packet kinds to select probability models, and OutWindow holds the history that
 * matches copy from.
 */
using System;
using System.IO;
using SevenZip.Compression.LZ;
using SevenZip.Compression.RangeCoder;

namespace SevenZip.Compression.LZMA
{
	// LZMA decoder: literals, matches, rep matches and lengths decoded through adaptive bit models.
	public class Decoder
	{
		const int kNumStates = 12;
		const int kNumPosStatesBitsMax = 4;
		const int kNumLenToPosStates = 4;
		const int kNumAlignBits = 4;
		const uint kStartPosModelIndex = 4;
		const uint kEndPosModelIndex = 14;
		/// <summary>
		/// 1 &lt;&lt; 7 = 128: distances below this are coded through posDecoders.
		/// </summary>
		const uint kNumFullDistances = 1 << ((int)kEndPosModelIndex / 2);
		const uint kMatchMinLen = 2;

		// Match lengths: 0-7 (low, per posState), 8-15 (mid, per posState), 16-271 (high).
		class LenDecoder
		{
			BitDecoder choice;
			BitDecoder choice2;
			/// <summary>
			/// One 3-bit tree per posState, sixteen in all, for the largest pb.
			/// </summary>
			BitTreeDecoder[] lowCoder = new BitTreeDecoder[1 << kNumPosStatesBitsMax];
			BitTreeDecoder[] midCoder = new BitTreeDecoder[1 << kNumPosStatesBitsMax];
			BitTreeDecoder highCoder = new BitTreeDecoder(8);

			public LenDecoder()
			{
				for (int i = 0; i < lowCoder.Length; i++)
				{
					lowCoder[i] = new BitTreeDecoder(3);
					midCoder[i] = new BitTreeDecoder(3);
				}
			}

			public void Init()
			{
				choice.Init();
				choice2.Init();
				for (int i = 0; i < lowCoder.Length; i++)
				{
					lowCoder[i].Init();
					midCoder[i].Init();
				}
				highCoder.Init();
			}

			public uint Decode(RangeCoder.Decoder rd, uint posState)
			{
				// Example: choice 1, choice2 0 and a mid tree value of 5 give 13; Code then adds
				// kMatchMinLen for a length of 15.
				if (choice.Decode(rd) == 0)
					return lowCoder[posState].Decode(rd);
				if (choice2.Decode(rd) == 0)
					return 8 + midCoder[posState].Decode(rd);
				return 16 + highCoder.Decode(rd);
			}
		}

		OutWindow outWindow = new OutWindow();
		RangeCoder.Decoder rangeDecoder = new RangeCoder.Decoder();

		BitDecoder[] isMatch = new BitDecoder[kNumStates << kNumPosStatesBitsMax];
		BitDecoder[] isRep = new BitDecoder[kNumStates];
		BitDecoder[] isRepG0 = new BitDecoder[kNumStates];
		BitDecoder[] isRepG1 = new BitDecoder[kNumStates];
		BitDecoder[] isRepG2 = new BitDecoder[kNumStates];
		BitDecoder[] isRep0Long = new BitDecoder[kNumStates << kNumPosStatesBitsMax];
		BitTreeDecoder[] posSlotDecoder = new BitTreeDecoder[kNumLenToPosStates];
		/// <summary>
		/// 128 - 14 = 114 reverse-tree models shared by position slots 4 to 13.
		/// </summary>
		BitDecoder[] posDecoders = new BitDecoder[kNumFullDistances - kEndPosModelIndex];
		BitTreeDecoder posAlignDecoder = new BitTreeDecoder(kNumAlignBits);
		LenDecoder lenDecoder = new LenDecoder();
		LenDecoder repLenDecoder = new LenDecoder();
		BitDecoder[] literals;

		int lc;
		uint literalPosMask;
		uint posStateMask;
		uint dictionarySize;

		public Decoder()
		{
			for (int i = 0; i < kNumLenToPosStates; i++)
				posSlotDecoder[i] = new BitTreeDecoder(6);
		}

		// properties: byte lc + 9 * (lp + 5 * pb), then the dictionary size (UInt32, little endian).
		public void SetDecoderProperties(byte[] properties)
		{
			// The first byte must be below 225. For example, 93 gives lc 3, lp 0 and pb 2.
			if (properties == null || properties.Length < 5 || properties[0] >= 9 * 5 * 5)
				throw new InvalidParamException();
			lc = properties[0] % 9;
			int lp = properties[0] / 9 % 5;
			int pb = properties[0] / 45;
			literalPosMask = (1u << lp) - 1;
			posStateMask = (1u << pb) - 1;
			// Each literal context owns 0x300 models; lc 3 and lp 0 give 8 contexts, 6144 models.
			literals = new BitDecoder[0x300 << (lc + lp)];
			// The window is at least 4096 bytes, even for a tiny declared dictionary.
			dictionarySize = Math.Max(BitConverter.ToUInt32(properties, 1), 1);
			outWindow.Create(Math.Max(dictionarySize, 1 << 12));
		}

		void Init()
		{
			foreach (BitDecoder[] models in new[] { isMatch, isRep, isRepG0, isRepG1, isRepG2, isRep0Long, posDecoders, literals })
				for (int i = 0; i < models.Length; i++)
					models[i].Init();
			for (int i = 0; i < kNumLenToPosStates; i++)
				posSlotDecoder[i].Init();
			posAlignDecoder.Init();
			lenDecoder.Init();
			repLenDecoder.Init();
		}

		// A literal is 8 bits through a tree; after a match, bits follow the byte at rep0 until one differs.
		byte DecodeLiteral(uint offset, bool afterMatch, byte matchByte)
		{
			uint symbol = 1;
			// Matched mode: each bit is decoded with the next bit of matchByte as context, until
			// the first bit that differs.
			while (afterMatch && symbol < 0x100)
			{
				uint matchBit = (uint)(matchByte >> 7) & 1;
				matchByte <<= 1;
				// matchBit picks one of the two 256-model blocks at offset + 0x100 or offset +
				// 0x200; the plain tree below uses offset + symbol.
				uint bit = literals[offset + ((1 + matchBit) << 8) + symbol].Decode(rangeDecoder);
				symbol = (symbol << 1) | bit;
				afterMatch = bit == matchBit;
			}
			while (symbol < 0x100)
				symbol = (symbol << 1) | literals[offset + symbol].Decode(rangeDecoder);
			return (byte)symbol;
		}

		// outSize -1: size unknown, decode up to the end marker. inSize is not needed.
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			// literals is only created by SetDecoderProperties, so Code cannot run before it.
			if (literals == null)
				throw new InvalidParamException();
			rangeDecoder.Init(inStream);
			outWindow.Init(outStream);
			Init();
			// state < 7: the last packet was a literal.
			int state = 0;
			uint rep0 = 0, rep1 = 0, rep2 = 0, rep3 = 0;
			ulong pos = 0;
			// outSize -1 becomes the largest ulong, so only the end marker stops the loop.
			ulong size = (ulong)outSize;
			while (pos < size)
			{
				uint posState = (uint)pos & posStateMask;
				if (isMatch[(state << kNumPosStatesBitsMax) + posState].Decode(rangeDecoder) == 0)
				{
					byte prev = pos == 0 ? (byte)0 : outWindow.GetByte(0);
					// Context from the low lp bits of pos and the top lc bits of the previous
					// byte. With lc 3, lp 0 and a previous byte of 0xE0, that is 7, so the offset
					// is 5376.
					uint offset = 0x300u * ((((uint)pos & literalPosMask) << lc) + (uint)(prev >> (8 - lc)));
					outWindow.PutByte(DecodeLiteral(offset, state >= 7, state >= 7 ? outWindow.GetByte(rep0) : (byte)0));
					// After a literal, states 0 to 3 go to 0, 4 to 9 drop by 3, and 10 and 11 drop
					// by 6.
					state = state < 4 ? 0 : state < 10 ? state - 3 : state - 6;
					pos++;
					continue;
				}
				uint len;
				if (isRep[state].Decode(rangeDecoder) == 1)
				{
					// A rep needs earlier output to copy from.
					if (pos == 0)
						throw new DataErrorException();
					if (isRepG0[state].Decode(rangeDecoder) == 0)
					{
						// Short rep: one byte from rep0.
						if (isRep0Long[(state << kNumPosStatesBitsMax) + posState].Decode(rangeDecoder) == 0)
						{
							state = state < 7 ? 9 : 11;
							outWindow.PutByte(outWindow.GetByte(rep0));
							pos++;
							continue;
						}
					}
					else
					{
						uint distance;
						if (isRepG1[state].Decode(rangeDecoder) == 0)
							distance = rep1;
						else
						{
							if (isRepG2[state].Decode(rangeDecoder) == 0)
								distance = rep2;
							else
							{
								// The chosen distance moves to rep0 and the ones before it shift
								// down a place.
								distance = rep3;
								rep3 = rep2;
							}
							rep2 = rep1;
						}
						rep1 = rep0;
						rep0 = distance;
					}
					len = repLenDecoder.Decode(rangeDecoder, posState) + kMatchMinLen;
					state = state < 7 ? 8 : 11;
				}
				else
				{
					rep3 = rep2;
					rep2 = rep1;
					rep1 = rep0;
					len = lenDecoder.Decode(rangeDecoder, posState) + kMatchMinLen;
					state = state < 7 ? 7 : 10;
					// The length picks the slot tree: min(len - 2, 3).
					uint posSlot = posSlotDecoder[Math.Min(len - kMatchMinLen, kNumLenToPosStates - 1)].Decode(rangeDecoder);
					if (posSlot < kStartPosModelIndex)
						rep0 = posSlot;
					else
					{
						// Example: slot 9 gives 3 direct bits and a base of 3 << 3 = 24, so
						// distances 24 to 31.
						int numDirectBits = (int)(posSlot >> 1) - 1;
						rep0 = (2 | (posSlot & 1)) << numDirectBits;
						if (posSlot < kEndPosModelIndex)
							rep0 += BitTreeDecoder.ReverseDecode(posDecoders, rep0 - posSlot - 1, rangeDecoder, numDirectBits);
						else
						{
							// Slots from 14 up: the high extra bits are read raw and the low four
							// come from the align tree.
							rep0 += rangeDecoder.DecodeDirectBits(numDirectBits - kNumAlignBits) << kNumAlignBits;
							rep0 += posAlignDecoder.ReverseDecode(rangeDecoder);
						}
					}
					// rep0 counts back from the last byte (0 = previous byte), so it must be below
					// both pos and the dictionary size.
					if (rep0 >= pos || rep0 >= dictionarySize)
					{
						// Distance 0xFFFFFFFF is the end marker.
						if (rep0 == 0xFFFFFFFF)
							break;
						throw new DataErrorException();
					}
				}
				// A match may not run past outSize.
				if (len > size - pos)
					throw new DataErrorException();
				outWindow.CopyBlock(rep0, len);
				pos += len;
			}
			outWindow.ReleaseStream();
			rangeDecoder.ReleaseStream();
			// Reports input bytes consumed and output bytes written.
			if (progress != null)
				progress.SetProgress(inStream.Position, (long)pos);
		}
	}
}
