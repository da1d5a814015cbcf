/*
 * Holds query results as named values: a RecordItem is a name with either a text value or its own
 * copy of image bytes, a Record is an ordered list of items, and a RecordList is an ordered list
 * of records. Record's lookups scan for the first item whose name matches and convert its text,
 * falling back to a default when nothing matches or conversion fails. BasicCardData pairs a
 * Matrikelnummer string with a card UID for card updates.
 */
using System;
using System.Collections.Generic;

namespace VELSATO.WebService
{
  public class RecordItem
  {
    private RecordItemType _Type;
    private string _Name;
    private string _Value;
    private Byte[] _ImageData;

    /// <summary>
    /// Leaves _Type at the enum's zero value and _ImageData null.
    /// </summary>
    public RecordItem()
    {
      _Name = "";
      _Value = "";
    }

    ~RecordItem()
    {
      _ImageData = null;
    }

    public RecordItem(string Name, string Value)
    {
      _Name = Name;
      _Value = Value;
      _ImageData = null;
      _Type = RecordItemType.Text;
    }

    /// <summary>
    /// Copies the bytes, so later changes to the caller's array do not reach this item; a null
    /// Image throws at Image.Length.
    /// </summary>
    public RecordItem(string Name, byte[] Image)
    {
      _Name = Name;
      _Value = "";
      _Type = RecordItemType.Base64Image;
      _ImageData = new byte[Image.Length];
      Buffer.BlockCopy(Image, 0, _ImageData, 0, Image.Length);
    }

    #region Properties
    public RecordItemType Type
    {
      set { _Type = value; }
      get { return _Type; }
    }

    public string Name
    {
      set { _Name = value; }
      get { return _Name; }
    }

    public string Value
    {
      set { _Value = value; }
      get { return _Value; }
    }

    /// <summary>
    /// Unlike the image constructor, the setter stores the caller's array reference without copying
    /// it.
    /// </summary>
    public byte[] ImageData
    {
      set { _ImageData = value; }
      get { return _ImageData; }
    }
    #endregion
  }

  public class Record
  {
    private List<RecordItem> _RecordItems;


    public Record()
    {
      _RecordItems = new List<RecordItem>();
    }

    public Record(RecordItem item)
    {
      _RecordItems = new List<RecordItem>();
      AddRecordItem(item);
    }

    /// <summary>
    /// Copies the item references only, so both records share the same RecordItem objects.
    /// </summary>
    public Record(Record item)
    {
      _RecordItems = new List<RecordItem>();
      foreach (RecordItem i in item.RecordItems)
      {
        AddRecordItem(i);
      }
    }

    ~Record()
    {
      _RecordItems = null;
    }

    #region Properties
    public List<RecordItem> RecordItems
    {
      get { return _RecordItems; }
    }
    #endregion

    /// <summary>
    /// Empties the list but keeps the list object, so items can be added again afterwards.
    /// </summary>
    public void DeleteRecordItems()
    {
      if (_RecordItems != null)
      {
        for (int i = 0; i < _RecordItems.Count; i++)
        {
          _RecordItems[i] = null;
        }
        _RecordItems.Clear();
      }
    }

    /// <summary>
    /// Always returns true.
    /// </summary>
    public bool AddRecordItem(RecordItem item)
    {
      _RecordItems.Add(item);
      return true;
    }

    /// <summary>
    /// Compares names with ==, which is case-sensitive, and stops at the first match: with items
    /// ("a","1") and ("a","2"), "a" gives "1". Returns "" when no name matches.
    /// </summary>
    public string GetItemValueStringByName(string Name)
    {
      string Value = "";
      foreach (RecordItem Item in _RecordItems)
      {
        if (Item.Name == Name)
        {
          Value = Item.Value;
          break;
        }
      }
      return Value;
    }

    /// <summary>
    /// Only the first matching item is converted: "12" gives 12, while "x" or an overflowing value
    /// gives 0 even if a later item with the same name would convert. No match also gives 0.
    /// </summary>
    public Int32 GetItemValueInt32ByName(string Name)
    {
      Int32 Value = 0;
      foreach (RecordItem Item in _RecordItems)
      {
        if (Item.Name == Name)
        {
          try
          {
            Value = Convert.ToInt32(Item.Value);
          }
          catch
          {
            Value = 0;
          }
          break;
        }
      }
      return Value;
    }

    /// <summary>
    /// DateTime.MinValue stands for both "no such item" and "unparsable"; Convert.ToDateTime reads
    /// the text using the current culture.
    /// </summary>
    public DateTime GetItemValueDateByName(string Name)
    {
      DateTime Value = DateTime.MinValue;
      foreach (RecordItem Item in _RecordItems)
      {
        if (Item.Name == Name)
        {
          try
          {
            Value = Convert.ToDateTime(Item.Value);
          }
          catch
          {
            Value = DateTime.MinValue;
          }
          break;
        }
      }
      return Value;
    }
  }

  public class RecordList
  {
    private List<Record> _Records;

    public List<Record> Records
    {
      get { return _Records; }
      set { _Records = value; }
    }

    public RecordList()
    {
      _Records = new List<Record>();
    }

    public RecordList(Record item)
    {
      _Records = new List<Record>();
      _Records.Add(item);
    }

    /// <summary>
    /// The finalizer empties the list before dropping it.
    /// </summary>
    ~RecordList()
    {
      DeleteRecords();
      _Records = null;
    }

    public void DeleteRecords()
    {
      if (_Records != null)
      {
        for (int i = 0; i < _Records.Count; i++)
        {
          _Records[i] = null;
        }
        _Records.Clear();
      }
    }

    public bool AddRecord(Record item)
    {
      _Records.Add(item);
      return true;
    }
  }

  public class BasicCardData
  {
    private string _Matrikelnummer;
    private string _CardUID;

    public BasicCardData(string Martrikelnumber, string CardID)
    {
      _Matrikelnummer = Martrikelnumber;
      _CardUID = CardID;
    }

    #region properties
    public string Matrikelnummer
    {
      get { return _Matrikelnummer; }
      set { _Matrikelnummer = value; }
    }

    public string CardUID
    {
      get { return _CardUID; }
      set { _CardUID = value; }
    }
    #endregion
  }
}
