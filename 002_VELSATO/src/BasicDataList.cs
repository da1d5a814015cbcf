/*
 * Keeps an ordered list of name/value string pairs. Add appends a new BasicListEntry, ValueByName
 * scans from the front for a matching name, and Clear empties the list.
 */
using System.Collections.Generic;

namespace VELSATO
{
    public class BasicDataList
    {
        // List with basic type entries
        private System.Collections.Generic.List<BasicListEntry> _List;

        // Entries of Datalist

        public BasicListEntry[] Items
        {
            // Returns a new array on every call, so changing the array leaves the list unchanged;
            // the entries themselves are shared, not copied.
            get { return _List.ToArray(); }
        }

        public int Count
        {
            get { return _List.Count; }
        }

        public BasicDataList()
        {
            _List = new System.Collections.Generic.List<BasicListEntry>();
            Clear();
        }

        // Clear all entries

        public void Clear()
        {
            for (int i = 0; i < _List.Count; i++)
            {
                _List[i] = null;
            }
            _List.Clear();
        }

        // Add an entry to the end of the list

        public bool Add(string Name, string Value)
        {
            // Returns false only if creating or appending the entry throws. Duplicate names are
            // accepted and kept.
            bool ret = true;
            try
            {
                BasicListEntry The_Data = new BasicListEntry();
                The_Data.Name = Name;
                The_Data.Value = Value;
                _List.Add(The_Data);
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        // Get the Value of the entry with the name: Name

        public string ValueByName(string Name)
        {
            // Returns an empty string both when no name matches and when the matching value is
            // empty. With duplicate names, the entry added first wins.
            string ret = "";
            foreach (BasicListEntry bEntry in _List)
            {
                if (bEntry.Name == Name)
                {
                    ret = bEntry.Value;
                    break;
                }
            }
            return ret;
        }
    }
}
