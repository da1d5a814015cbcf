/*
 * Holds a record as an ordered list of named items and renders it as XML or plain text. A
 * RecordItem carries a text, a copied byte array rendered as Base64, or a BasicTypeEntry whose
 * value string is read again at each rendering. Record appends items, replaces one by name, looks
 * values up by the first item with a given name, and concatenates the items' renderings in the
 * form RecordOutputType selects. The lookups read the Value property, which for an entry item is
 * the text taken when the item was built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using VELSATO.XML;

namespace VELSATO
{
    public class RecordItem
    {
        /// <summary>
        /// Selects which of _Value, _ImageData or _Entry the output methods read; the other two are
        /// ignored.
        /// </summary>
        private RecordItemType _Type;
        private string _Name;
        private string _Value;
        private byte[] _ImageData;
        private BasicTypeEntry _Entry;

        /// <summary>
        /// Leaves _Type at the enum's default value and _ImageData null; Type and the matching
        /// field must be set before output.
        /// </summary>
        public RecordItem()
        {
            _Name = "";
            _Value = "";
            _Entry = null;
        }
        /// <summary>
        /// Runs on the finalizer thread. It only drops its references: the Entry may still be
        /// referenced elsewhere (the caller's entry, or one handed out by Entry), so it is not
        /// cleared.
        /// </summary>
        ~RecordItem()
        {
            _ImageData = null;
            _Entry = null;
        }


        public RecordItem(string Name, string Value)
        {
            _Name = Name;
            _Value = Value;
            _ImageData = null;
            _Entry = null;
            _Type = RecordItemType.Text;
        }

        /// <summary>
        /// Copies the bytes, so later changes to the caller's array do not reach this item; a null
        /// Image throws.
        /// </summary>
        public RecordItem(string Name, byte[] Image)
        {
            _Name = Name;
            _Value = "";
            _Type = RecordItemType.Base64Image;
            _ImageData = new byte[Image.Length];
            _Entry = null;
            Buffer.BlockCopy(Image, 0, _ImageData, 0, Image.Length);
        }

        /// <summary>
        /// Value is the entry's value string at this moment; the output methods read the entry
        /// again, so they follow later changes while Value does not.
        /// </summary>
        public RecordItem(BasicTypeEntry Entry)
        {
            _Name = Entry.Name;
            _Value = Entry.GetValueString();
            _Type = RecordItemType.BasicTypeEntry;
            _ImageData = null;
            _Entry = Entry;
        }

        public RecordItemType Type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }

        /// <summary>
        /// Unlike the constructor, the setter keeps the given array itself, so the caller and this
        /// item share it.
        /// </summary>
        public byte[] ImageData
        {
            get
            {
                return _ImageData;
            }
            set
            {
                _ImageData = value;
            }
        }

        public BasicTypeEntry Entry
        {
            get
            {
                return _Entry;
            }
            set
            {
                _Entry = value;
            }
        }

        /// <summary>
        /// Writes &lt;Name&gt;content&lt;/Name&gt; with text and entry values HTML-encoded, e.g.
        /// Name "A" with Value "x&lt;y" gives "&lt;A&gt;x&amp;lt;y&lt;/A&gt;". The name itself is
        /// not encoded. If reading the content throws, e.g. for a null value or image, the tags are
        /// still written around empty content.
        /// </summary>
        public override string ToString()
        {
            string strTemp = "<" + _Name + ">";
            try
            {
                if (_Type == RecordItemType.Text)
                {
                    strTemp = strTemp + XmlUtils.HtmlEncodeSpecialChars(_Value);
                }
                else if (_Type == RecordItemType.Base64Image)
                {
                    strTemp = strTemp + Convert.ToBase64String(_ImageData);

                }
                else if (_Type == RecordItemType.BasicTypeEntry)
                {
                    strTemp = strTemp + XmlUtils.HtmlEncodeSpecialChars(_Entry.GetValueString());
                }
            }
            catch
            {
                strTemp = strTemp + "";
            }
            strTemp = strTemp + "</" + _Name + ">";

            return strTemp;
        }

        /// <summary>
        /// Like ToString but adds a type attribute, which is "string", "base64image" or the entry's
        /// XML type string. There is no catch, so a null value, image or entry throws to the
        /// caller; a Type outside the three gives an empty attribute and no content.
        /// </summary>
        public string ToTypedXmlString()
        {
            string strTemp = "";
            if (_Type == RecordItemType.Text) strTemp = "string";
            else if (_Type == RecordItemType.Base64Image) strTemp = "base64image";
            else if (_Type == RecordItemType.BasicTypeEntry) strTemp = _Entry.GetXMLTypeString();
            string Temp = "<" + _Name + " type=\"" + strTemp + "\">";
            if (_Type == RecordItemType.Text)
            {
                string Temp2 = _Value;
                Temp2 = XmlUtils.HtmlEncodeSpecialChars(Temp2);
                Temp = Temp + Temp2;
            }
            else if (_Type == RecordItemType.Base64Image)
            {
                Temp = Temp + Convert.ToBase64String(_ImageData);
            }
            else if (_Type == RecordItemType.BasicTypeEntry)
            {
                string Temp3 = _Entry.GetValueString();
                Temp3 = XmlUtils.HtmlEncodeSpecialChars(Temp3);
                Temp = Temp + Temp3;
            }
            Temp = Temp + "</" + _Name + ">";

            return Temp;
        }

        /// <summary>
        /// Puts the content into the value attribute of an empty element, e.g. &lt;A
        /// value="x&amp;lt;y" /&gt;. Base64 text needs no encoding, since it uses only letters,
        /// digits, "+", "/" and "=".
        /// </summary>
        public string ToValueAttribXmlString()
        {
            // Values are HTML-encoded, so a '"' becomes "&quot;" and cannot close the attribute
            // early.
            string Temp = "<" + _Name + " value=\"";
            if (_Type == RecordItemType.Text)
            {
                string Temp2 = _Value;
                Temp2 = XmlUtils.HtmlEncodeSpecialChars(Temp2);
                Temp = Temp + Temp2;
            }
            else if (_Type == RecordItemType.Base64Image)
            {
                Temp = Temp + Convert.ToBase64String(_ImageData);
            }
            else if (_Type == RecordItemType.BasicTypeEntry)
            {
                string Temp3 = _Entry.GetValueString();
                Temp3 = XmlUtils.HtmlEncodeSpecialChars(Temp3);
                Temp = Temp + Temp3;
            }
            Temp = Temp + "\" />";

            return Temp;
        }

        /// <summary>
        /// Returns the content with no tags and no encoding, so "x&lt;y" stays "x&lt;y"; a Type
        /// outside the three gives "".
        /// </summary>
        public string ToTextString()
        {
            string strTemp = "";
            if (_Type == RecordItemType.Text)
            {
                strTemp = strTemp + _Value;
            }
            else if (_Type == RecordItemType.Base64Image)
            {
                strTemp = strTemp + Convert.ToBase64String(_ImageData);
            }
            else if (_Type == RecordItemType.BasicTypeEntry)
            {
                strTemp = strTemp + _Entry.GetValueString();
            }
            return strTemp;
        }

        /// <summary>
        /// Text and image items yield a new StringEntry or ByteArrayEntry named after the item. An
        /// entry item returns its stored entry object itself, so changes made through it also show
        /// in this item's output. An exception or an unknown Type gives null.
        /// </summary>
        public BasicTypeEntry GetBasicTypeEntryValue()
        {
            BasicTypeEntry Entry = null;
            try
            {
                if (Type == RecordItemType.Text)
                {
                    Entry = new StringEntry(Name);
                    Entry.Value = Value;
                }
                else if (Type == RecordItemType.Base64Image)
                {
                    Entry = new ByteArrayEntry(Name);
                    Entry.Value = ImageData;
                }
                else if (Type == RecordItemType.BasicTypeEntry)
                {
                    Entry = this.Entry;
                }
                else
                {
                    Entry = null;
                }
            }
            catch
            {
                Entry = null;
            }
            return Entry;
        }
    }

    public class Record
    {
        /// <summary>
        /// Items in insertion order; names need not be unique, and each lookup stops at the first
        /// match.
        /// </summary>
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
        /// Copies the list but not the items: both records hold the same RecordItem objects, so
        /// changing an item's value shows in both.
        /// </summary>
        public Record(Record item)
        {
            _RecordItems = new List<RecordItem>();
            foreach (RecordItem Item in item.RecordItems)
            {
                AddRecordItem(Item);
            }
        }
        /// <summary>
        /// The finalizer only drops its reference: the list may be shared through the RecordItems
        /// getter, so it is not cleared.
        /// </summary>
        ~Record()
        {
            _RecordItems = null;
        }

        public List<RecordItem> RecordItems
        {
            get
            {
                return _RecordItems;
            }
        }

        /// <summary>
        /// Keeps the same list object, so a list obtained earlier from RecordItems is emptied as
        /// well.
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
        /// Appends without any check, so duplicate names and null are accepted; the result is
        /// always true.
        /// </summary>
        public bool AddRecordItem(RecordItem item)
        {
            _RecordItems.Add(item);
            return true;
        }

        /// <summary>
        /// Removes only the first item with the same name and appends the new one, so the replaced
        /// value moves to the end and any further items with that name remain. With a non-empty
        /// list, a null item throws at item.Name.
        /// </summary>
        public bool AddUniqueRecordItem(RecordItem item)
        {
            RecordItem rec = null;
            foreach (RecordItem Item in _RecordItems)
            {
                if (Item.Name == item.Name)
                {
                    rec = Item;
                    break;
                }
            }
            if (rec != null)
            {
                _RecordItems.Remove(rec);
            };
            _RecordItems.Add(item);
            return true;
        }

        public bool IsValueAvailable(string Name)
        {
            bool bReturn = false;

            foreach (RecordItem Item in _RecordItems)
            {
                if (Item.Name == Name)
                {
                    bReturn = true;
                    break;
                };
            }

            return bReturn;
        }

        /// <summary>
        /// Returns Value of the first item with the name, or "" when there is none, so a missing
        /// item and an empty value look the same. Image items give "", and entry items give the
        /// text taken when they were created.
        /// </summary>
        public string GetItemValueStringByName(string Name)
        {
            string strReturn = "";

            foreach (RecordItem Item in _RecordItems)
            {
                if (Item.Name == Name)
                {
                    strReturn = Item.Value;
                    break;
                };
            }

            return strReturn;
        }

        /// <summary>
        /// Only the first item with the name is converted: "42" gives 42, while a missing name or a
        /// value Convert.ToInt32 rejects, such as "abc" or a number beyond the Int32 range, gives
        /// 0.
        /// </summary>
        public int GetItemValueInt32ByName(string Name)
        {
            int iReturn = 0;

            foreach (RecordItem Item in _RecordItems)
            {
                if (Item.Name == Name)
                {
                    try
                    {
                        iReturn = Convert.ToInt32(Item.Value);
                        break;
                    }
                    catch
                    {
                        iReturn = 0;
                        break;
                    }
                };
            }

            return iReturn;
        }

        /// <summary>
        /// Same search as the integer version; the text is parsed with the current culture, and a
        /// missing name or an unparsable value gives DateTime.MinValue.
        /// </summary>
        public DateTime GetItemValueDateByName(string Name)
        {
            DateTime dtReturn = DateTime.MinValue;

            foreach (RecordItem Item in _RecordItems)
            {
                if (Item.Name == Name)
                {
                    try
                    {
                        dtReturn = Convert.ToDateTime(Item.Value);
                        break;
                    }
                    catch
                    {
                        dtReturn = DateTime.MinValue;
                        break;
                    }
                };
            }

            return dtReturn;
        }


        /// <summary>
        /// Concatenates the items' XML with no root element or separator. XMLwithType and
        /// XMLwithValueAttribute pick the typed or the attribute form, and XML or any other value
        /// uses ToString.
        /// </summary>
        public string GetXmlData(RecordOutputType type = RecordOutputType.XML)
        {
            string strTemp = "";

            foreach (RecordItem Item in _RecordItems)
            {
                if (type == RecordOutputType.XMLwithType)
                {
                    strTemp = strTemp + Item.ToTypedXmlString();
                }
                else if (type == RecordOutputType.XMLwithValueAttribute)
                {
                    strTemp = strTemp + Item.ToValueAttribXmlString();
                }
                else
                {
                    strTemp = strTemp + Item.ToString();
                }
            }
            return strTemp;
        }

        /// <summary>
        /// Joins the raw texts with no separator, e.g. items "a" and "b" give "ab", so item
        /// boundaries are lost.
        /// </summary>
        public string GetTextData()
        {
            string strTemp = "";

            foreach (RecordItem Item in _RecordItems)
            {
                strTemp = strTemp + Item.ToTextString();
            }
            return strTemp;
        }
    }
}
