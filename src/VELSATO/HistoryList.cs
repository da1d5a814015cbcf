using System.Collections.Generic;

namespace VELSATO
{
  /// <summary>
  /// Documents the History and do some check-functionality
  /// </summary>
  public class HistoryList : RecordList
  {
    /// <summary>
    /// When on, a record whose GetTextData text equals one already listed is not added.
    /// </summary>
    private bool _NoTwins = false;
    private int _MaxHistoryItems = 10;
    /// <summary>
    /// Flag if no Twins in List exists
    /// </summary>
    public bool NoTwins
    {
      get { return _NoTwins; }
      set { _NoTwins = value; }
    }
    /// <summary>
    /// Maximum Items in History-List, old entries will be deleted!
    /// </summary>
    public int MaxHistoryItems
    {
      get { return _MaxHistoryItems; }
      set { _MaxHistoryItems = value; }
    }

    /// <summary>
    /// Add Item, with some funtions, old will be deleted
    /// </summary>
    /// <param name="item">Item to add</param>
    /// <returns>always true</returns>
    public override bool AddRecord(Record item)
    {
      // Duplicate detection compares the flattened text of the records, so two records with
      // different names but equal values can count as twins.
      if(_NoTwins)
      {
        bool _Exist = CheckForEqualItem(item);
        if (!_Exist) base.AddRecord(item);
      }
      else
      {
        base.AddRecord(item);
      }
      // Check maximum items in list, delete old entries
      if (this.Records.Count > _MaxHistoryItems && _MaxHistoryItems > 0)
      {
        // Index 0 is the oldest entry, so the history keeps the newest items.
        this.Records.RemoveAt(0);
      }
      
      // Returns true even when the record was rejected as a twin.
      return true;
    }

    /// <summary>
    /// Check for equal Items, Items can be added only once
    /// </summary>
    /// <param name="NewItem">Item to Check for equal Item</param>
    /// <returns>true: Exist, false: ist not yet in the list</returns>
    private bool CheckForEqualItem(Record NewItem)
    {
      bool _Doppelt = false;
      foreach (Record item in this.Records)
      {
        if(item.GetTextData() == NewItem.GetTextData())
        {
          _Doppelt = true;
          break;
        }
      }
      return _Doppelt;
    }

  }
}
