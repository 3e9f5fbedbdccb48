using System.Collections;

namespace evrilix.ListLabel12
{
	/// <summary>
	/// The parent component an LlCore can be created with. It holds the callback switch and the
	/// display names of the database structure.
	/// </summary>
	public class ListLabel
	{
		private LlDictionary m_Dictionary = new LlDictionary();

		/// <summary>
		/// When set, disposing the core unregisters the notification callback before the job closes.
		/// </summary>
		public bool EnableCallbacks;

		public LlDictionary Dictionary
		{
			get{ return m_Dictionary; }
		}

		// This assembly holds no extension objects to attach to the engine around design and
		// print, so these two have nothing to do.
		internal void UpdateLLXBase()
		{
		}

		internal void RemoveLLXBase()
		{
		}
	}

	/// <summary>
	/// Display names of the tables, relations and sort orders passed to the engine.
	/// </summary>
	public class LlDictionary
	{
		private LlDictionaryItems m_Tables = new LlDictionaryItems();
		private LlDictionaryItems m_Relations = new LlDictionaryItems();
		private LlDictionaryItems m_SortOrders = new LlDictionaryItems();

		public LlDictionaryItems Tables
		{
			get{ return m_Tables; }
		}

		public LlDictionaryItems Relations
		{
			get{ return m_Relations; }
		}

		public LlDictionaryItems SortOrders
		{
			get{ return m_SortOrders; }
		}
	}

	/// <summary>
	/// Display names keyed by the name the engine knows an item by.
	/// </summary>
	public class LlDictionaryItems
	{
		private Hashtable m_DisplayNames = new Hashtable();

		public void Add(string name, string displayName)
		{
			m_DisplayNames[name] = displayName;
		}

		/// <summary>
		/// The display name given for the name, or an empty string when none was given.
		/// </summary>
		public string GetItemDisplayName(string name)
		{
			string displayName = (string)m_DisplayNames[name];
			return displayName == null ? string.Empty : displayName;
		}
	}
}
