using System;

namespace VELSATO
{
    /// <summary>
    /// Base class of all BasicTypeEntries
    /// </summary>
    public class BasicTypeEntry
    {
        protected string _Name;
        /// <summary>
        /// Name of object
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        protected object _Value;
        /// <summary>
        /// Value of the record
        /// </summary>
        public object Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        protected string _Type;
        /// <summary>
        /// Type of the record
        /// </summary>
        public string Type
        {
            // Holds the .NET type name. GetXMLTypeString gives the XML schema name.
            get { return _Type; }
            set { _Type = value; }
        }

        /// <summary>
        /// Base constructor
        /// </summary>
        public BasicTypeEntry()
        {
        }

        // Functions
        /// <summary>
        /// Clears the value variable
        /// </summary>
        public virtual void Clear()
        {

        }

        /// <summary>
        /// Gets the string output of the value variable
        /// </summary>
        /// <returns>Value of the entry as string</returns>
        public virtual string GetValueString()
        {
            return "";
        }

        /// <summary>
        /// Gets the string type of the XML datatype
        /// </summary>
        /// <returns>Type of the entry</returns>
        public virtual string GetXMLTypeString()
        {
            return "";
        }
    }

    /// <summary>
    /// StringEntry object
    /// </summary>
    public class StringEntry : BasicTypeEntry
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="Name">Name of the entry</param>
        public StringEntry(string Name)
        {
            _Name = Name;
            Value = string.Empty;
            _Type = "System.String";
        }

        /// <summary>
        /// Constructor with a value
        /// </summary>
        /// <param name="Name">Name of the entry</param>
        /// <param name="Value">Value of the entry</param>
        public StringEntry(string Name, string Value) : this(Name)
        {
            this.Value = Value;
        }

        /// <summary>
        /// Clears the value variable
        /// </summary>
        public override void Clear()
        {
            Value = "";
        }

        // Functions
        /// <summary>
        /// Gets the string value of the value variable
        /// </summary>
        /// <returns>Value of the String</returns>
        public override string GetValueString()
        {
            if ((_Value as string == string.Empty) || !(_Value is string))
            {
                return ("");
            }

            return (((string)_Value).ToString());
        }

        /// <summary>
        /// Gets the string type of the XML datatype
        /// </summary>
        /// <returns>type string of this entry</returns>
        public override string GetXMLTypeString()
        {
            return "string";
        }
    }
    
    /// <summary>
    /// Int32Entry object
    /// </summary>
    public class Int32Entry : BasicTypeEntry
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="Name">Name of the entry</param>
        public Int32Entry(string Name)
        {
            _Name = Name;
            // -1 marks an unset value, and Clear restores it.
            Value = -1;
            _Type = "System.Int32";
        }

        /// <summary>
        /// clears the value variable
        /// </summary>
        public override void Clear()
        {
            Value = -1;
        }

        // Functions
        /// <summary>
        /// gets the string value of the value variable
        /// </summary>
        /// <returns>Value of the integer</returns>
        public override string GetValueString()
        {
            return (((int)_Value).ToString());
        }

        /// <summary>
        /// gets the string type of the XML datatype
        /// </summary>
        /// <returns>type string of this entry</returns>
        public override string GetXMLTypeString()
        {
            return "integer";
        }
    }

    /// <summary>
    /// Int16Entry object
    /// </summary>
    public class Int16Entry : BasicTypeEntry
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="Name">Name of the entry</param>
        public Int16Entry(string Name)
        {
            _Name = Name;
            Value = (short)-1;
            _Type = "System.Int16";
        }

        /// <summary>
        /// clears the value variable
        /// </summary>
        public override void Clear()
        {
            Value = (short)-1;
        }

        /// <summary>
        /// gets the string value of the value variable
        /// </summary>
        /// <returns>Value of the entry</returns>
        public override string GetValueString()
        {
            return Convert.ToInt16(_Value).ToString();
        }

        /// <summary>
        /// gets the string type of the XML datatype
        /// </summary>
        /// <returns>type string of this entry</returns>
        public override string GetXMLTypeString()
        {
            return "short";
        }
    }

    /// <summary>
    /// Int64Entry object
    /// </summary>
    public class Int64Entry : BasicTypeEntry
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="Name">Name of the entry</param>
        public Int64Entry(string Name)
        {
            _Name = Name;
            Value = -1L;
            _Type = "System.Int64";
        }

        /// <summary>
        /// clears the value variable
        /// </summary>
        public override void Clear()
        {
            Value = -1L;
        }

        /// <summary>
        /// gets the string value of the value variable
        /// </summary>
        /// <returns>Value of the entry</returns>
        public override string GetValueString()
        {
            return Convert.ToInt64(_Value).ToString();
        }

        /// <summary>
        /// gets the string type of the XML datatype
        /// </summary>
        /// <returns>type string of this entry</returns>
        public override string GetXMLTypeString()
        {
            return "long";
        }
    }

    /// <summary>
    /// BooleanEntry object
    /// </summary>
    public class BooleanEntry : BasicTypeEntry
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="Name">Name of the entry</param>
        public BooleanEntry(string Name)
        {
            _Name = Name;
            Value = false;
            _Type = "System.Boolean";
        }

        /// <summary>
        /// clears the value variable
        /// </summary>
        public override void Clear()
        {
            Value = false;
        }

        /// <summary>
        /// gets the string value of the value variable
        /// </summary>
        /// <returns>Value of the entry</returns>
        public override string GetValueString()
        {
            return Convert.ToBoolean(_Value).ToString();
        }

        /// <summary>
        /// gets the string type of the XML datatype
        /// </summary>
        /// <returns>type string of this entry</returns>
        public override string GetXMLTypeString()
        {
            return "boolean";
        }
    }

    /// <summary>
    /// DoubleEntry object
    /// </summary>
    public class DoubleEntry : BasicTypeEntry
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="Name">Name of the entry</param>
        public DoubleEntry(string Name)
        {
            _Name = Name;
            Value = 0d;
            _Type = "System.Double";
        }

        /// <summary>
        /// clears the value variable
        /// </summary>
        public override void Clear()
        {
            Value = 0d;
        }

        /// <summary>
        /// gets the string value of the value variable
        /// </summary>
        /// <returns>Value of the entry</returns>
        public override string GetValueString()
        {
            return Convert.ToDouble(_Value).ToString();
        }

        /// <summary>
        /// gets the string type of the XML datatype
        /// </summary>
        /// <returns>type string of this entry</returns>
        public override string GetXMLTypeString()
        {
            return "double";
        }
    }

    /// <summary>
    /// DateEntry Object
    /// </summary>
    public class DateEntry : BasicTypeEntry
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="Name">Name of the entry</param>
        public DateEntry(string Name)
        {
            // A null value means no date is set.
            _Name = Name;
            _Value = null;
            _Type = "System.DateTime";
        }

        /// <summary>
        /// Clears the value variable
        /// </summary>
        public override void Clear()
        {
            _Value = null;
        }

        // Functions
        /// <summary>
        /// Gets the string value of the value
        /// </summary>
        /// <returns>Value of the date</returns>
        public override string GetValueString()
        {
            if (Value == null)
            {
                return ("");
            }
            try
            {
                DateTime dt = (DateTime)_Value;
                return dt.ToShortDateString();
            }
            catch
            {
                return ("");
            }
        }

        /// <summary>
        /// Gets the string type of the XML datatype
        /// </summary>
        /// <returns>type string of this entry</returns>
        public override string GetXMLTypeString()
        {
            return "dateTime";
        }
    }

    /// <summary>
    /// ByteEntry Object
    /// </summary>
    public class ByteEntry : BasicTypeEntry
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="Name">Name of the entry</param>
        public ByteEntry(string Name)
        {
            _Name = Name;
            Value = "";
            _Type = "System.Byte";
        }

        /// <summary>
        /// Clears the value variable
        /// </summary>
        public override void Clear()
        {
            Value = "";
        }

        /// <summary>
        /// Gets the string value of the value variable
        /// </summary>
        /// <returns>Value of the byte</returns>
        public override string GetValueString()
        {
            if (!(_Value is byte))
            {
                return ("");
            }

            return (((byte)_Value).ToString());
        }

        /// <summary>
        /// Gets the string type of the XML datatype
        /// </summary>
        /// <returns>type of this entry</returns>
        public override string GetXMLTypeString()
        {
            return "unsignedByte";
        }
    }

    public class ByteArrayEntry : BasicTypeEntry
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="Name">Name of the entry</param>
        public ByteArrayEntry(string Name)
        {
            _Name = Name;
            Value = null;
            _Type = "System.Byte[]";
        }

        /// <summary>
        /// Clears the value variable
        /// </summary>
        public override void Clear()
        {
            Value = null;
        }

        /// <summary>
        /// Gets the string value of the value variable
        /// </summary>
        /// <returns>Value of the byte array</returns>
        public override string GetValueString()
        {
            var bytes = _Value as byte[];
            if (bytes == null)
            {
                return ("");
            }
            else
            {
                return (Convert.ToBase64String(bytes));
            }
        }

        /// <summary>
        /// Gets the string type of the XML datatype
        /// </summary>
        /// <returns>type of this entry</returns>
        public override string GetXMLTypeString()
        {
            return "unsignedByte[]";
        }
    }

    /// <summary>
    /// DecimalEntry Object
    /// </summary>
    public class DecimalEntry : BasicTypeEntry
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="Name">Name of the entry</param>
        public DecimalEntry(string Name)
        {

            _Name = Name;
            // Zero is both the initial value and the value after Clear.
            Value = new decimal(0);
            _Type = "System.Decimal";
        }

        /// <summary>
        /// Clears the value variable
        /// </summary>
        public override void Clear()
        {
            Value = new decimal(0);
        }

        /// <summary>
        /// gets the string value of the value variable
        /// </summary>
        /// <returns>Value of the decimal</returns>
        public override string GetValueString()
        {
            try
            {
                decimal dec = (decimal)_Value;
                return (dec.ToString());
            }
            catch
            {
                return ("");
            }
        }

        /// <summary>
		/// gets the string type of the XML datatype
		/// </summary>
		/// <returns>type of this entry</returns>
        public override string GetXMLTypeString()
        {
            return ("decimal");
        }
    }

}
