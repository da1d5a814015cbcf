/*
 * Holds one name/value string pair; both start as empty strings rather than null.
 */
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

		#region Properties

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

		#endregion
	}
}
