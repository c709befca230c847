/// <summary>
/// Node of a binary decoding tree: inner nodes branch on one bit, leaves carry a Symbol.
/// </summary>
internal sealed class HuffmanNode
{
   internal bool IsLeaf;
   internal ushort Symbol;
   internal HuffmanNode Left;
   internal HuffmanNode Right;
}
