/// <summary>
/// Tables and canonical Huffman code building for the compressed block types.
/// </summary>
internal static class DeflateTables
{
   /// <summary>
   /// Positions of the 19 code-length code lengths in the order they arrive in a dynamic header.
   /// </summary>
   internal static readonly int[] CodeLengthOrder =
   {
      16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15,
   };

   /// <summary>
   /// Base distance of distance codes 0 to 29.
   /// </summary>
   internal static readonly int[] DistanceBase =
   {
      1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193, 257, 385, 513, 769, 1025, 1537,
      2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577,
   };

   /// <summary>
   /// Extra bits that follow distance codes 0 to 29.
   /// </summary>
   internal static readonly int[] DistanceExtraBits =
   {
      0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13,
   };

   /// <summary>
   /// Trees of the fixed-table block: literal/length lengths 8, 9, 7, 8 and thirty 5-bit distance codes.
   /// </summary>
   internal static readonly HuffmanTables FixedTables;

   static DeflateTables()
   {
      int[] literalLengths = new int[288];
      for (int i = 0; i < literalLengths.Length; i++)
         literalLengths[i] = i < 144 ? 8 : i < 256 ? 9 : i < 280 ? 7 : 8;
      int[] distanceLengths = new int[DistanceBase.Length];
      for (int i = 0; i < distanceLengths.Length; i++)
         distanceLengths[i] = 5;
      FixedTables = BuildTables(BuildCodes(literalLengths), BuildCodes(distanceLengths));
   }

   /// <summary>
   /// Gives the base length and extra-bit count of length symbols 257 to 285.
   /// </summary>
   internal static void GetLengthBase(int symbol, out int baseLength, out int extraBits)
   {
      if (symbol < 265)
      {
         baseLength = symbol - 254;
         extraBits = 0;
      }
      else if (symbol == 285)
      {
         baseLength = 258;
         extraBits = 0;
      }
      else
      {
         // Four symbols share each extra-bit count, from one extra bit at symbol 265.
         extraBits = (symbol - 261) / 4;
         baseLength = ((4 + (symbol - 261) % 4) << extraBits) + 3;
      }
   }

   /// <summary>
   /// Turns the bit length held in each Value into Length, and Value into the entry's canonical code.
   /// </summary>
   internal static void AssignCanonicalCodes(CodeEntry[] codes)
   {
      int[] lengthCounts = new int[16];
      foreach (CodeEntry entry in codes)
         lengthCounts[entry.Value]++;

      // Codes of one length count up from the first free code of that length; length 0 has none.
      int[] nextCode = new int[lengthCounts.Length];
      for (int bits = 2; bits < nextCode.Length; bits++)
         nextCode[bits] = (nextCode[bits - 1] + lengthCounts[bits - 1]) << 1;

      for (int i = 0; i < codes.Length; i++)
      {
         codes[i].Length = codes[i].Value;
         codes[i].Value = codes[i].Length > 0 ? nextCode[codes[i].Length]++ : 0;
      }
   }

   /// <summary>
   /// Builds the canonical codes of the given bit lengths.
   /// </summary>
   internal static CodeEntry[] BuildCodes(int[] lengths)
   {
      CodeEntry[] codes = new CodeEntry[lengths.Length];
      for (int i = 0; i < lengths.Length; i++)
         codes[i].Value = lengths[i];
      AssignCanonicalCodes(codes);
      return codes;
   }

   /// <summary>
   /// Builds the decoding tree, following each code from its most significant bit with a set bit to Right.
   /// </summary>
   internal static HuffmanNode BuildTree(CodeEntry[] codes)
   {
      HuffmanNode root = new HuffmanNode();
      for (int i = 0; i < codes.Length; i++)
      {
         if (codes[i].Length == 0)
            continue;

         HuffmanNode node = root;
         for (int bit = codes[i].Length - 1; bit >= 0; bit--)
         {
            if (((codes[i].Value >> bit) & 1) != 0)
               node = node.Right ?? (node.Right = new HuffmanNode());
            else
               node = node.Left ?? (node.Left = new HuffmanNode());
         }
         node.IsLeaf = true;
         node.Symbol = (ushort)i;
      }
      return root;
   }

   /// <summary>
   /// Builds the literal/length and distance trees of one block.
   /// </summary>
   internal static HuffmanTables BuildTables(CodeEntry[] literalCodes, CodeEntry[] distanceCodes)
   {
      HuffmanTables tables = new HuffmanTables();
      tables.LiteralTree = BuildTree(literalCodes);
      tables.DistanceTree = BuildTree(distanceCodes);
      return tables;
   }
}
