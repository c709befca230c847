/// <summary>
/// Holds a Length and Value pair; the inflater fills Value with code lengths.
/// </summary>
internal struct CodeEntry
{
   public int Length;
   public int Value;
}
