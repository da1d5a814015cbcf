using System.Collections.Generic;
namespace VELSATO
{
  public class BasicListEntry
  {
    private string _Name;
    private string _Value;

    public BasicListEntry()
    {
      _Name = "";
      _Value = "";
    }
    public string Name 
    { 
      get { return _Name; }
      set { _Name = value; }
    }

    public string Value
    {
      get { return _Value; }
      set { _Value = value; }
    }
    
  }

  public class BasicDataList
  {
    /// <summary>
    /// Ordered name/value pairs. Names are unique only as long as Add is always called with
    /// overwrite on.
    /// </summary>
    List<BasicListEntry> _List;

    /// <summary>
    /// Returns all Entries in the BasicDataList
    /// </summary>
    public BasicListEntry[] Items 
    { 
      get 
      {
        // Returns a copy of the array, but the entries are the same objects, so editing them
        // changes the list.
        return _List.ToArray();
      }
    }

    /// <summary>
    /// Returns the Count of entries
    /// </summary>
    public int Count
    {
      get { return _List.Count; }
    }

    public BasicDataList()
    {
      _List = new List<BasicListEntry>();
      Clear();
    }

    public void Clear()
    {
      for (int i = 0; i < _List.Count; i++)
      {
        _List[i] = null;
      }

      _List.Clear();
    }

    /// <summary>
    /// Add Entry to the List
    /// </summary>
    /// <param name="Name">Name of Entry</param>
    /// <param name="Value">Value of Entry</param>
    /// <param name="OverwriteExisting">Overwrite the Entry if already exists</param>
    /// <returns></returns>
    public bool Add(string Name, string Value, bool OverwriteExisting = true)
    {
      bool _retVal = true;

      try
      {
        int Exists = CheckEntyExists(Name);
        // With overwrite off, a name that already exists is appended again, and lookups then find
        // only the first entry.
        if (OverwriteExisting && Exists >= 0)
        {
          _List[Exists].Value = Value;
        }
        else
        {
          BasicListEntry _Entry = new BasicListEntry();
          _Entry.Name = Name;
          _Entry.Value = Value;
          _List.Add(_Entry);
        }
      }
      catch
      {
        _retVal = false;
      }

      return _retVal;
    }

    /// <summary>
    /// Check if the Entry exists
    /// </summary>
    /// <param name="Name">Name of the Entry</param>
    /// <returns>-1: Entry not found, >=0 Index of found Entry</returns>
    private int CheckEntyExists(string Name)
    {
      int _retval = -1;
      for (int i = 0; i < _List.Count; i++)
      {
        // Name matching is exact and case-sensitive.
        if(_List[i].Name == Name)
        {
          _retval = i;
          break;
        }
      }
      return _retval;
    }

    /// <summary>
    /// Returns the Value by supplying the Name of the Entry
    /// </summary>
    /// <param name="Name">Name of the Entry</param>
    /// <returns></returns>
    public string ValueByName(string Name)
    {
      // A missing name and an empty value both give "".
      string _retval = "";
      foreach(BasicListEntry item in _List)
      {
        if(item.Name == Name)
        {
          _retval = item.Value;
          break;
        }
      }

      return _retval;
    }

    /// <summary>
    /// Returns the Value as Int-Number by supplying the Name of the Entry
    /// </summary>
    /// <param name="Name">Name of the Entry</param>
    /// <returns></returns>
    public int IntValueByName(string Name)
    {
      // int.MaxValue is the marker for both a missing name and a value that does not convert; only
      // the first entry with the name is tried.
      int _retval = int.MaxValue;
      foreach (BasicListEntry item in _List)
      {
        if (item.Name == Name)
        {
          try
          { 
            // Convert.ToInt32 parses with the current culture; null converts to 0.
            _retval = System.Convert.ToInt32(item.Value);
            break;
          }
          catch
          {
            break;
          }
        }
      }

      return _retval;
    }

    /// <summary>
    /// Import a Record-List to the List. Only TextItems in Record will be Imported!
    /// </summary>
    /// <param name="ImportData">Recordlist Items</param>
    public void ImportRecordList(List<RecordItem> ImportData)
    {
      // Items are added to the BasicDataList
      foreach (var item in ImportData)
      {
        if (item != null)
          Add(item.Name, item.ToTextString(), true);
      }
    }
  }
}
