/*
 * Decompresses a Deflate-like stream of stored, fixed-Huffman and dynamic-Huffman blocks into an
 * output stream. Decompress pulls chunks from InflateStream, whose Read reads a block header when
 * no block is active and then lets ReadBlockData fill the caller's buffer. BitReader supplies bits
 * least-significant first and raw bytes for stored blocks. Every produced byte is also written to
 * OutputWindow so that length/distance matches can copy earlier output, and a match that does not
 * fit the caller's buffer waits in pendingLength and pendingDistance until the next Read.
 */
using System;
using System.IO;

internal sealed class Inflater
{
   /// <summary>
   /// Copies decompressed bytes to output in chunks of up to 4096 bytes; Read returns zero only
   /// once the last block is drained.
   /// </summary>
   public static void Decompress(Stream input, Stream output)
   {
      byte[] buffer = new byte[4096];
      InflateStream stream = new InflateStream(input);
      int read;
      while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
      {
         output.Write(buffer, 0, read);
      }
   }

   public sealed class InflateStream
   {
      private BitReader input;
      /// <summary>
      /// Trees for the current Huffman block; null during a stored block.
      /// </summary>
      private HuffmanTables tables;
      /// <summary>
      /// Taken from the header's first bit; once set, the next header request ends the stream
      /// instead of reading more bits.
      /// </summary>
      private bool lastBlock;
      /// <summary>
      /// Bytes still to copy from the current stored block.
      /// </summary>
      private int storedRemaining;
      /// <summary>
      /// Reader bit positions at the start of the current header and after the latest header or
      /// data read.
      /// </summary>
      private long blockStart;
      private long blockEnd;
      private bool finished;
      /// <summary>
      /// Bytes of a match still owed after the caller's buffer filled; CopyMatch resumes them on
      /// the next call.
      /// </summary>
      private int pendingLength;
      /// <summary>
      /// Set when the end-of-block symbol is decoded, and preset for stored blocks, so the Huffman
      /// path yields nothing more.
      /// </summary>
      private bool blockDone;
      private OutputWindow window = new OutputWindow(32769);
      /// <summary>
      /// -1 means no block is active, so Read must read a header first.
      /// </summary>
      private int blockType = -1;
      private int pendingDistance = -1;

      public InflateStream(Stream stream)
      {
         input = new BitReader(stream);
      }

      /// <summary>
      /// Fills up to count bytes across block boundaries; a zero return from ReadBlockData marks
      /// the block used up and forces a new header. Returns less than count only at the end of the
      /// stream, and zero when finished or when count is zero.
      /// </summary>
      public int Read(byte[] buffer, int offset, int count)
      {
         if (count == 0 || finished)
            return 0;

         int total = 0;
         while (total < count)
         {
            // ReadBlockHeader returns false only after the last block, which ends the stream.
            while (blockType < 0 && !finished)
               finished = !ReadBlockHeader();
            if (finished)
               break;

            int read = ReadBlockData(buffer, offset + total, count - total);
            if (read > 0)
               total += read;
            else
               blockType = -1;
         }
         return total;
      }

      /// <summary>
      /// Reads a one-bit last-block flag and a three-bit type: 3 is stored, 2 uses the fixed trees,
      /// 4 reads dynamic trees, and any other value throws InvalidDataException.
      /// </summary>
      private bool ReadBlockHeader()
      {
         if (lastBlock)
            return false;

         blockStart = input.position;
         lastBlock = input.ReadBits(1) > 0;
         blockType = input.ReadBits(3);

         if (blockType == 3)
         {
            // Stored data begins on a byte boundary; the 16-bit length is read low byte first and
            // XORed with a constant, and since both bytes are fully consumed the bit buffer is
            // empty for ReadRaw.
            input.AlignToByte();
            storedRemaining = input.ReadBits(16) ^ 0x53B5;
            tables = null;
            blockDone = true;
         }
         else if (blockType == 2)
         {
            tables = DeflateTables.FixedTables;
            storedRemaining = 0;
            blockDone = false;
         }
         else if (blockType == 4)
         {
            CodeEntry[] literalCodes;
            CodeEntry[] distanceCodes;
            ReadDynamicTables(input, out literalCodes, out distanceCodes);
            storedRemaining = 0;
            tables = DeflateTables.BuildTables(literalCodes, distanceCodes);
            blockDone = false;
         }
         else
         {
            throw new InvalidDataException("Invalid block type.");
         }

         blockEnd = input.position;
         return true;
      }

      /// <summary>
      /// Returns how many bytes it wrote; zero means the block has nothing left, either its stored
      /// length is used up or its end-of-block symbol was seen.
      /// </summary>
      private int ReadBlockData(byte[] buffer, int offset, int count)
      {
         int start = offset;

         if (blockType == 3)
         {
            if (storedRemaining > 0)
            {
               int length = Math.Min(count, storedRemaining);
               input.ReadRaw(buffer, offset, length);
               // Stored bytes enter the history too, so later matches can refer back into them.
               window.Write(buffer, offset, length);
               offset += length;
               storedRemaining -= length;
            }
         }
         else if (!blockDone)
         {
            // A match cut off by a full buffer on the previous call is finished before any new
            // symbol is decoded.
            if (pendingLength > 0)
               CopyMatch(buffer, ref offset, ref count);

            while (count > 0)
            {
               int symbol = DecodeSymbol(input, tables.LiteralTree);
               blockDone = symbol == 256;
               if (blockDone)
                  break;

               if (symbol < 256)
               {
                  buffer[offset++] = (byte)symbol;
                  window.WriteByte((byte)symbol);
                  count--;
               }
               else if (symbol <= 285)
               {
                  // Symbols 257 to 285 start a match: the length comes from the symbol plus extra
                  // bits, then a distance code follows from the distance tree.
                  pendingLength = DecodeLength(input, symbol);
                  pendingDistance = DecodeDistance(input, tables.DistanceTree);
                  // CopyHistory can only reach back as far as the window capacity, so larger or
                  // non-positive distances are rejected here.
                  if (pendingDistance < 1 || pendingDistance > window.capacity)
                     throw new InvalidDataException("Invalid match distance.");
                  CopyMatch(buffer, ref offset, ref count);
               }
            }
         }

         blockEnd = input.position;
         return offset - start;
      }

      /// <summary>
      /// Copies as much of the pending match as count allows, fetching at most distance bytes of
      /// history; when length exceeds distance the fetched bytes repeat, e.g. distance 1 and length
      /// 4 after byte a gives aaaa. Each chunk also enters the window, so a match resumed on a
      /// later call still finds its source at the same distance.
      /// </summary>
      private void CopyMatch(byte[] buffer, ref int offset, ref int count)
      {
         int length = Math.Min(pendingLength, count);
         byte[] history = window.CopyHistory(pendingDistance, Math.Min(length, pendingDistance));
         count -= length;
         pendingLength -= length;

         while (length > history.Length)
         {
            Array.Copy(history, 0, buffer, offset, history.Length);
            offset += history.Length;
            length -= history.Length;
            window.Write(history, 0, history.Length);
         }

         Array.Copy(history, 0, buffer, offset, length);
         offset += length;
         window.Write(history, 0, length);
      }

      /// <summary>
      /// Decompresses and discards count bytes in 1024-byte chunks; returns false if the stream
      /// ended first.
      /// </summary>
      public bool Skip(int count)
      {
         byte[] buffer = new byte[1024];
         while (count > 0)
         {
            int read = Read(buffer, 0, Math.Min(buffer.Length, count));
            if (read <= 0)
               break;
            count -= read;
         }
         return count <= 0;
      }

      /// <summary>
      /// Decompresses and discards all remaining output until the last block is finished.
      /// </summary>
      public void Flush()
      {
         byte[] buffer = new byte[1024];
         while (Read(buffer, 0, buffer.Length) > 0)
         {
         }
      }

      /// <summary>
      /// Follows bit 1 to Right and 0 to Left until a leaf; a missing branch or a null tree throws
      /// InvalidDataException.
      /// </summary>
      private static int DecodeSymbol(BitReader reader, HuffmanNode node)
      {
         while (node != null && !node.IsLeaf)
         {
            node = reader.ReadBits(1) > 0 ? node.Right : node.Left;
         }
         if (node == null)
            throw new InvalidDataException("Invalid code.");
         return node.Symbol;
      }

      /// <summary>
      /// Adds the extra bits read from the stream to the base length DeflateTables gives for the
      /// symbol.
      /// </summary>
      private static int DecodeLength(BitReader reader, int symbol)
      {
         int baseLength;
         int extraBits;
         DeflateTables.GetLengthBase(symbol, out baseLength, out extraBits);
         if (extraBits > 0)
            return baseLength + reader.ReadBits(extraBits);
         return baseLength;
      }

      /// <summary>
      /// Decodes a distance code, then adds its extra bits to the table base for that code.
      /// </summary>
      private static int DecodeDistance(BitReader reader, HuffmanNode tree)
      {
         int code = DecodeSymbol(reader, tree);
         int baseDistance = DeflateTables.DistanceBase[code];
         int extraBits = DeflateTables.DistanceExtraBits[code];
         if (extraBits <= 0)
            return baseDistance;
         return baseDistance + reader.ReadBits(extraBits);
      }

      /// <summary>
      /// Reads counts of literal/length codes (5 bits plus 257), distance codes (5 bits plus 1) and
      /// code-length codes (4 bits plus 4), so 29, 29 and 14 give 286, 30 and 18. Code-length
      /// lengths arrive in CodeLengthOrder and unread entries stay zero; their tree then decodes
      /// the remaining lengths, each stored in Value before canonical codes are assigned.
      /// </summary>
      private void ReadDynamicTables(BitReader reader, out CodeEntry[] literalCodes, out CodeEntry[] distanceCodes)
      {
         int literalCount = reader.ReadBits(5) + 257;
         int distanceCount = reader.ReadBits(5) + 1;
         int codeLengthCount = reader.ReadBits(4) + 4;
         int[] codeLengthLengths = new int[DeflateTables.CodeLengthOrder.Length];

         for (int i = 0; i < codeLengthCount; i++)
            codeLengthLengths[DeflateTables.CodeLengthOrder[i]] = reader.ReadBits(3);

         CodeEntry[] codeLengthCodes = DeflateTables.BuildCodes(codeLengthLengths);
         HuffmanNode codeLengthTree = DeflateTables.BuildTree(codeLengthCodes);
         // Both alphabets are decoded as one sequence, so a repeat may run from the literal
         // lengths into the distance lengths.
         int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);

         literalCodes = new CodeEntry[literalCount];
         for (int i = 0; i < literalCount; i++)
            literalCodes[i].Value = lengths[i];
         DeflateTables.AssignCanonicalCodes(literalCodes);

         distanceCodes = new CodeEntry[distanceCount];
         for (int i = 0; i < distanceCount; i++)
            distanceCodes[i].Value = lengths[i + literalCount];
         DeflateTables.AssignCanonicalCodes(distanceCodes);
      }

      /// <summary>
      /// Decodes count lengths: 0 to 15 are literal lengths, 16 repeats the previous length 3 to 6
      /// times, 17 gives 3 to 10 zeros and 18 gives 11 to 138 zeros. Zeros need no writes since the
      /// array starts zeroed; each branch advances by repeat minus one and the shared increment
      /// adds the last.
      /// </summary>
      private static int[] ReadCodeLengths(BitReader reader, HuffmanNode tree, int count)
      {
         int[] lengths = new int[count];
         int index = 0;

         while (index < count)
         {
            int symbol = DecodeSymbol(reader, tree);
            if (symbol < 16)
            {
               lengths[index] = symbol;
            }
            else if (symbol == 16)
            {
               int repeat = reader.ReadBits(2) + 3;
               // A repeat needs a previous length and must not pass count; with count 300 and
               // index 298, a repeat of 3 is rejected.
               if (index == 0 || index + repeat > count)
                  throw new InvalidDataException("Invalid code length repeat.");
               for (int i = 0; i < repeat; i++)
                  lengths[index + i] = lengths[index - 1];
               index += repeat - 1;
            }
            else if (symbol == 17)
            {
               int repeat = reader.ReadBits(3) + 3;
               if (index + repeat > count)
                  throw new InvalidDataException("Invalid code length repeat.");
               index += repeat - 1;
            }
            else if (symbol == 18)
            {
               int repeat = reader.ReadBits(7) + 11;
               if (index + repeat > count)
                  throw new InvalidDataException("Invalid code length repeat.");
               index += repeat - 1;
            }
            index++;
         }

         return lengths;
      }
   }

   /// <summary>
   /// Reads bits least-significant first from bytes fetched one at a time; position counts consumed
   /// bits.
   /// </summary>
   private sealed class BitReader
   {
      private uint bitBuffer;
      private int bitPosition;
      private int bitCount;
      private Stream stream;
      internal long position;

      internal BitReader(Stream stream)
      {
         this.stream = stream;
      }

      /// <summary>
      /// Loads whole bytes above the unread bits until count are available, returns them, then
      /// resets the buffer when all bits are used or shifts out used bits once eight or more are.
      /// Reading 3 then 7 bits loads one byte, then a second at shift 8, returns bits 3 to 9, and
      /// leaves 6 unread bits at position 0.
      /// </summary>
      internal int ReadBits(int count)
      {
         position += count;

         for (int needed = count - (bitCount - bitPosition); needed > 0; needed -= 8)
         {
            // At end of input ReadByte returns -1, and the checked conversion to uint throws
            // OverflowException.
            bitBuffer |= checked((uint)stream.ReadByte()) << bitCount;
            bitCount += 8;
         }

         int result = (int)(bitBuffer >> bitPosition) & ((1 << count) - 1);
         bitPosition += count;

         // Fewer than eight unread bits remain after each call, so a 16-bit read loads at most 31
         // bits and fits the buffer.
         if (bitCount == bitPosition)
         {
            bitPosition = bitCount = 0;
            bitBuffer = 0u;
         }
         else if (bitPosition >= 8)
         {
            bitBuffer >>= bitPosition;
            bitCount -= bitPosition;
            bitPosition = 0;
         }

         return result;
      }

      /// <summary>
      /// Between calls the buffer holds at most one partly read byte, so dropping its unread bits
      /// reaches the next byte boundary while position still counts them.
      /// </summary>
      internal void AlignToByte()
      {
         if (bitCount != bitPosition)
            position += bitCount - bitPosition;
         bitCount = bitPosition = 0;
         bitBuffer = 0u;
      }

      /// <summary>
      /// Reads straight from the stream, bypassing the bit buffer, so the buffer must be empty
      /// first; position advances eight bits per byte.
      /// </summary>
      internal void ReadRaw(byte[] buffer, int offset, int count)
      {
         int read = stream.ReadAtLeast(buffer.AsSpan(offset, count), count);
         position += read << 3;
      }
   }

   /// <summary>
   /// Circular buffer of the last capacity output bytes; writePos is the next slot to overwrite, so
   /// the newest byte sits just before it.
   /// </summary>
   private sealed class OutputWindow
   {
      private byte[] buffer;
      private int writePos;
      internal int capacity;
      internal long totalWritten;

      internal OutputWindow(int capacity)
      {
         this.capacity = capacity;
         buffer = new byte[capacity];
      }

      internal void WriteByte(byte value)
      {
         buffer[writePos++] = value;
         if (writePos >= capacity)
            writePos = 0;
         totalWritten++;
      }

      /// <summary>
      /// Writes of capacity or more keep only their last capacity bytes and reset writePos to 0;
      /// otherwise a write past the end wraps, e.g. capacity 32769, writePos 32760 and count 20 put
      /// 9 bytes at the end, 11 at the start and leave writePos 11.
      /// </summary>
      internal void Write(byte[] data, int offset, int count)
      {
         totalWritten += count;

         if (count >= capacity)
         {
            Array.Copy(data, offset + count - capacity, buffer, 0, capacity);
            writePos = 0;
            return;
         }

         if (writePos + count > capacity)
         {
            int first = capacity - writePos;
            int rest = writePos + count - capacity;
            Array.Copy(data, offset, buffer, writePos, first);
            Array.Copy(data, offset + first, buffer, 0, rest);
            writePos = rest;
            return;
         }

         Array.Copy(data, offset, buffer, writePos, count);
         writePos += count;
         if (writePos == capacity)
            writePos = 0;
      }

      /// <summary>
      /// Returns length bytes starting distance back from writePos, with callers keeping length at
      /// most distance; a start before slot 0 wraps, so writePos 5, distance 8 and length 6 take 3
      /// bytes from the last slots and 3 from slot 0.
      /// </summary>
      internal byte[] CopyHistory(int distance, int length)
      {
         byte[] result = new byte[length];

         if (writePos >= distance)
         {
            Array.Copy(buffer, writePos - distance, result, 0, length);
         }
         else
         {
            int tail = distance - writePos;
            if (tail < length)
            {
               Array.Copy(buffer, capacity - tail, result, 0, tail);
               Array.Copy(buffer, 0, result, tail, length - tail);
            }
            else
            {
               Array.Copy(buffer, capacity - tail, result, 0, length);
            }
         }

         return result;
      }
   }
}
