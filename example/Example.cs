using System;

/// <summary>
/// Decompresses standard input to standard output.
/// </summary>
internal static class Example
{
   private static void Main()
   {
      Inflater.Decompress(Console.OpenStandardInput(), Console.OpenStandardOutput());
   }
}
