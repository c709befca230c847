using System.Collections.Generic;

namespace ComponentOwl.BetterSplitButton.Collections
{
   /// <summary>
   /// Represents a strongly typed collection of objects that can be accessed by index and supports inserts and removal.
   /// </summary>
   /// <typeparam name="TItem">The type of elements in the collection.</typeparam>
   public interface IExtendedCollection<TItem> : ICollection<TItem>, System.Collections.ICollection
   {
      /// <summary>
      /// Adds the elements of the specified collection to the end of this <see cref="IExtendedCollection{TItem}"/>.
      /// </summary>
      /// <param name="items">The collection whose elements should be added to the end of <see cref="IExtendedCollection{TItem}"/>.</param>
      void AddRange(System.Collections.IEnumerable items);

      /// <summary>
      /// Removes a range of elements from the <see cref="IExtendedCollection{TItem}"/>.
      /// </summary>
      /// <param name="items">The collection whose elements to remove.</param>
      void RemoveRange(System.Collections.IEnumerable items);
   }
}
