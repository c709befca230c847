using System.IO;

/// <summary>
/// Builds test input: plain fields go least significant bit first, Huffman codes most significant bit first.
/// </summary>
internal sealed class BitWriter
{
   private MemoryStream output = new MemoryStream();
   private int pending;
   private int pendingCount;

   public BitWriter Bits(int value, int count)
   {
      for (int i = 0; i < count; i++)
      {
         // Each bit lands above the ones already pending, so fields come out least significant bit
         // first; a full byte is flushed at once.
         pending |= ((value >> i) & 1) << pendingCount++;
         if (pendingCount == 8)
            Align();
      }
      return this;
   }

   public BitWriter Code(int code, int length)
   {
      // Walks from the top bit down, so the code's most significant bit is written first.
      for (int i = length - 1; i >= 0; i--)
         Bits(code >> i, 1);
      return this;
   }

   public BitWriter Align()
   {
      if (pendingCount > 0)
         output.WriteByte((byte)pending);
      pending = pendingCount = 0;
      return this;
   }

   public BitWriter Header(bool final, int type)
   {
      return Bits(final ? 1 : 0, 1).Bits(type, 3);
   }

   public BitWriter Stored(byte[] data, bool final)
   {
      // The length goes in on a byte boundary as data.Length XOR 0x53B5; the raw bytes follow
      // unchanged.
      Header(final, 3).Align().Bits(data.Length ^ 0x53B5, 16);
      output.Write(data, 0, data.Length);
      return this;
   }

   /// <summary>
   /// Writes a literal/length symbol with its fixed-block code.
   /// </summary>
   public BitWriter Fixed(int symbol)
   {
      if (symbol < 144)
         return Code(0x30 + symbol, 8);
      if (symbol < 256)
         return Code(0x190 + symbol - 144, 9);
      // Symbols 256 to 279 get 7-bit codes: 256 is written as 0000000.
      if (symbol < 280)
         return Code(symbol - 256, 7);
      return Code(0xC0 + symbol - 280, 8);
   }

   public MemoryStream ToStream()
   {
      // A partial byte is flushed with its unused high bits zero.
      Align();
      return new MemoryStream(output.ToArray());
   }
}
