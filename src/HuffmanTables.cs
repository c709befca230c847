/// <summary>
/// Holds the literal/length tree and the distance tree used to decode one Huffman block.
/// </summary>
internal sealed class HuffmanTables
{
   internal HuffmanNode LiteralTree;
   internal HuffmanNode DistanceTree;
}
