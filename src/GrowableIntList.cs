/*
 * Append-only list of ints backed by an array that starts with 16 slots and doubles whenever it
 * fills; values are read back by index or copied out with ToArray.
 */
using System;

internal class GrowableIntList
{
   private int[] items;
   private int count;

   public int Count
   {
      get { return count; }
   }

   public int this[int index]
   {
      get { return items[index]; }
   }

   public GrowableIntList()
   {
      items = new int[16];
   }

   /// <summary>
   /// Returns the index where the value was stored; the array never has zero length, so doubling
   /// always makes room.
   /// </summary>
   public int Add(int value)
   {
      if (count == items.Length)
      {
         int[] grown = new int[count * 2];
         Array.Copy(items, 0, grown, 0, count);
         items = grown;
      }
      items[count] = value;
      return count++;
   }

   public int[] ToArray()
   {
      int[] result = new int[count];
      Array.Copy(items, 0, result, 0, count);
      return result;
   }
}
