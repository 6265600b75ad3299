using System.Collections;

namespace Ixledor.UiElements.vbAccelerator.Components.Controls
{
	/// <summary>
	///    A strongly typed collection of <see cref="IconComboSubItem"/> objects.
	///</summary>
	public class IconComboSubItemCollection : System.Collections.ReadOnlyCollectionBase
	{
		/// <summary>
		/// Add and Insert copy this owner onto each item. Setting it later does not update items
		/// already held.
		/// </summary>
		private IIconComboBox owner;
		
		public IconComboSubItemCollection()
		{
		}

		public IIconComboBox Owner {
			get {
				return owner;
			}
			set {
				owner = value;
			}
		}
		/// <summary>
		///    Adds a <see cref="IconComboSubItem"/> with the specified value to the 
		///    <see cref="IconComboSubItemCollection" />.
		/// </summary>
		/// <param name="item">The <see cref="IconComboSubItem" /> to add.</param>
		/// <returns>The index at which the new element was inserted.</returns>
		public int Add(IconComboSubItem item) {
			item.Owner = owner;
			return InnerList.Add(item);
		}

		/// <summary>
		/// Removes all elements from the <see cref="IconComboSubItemCollection" />.
		/// </summary>
		/// <returns>None.</returns>
		public void Clear() {
			// Removed items keep their Owner.
			InnerList.Clear();
		}

		/// <summary>
		///    Determines whether a specfic <see cref="IconComboSubItem" /> value is in 
		///    the <see cref="IconComboSubItemCollection" />.
		/// </summary>
		/// <param name="item">The <see cref="IconComboSubItem" /> value to locate.</param>
		/// <returns>
		///    <c>true</c> if the <see cref="IconComboSubItem" /> value is found in 
		///    the <see cref="IconComboSubItemCollection" />; otherwise, <c>false</c>.
		/// </returns>
		/// <seealso cref="IconComboSubItemCollection.IndexOf" />
		public bool Contains(IconComboSubItem item) {
			// Matches with Equals, so this is by reference unless IconComboSubItem overrides it.
			return InnerList.Contains(item);
		}

		/// <summary>
		///    Retrieves the index of a specified <see cref="IconComboSubItem" /> object in 
		///    the <see cref="IconComboSubItemCollection" />.
		/// </summary>
		/// <param name="item">The <see cref="IconComboSubItem" /> object for which the index is returned.</param>
		/// <returns>
		///    The index of the specified <see cref="IconComboSubItem" />. If the <see cref="IconComboSubItem" /> is not
		///    currently a member of the <see cref="IconComboSubItemCollection" />, it returns -1.
		///</returns>
		/// <seealso cref="IconComboSubItemCollection.Contains" />
		public int IndexOf(IconComboSubItem item) {
			return InnerList.IndexOf(item);
		}

		/// <summary>
		///    Inserts a <see cref="IconComboSubItem" /> into the <see cref="IconComboSubItemCollection" /> at the 
		///    specified index.
		///</summary>
		/// <param name="index">The zero-based index where <see cref="item" /> should be inserted.</param>
		/// <param name="item">The <see cref="IconComboSubItem" /> to insert. </param>
		/// <returns>None.</returns>
		/// <seealso cref="IconComboSubItemCollection.Add" />
		public void Insert(int index, IconComboSubItem item) {
			item.Owner = owner;
			InnerList.Insert(index, item);
		}

		/// <summary>
		///   Removes a specific <see cref="IconComboSubItem" /> from the 
		///   <see cref="IconComboSubItemCollection" />.
		/// </summary>
		/// <param name="item">The <see cref="IconComboSubItem" /> to remove from the <see cref="IconComboSubItemCollection" />.</param>
		/// <returns>None.</returns>
		public void Remove(IconComboSubItem item) {
			// Only the first match is removed. If there is no match, the list is left unchanged.
			InnerList.Remove(item);
		}

		/// <summary>
		///   Removes a <see cref="IconComboSubItem" /> from the <see cref="IconComboSubItemCollection" /> at the 
		///    specified index.
		///</summary>
		/// <param name="index">The zero-based index of the <see cref="IconComboSubItem" /> to remove.</param>
		/// <returns>None.</returns>
		/// <exception cref="System.ArgumentOutOfRangeException">
		///    <para><paramref name="index"/> is less than zero.</para>
		///    <para-or>
		///    <paramref name="index"/> is equal to or greater than <see cref="IconComboSubItemCollection.Count"/>.</para>
		/// </exception>
		public void RemoveAt(int index) {
			InnerList.RemoveAt(index);
		}

		/// <summary>
		///   Returns the <see cref="IconComboSubItem">IconComboSubItem</see> object at index
		/// </summary>
		/// <value>    
		///    The <see cref="IconComboSubItem" /> at the specified index. 
		///</value>
		/// <param name="index">The zero-based index of the <see cref="IconComboSubItem" /> to get from the <see cref="IconComboSubItemCollection" />.</param>
		/// <returns>A <see cref="IconComboSubItem" />.</returns>
		/// <exception cref="System.ArgumentOutOfRangeException">
		///    <para><paramref name="index"/> is less than zero.</para>
		///    <para-or>
		///    <paramref name="index"/> is equal to or greater than <see cref="IconComboSubItemCollection.Count"/>.</para>
		/// </exception>
		public IconComboSubItem this[int index] {
			get {
				// Indexes are zero-based sub-item positions, one less than the column index they
				// fill.
				return (IconComboSubItem) InnerList[index];
			}
		}
	}
}
