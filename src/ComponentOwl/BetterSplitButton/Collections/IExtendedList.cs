using System.Collections.Generic;

namespace ComponentOwl.BetterSplitButton.Collections
{
   /// <summary>
   /// Represents a strongly typed list of objects that can be accessed by index. Provides methods to search, sort, and manipulate lists.
   /// </summary>
   /// <typeparam name="TItem">The type of elements in the collection.</typeparam>
   public interface IExtendedList<TItem> : IExtendedCollection<TItem>, IList<TItem>, System.Collections.IList
   {
      /// <summary>
      /// Creates a copy of a range of elements in the source <see cref="IExtendedList{TItem}"/>.
      /// </summary>
      /// <param name="index">The index the range starts at.</param>
      /// <param name="count">The number of elements in the range.</param>
      /// <returns>A shallow copy of a range of elements from the source <see cref="IExtendedList{TItem}"/>.</returns>
      System.Collections.Generic.List<TItem> GetRange(int index, int count);

      /// <summary>
      /// Returns a list containing the elements at the specified indices.
      /// </summary>
      /// <param name="indices">The list of indices that the elements should be retrieved at.</param>
      /// <returns>A list containing the elements at the specified indices.</returns>
      System.Collections.Generic.List<TItem> GetRange(System.Collections.Generic.IEnumerable<int> indices);

      /// <summary>
      /// Inserts a range of items into the <see cref="IExtendedList{TItem}"/>.
      /// </summary>
      /// <param name="index">The index to insert the elements at.</param>
      /// <param name="items">The range of items to insert.</param>
      void InsertRange(int index, System.Collections.IEnumerable items);

      /// <summary>
      /// Removes a range of elements from the <see cref="IExtendedList{TItem}"/>.
      /// </summary>
      /// <param name="index">The index the range starts at.</param>
      /// <param name="count">The number of elements to remove.</param>
      void RemoveRange(int index, int count);

      /// <summary>
      /// Removes a range of elements from the <see cref="IExtendedList{TItem}"/> at the specified indices.
      /// </summary>
      /// <param name="indices">The indices of the elements to remove.</param>
      void RemoveRange(System.Collections.Generic.IEnumerable<int> indices);

      /// <summary>
      /// Sorts the elements in the entire <see cref="IExtendedList{TItem}"/> using the <see cref="System.Collections.Generic.Comparer{TItem}">Comparer.Default</see>.
      /// </summary>
      void Sort();

      /// <summary>
      /// Sorts the elements in the entire <see cref="IExtendedList{TItem}"/> using the specified comparer.
      /// </summary>
      /// <param name="comparer">
      /// The <see cref="System.Collections.Generic.IComparer{TItem}"/> implementation to use when comparing elements.
      /// </param>
      void Sort(System.Collections.Generic.IComparer<TItem> comparer);

      /// <summary>
      /// Sorts the elements in a range of elements in <see cref="IExtendedList{TItem}"/> using the <see cref="System.Collections.Generic.Comparer{TItem}">Comparer.Default</see>.
      /// </summary>
      /// <param name="index">The index the range starts at.</param>
      /// <param name="count">The number of elements in the range.</param>
      void SortRange(int index, int count);

      /// <summary>
      /// Sorts the elements in a range of elements in <see cref="IExtendedList{TItem}"/> using the specified comparer.
      /// </summary>
      /// <param name="index">The index the range starts at.</param>
      /// <param name="count">The number of elements in the range.</param>
      /// <param name="comparer">
      /// The <see cref="System.Collections.Generic.IComparer{TItem}"/> implementation to use when comparing elements.
      /// </param>
      void SortRange(int index, int count, System.Collections.Generic.IComparer<TItem> comparer);

      /// <summary>
      /// Sorts the elements at the specified indices in <see cref="IExtendedList{TItem}"/> using the <see cref="System.Collections.Generic.Comparer{TItem}">Comparer.Default</see>.
      /// </summary>
      /// <param name="indices">The indices that the elements to sort should be retrieved at.</param>
      void SortRange(System.Collections.Generic.IEnumerable<int> indices);

      /// <summary>
      /// Sorts the elements at the specified indices in <see cref="IExtendedList{TItem}"/> using the specified comparer.
      /// </summary>
      /// <param name="indices">The indices that the elements to sort should be retrieved at.</param>
      /// <param name="comparer">
      /// The <see cref="System.Collections.Generic.IComparer{TItem}"/> implementation to use when comparing elements.
      /// </param>
      void SortRange(System.Collections.Generic.IEnumerable<int> indices, System.Collections.Generic.IComparer<TItem> comparer);

      /// <summary>
      /// Sorts the specified elements of the <see cref="IExtendedList{TItem}"/> using the <see cref="System.Collections.Generic.Comparer{TItem}">Comparer.Default</see>.
      /// </summary>
      /// <param name="items">The elements to sort.</param>
      void SortRange(System.Collections.IEnumerable items);

      /// <summary>
      /// Sorts the specified elements of the <see cref="IExtendedList{TItem}"/> using the specified comparer.
      /// </summary>
      /// <param name="items">The elements to sort.</param>
      /// <param name="comparer">
      /// The <see cref="System.Collections.Generic.IComparer{TItem}"/> implementation to use when comparing elements.
      /// </param>
      void SortRange(System.Collections.IEnumerable items, System.Collections.Generic.IComparer<TItem> comparer);

      /// <summary>
      /// Attempts to get the item at the specified index of the <see cref="IExtendedList{TItem}"/>.
      /// </summary>
      /// <param name="index">The index of the element to get.</param>
      /// <param name="item">When this method returns, contains the value of the element at the specified <paramref name="index"/>, if the index was valid; otherwise, the default value.</param>
      /// <returns><see langword="true"/> if <paramref name="index"/> was valid; otherwise, <see langword="false"/>.</returns>
      bool TryGetItem(int index, out TItem item);
   }
}
