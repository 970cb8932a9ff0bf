/*
 * Reads values of any bit length, most significant bit first, from a stream of bytes, as the SWF
 * header stores its stage rectangle.
 */
using System.IO;

namespace Shared.Miscellenous
{
	public class BitManipulation
	{
		private BinaryReader reader;
		private int currentByte;
		private int bitsLeft = 0;

		public BitManipulation(BinaryReader reader)
		{
			this.reader = reader;
		}

		public uint ReadUBits(int count)
		{
			uint result = 0;
			for(int n = 0; n < count; n++)
			{
				if(bitsLeft == 0)
				{
					currentByte = reader.ReadByte();
					bitsLeft = 8;
				}
				bitsLeft--;
				result = (result << 1) | (uint)((currentByte >> bitsLeft) & 1);
			}
			return result;
		}

		/// <summary>
		/// Reads a two's-complement value of count bits and extends its sign.
		/// </summary>
		public int ReadSBits(int count)
		{
			int result = (int)ReadUBits(count);
			if(count > 0 && count < 32 && (result & (1 << (count - 1))) != 0)
				result |= -1 << count;
			return result;
		}
	}
}
