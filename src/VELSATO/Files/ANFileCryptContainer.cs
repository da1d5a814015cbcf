/*
 * Keeps a list of FileEntry records in memory and saves them as one encrypted blob. Entries come
 * from byte arrays, single files or whole directory trees. Each entry is looked up by RelativePath
 * + Filename, first as an exact match and then as a case-insensitive substring. Writing serializes
 * the list and two timestamp strings with BinaryFormatter, encrypts the bytes under the password
 * (or a built-in one when none is given) and writes them to a file or a MemoryStream. Reading
 * reverses these steps through a binder that limits which types can be rebuilt. Most failures are
 * caught, logged through Logg and turned into return codes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using VELSATO.Crypto;
using VELSATO.Imaging;
using VELSATO.Files;
using sd = System.Drawing;

namespace VELSATO.Files
{
	public class ANFileCryptContainer
	{
		/// <summary>
		/// Entries in insertion order, keyed by RelativePath + Filename. AddFile refuses an exact
		/// duplicate key, but ChangeFileInfo does not check for one.
		/// </summary>
		protected List<FileEntry> _Files;
		public string CreatedOn
		{
			get
			{
				return _CreatedOn;
			}
		}
		public string ChangedOn
		{
			get
			{
				return _ChangedOn;
			}
		}

		protected string _CreatedOn;
		protected string _ChangedOn;
		protected Logger _Log;

		public ANFileCryptContainer()
		{
			this._Files = new List<FileEntry>();
		}

		~ANFileCryptContainer()
		{
			if (_Files != null)
			{
				for (Int32 c = 0; c < _Files.Count; c++)
				{
					_Files[c] = null;
				}

			}
			_Files = null;
		}

		public virtual string GetExtension()
		{
			return "*.ctx";
		}

		/// <summary>
		/// Returns 0 when the entry is added, 1 when the exact key already exists and -1 on a
		/// logged exception. The substring fallback is off here, so an existing "docs\a.txt" does
		/// not block adding "a.txt".
		/// </summary>
		public int AddFile(string filename, FileType type, byte[] data, string desc)
		{
			int retVal = 0;
			try
			{
				if (GetFileData(filename, false) != null)
				{
					//Datei war schon enthalten
					retVal = 1;
				}
				else
				{
					FileEntry entry = new FileEntry(filename, type, data, desc);
					_Files.Add(entry);
				}

			}
			catch (Exception ex)
			{
				retVal = -1;
				Logg("Exception on AddFile: " + ex.Message);
			}
			return retVal;
		}

		/// <summary>
		/// None takes every file. Images takes .bmp, .jpg, .jpeg and .png, Text takes .txt and Xml
		/// takes .xml, with extensions compared case-insensitively. Placeholder takes files that
		/// match any of the given wildcard patterns.
		/// </summary>
		public enum IncludeFilter : int
		{
			None = 0,
			Images,
			Text,
			Xml,
			Placeholder
		}
		#region Read and Write

		/// <summary>
		/// Returns 0 or -1. CreatedOn is set only when the target file does not exist yet.
		/// Otherwise the CreatedOn already held (for example from ReadFromFile) is kept and only
		/// ChangedOn moves. Both are set before SerializeMe so that the blob carries them.
		/// </summary>
		public int WriteToFile(string filename, string password)
		{
			int retVal = 0;
			try
			{
				if (!System.IO.File.Exists(filename))
				{
					_CreatedOn = DateTime.Now.ToShortDateString() + " - " + DateTime.Now.ToShortTimeString();
					_ChangedOn = _CreatedOn;
				}
				else
				{
					_ChangedOn = DateTime.Now.ToShortDateString() + " - " + DateTime.Now.ToShortTimeString();
				}
				byte[] fs;
				BinaryFormatter ser = new BinaryFormatter();
				fs = SerializeMe(ser);
				// The read methods make the same substitution, so a container written without a
				// password can be read back without one.
				if (password == null || password == "")
					password = "<default-container-password>";
				byte[] encodedData = Encryption.EncryptByteArray(fs, password);
				MemoryStream new_ms = new MemoryStream(encodedData);
				FileStream fs2 = System.IO.File.Create(filename);
				new_ms.CopyTo(fs2);
				fs2.Close();
				fs2 = null;
			}
			catch (Exception ex)
			{
				retVal = -1;
				Logg("Exception on WriteToFile: " + ex.Message);
			}
			return retVal;
		}

		/// <summary>
		/// The stream is nulled first, so the caller gets null unless encryption succeeds. Unlike
		/// WriteToFile, this resets both timestamps on every call.
		/// </summary>
		public int WriteToStream(ref MemoryStream stream, string password)
		{
			int retVal = 0;
			stream = null;
			try
			{
				_CreatedOn = DateTime.Now.ToShortDateString() + " - " + DateTime.Now.ToShortTimeString();
				_ChangedOn = _CreatedOn;
				byte[] fs;
				BinaryFormatter ser = new BinaryFormatter();
				fs = SerializeMe(ser);
				if (password == null || password == "")
					password = "<default-container-password>";
				byte[] encodedData = Encryption.EncryptByteArray(fs, password);
				stream = new MemoryStream(encodedData);
			}
			catch (Exception ex)
			{
				stream = null;
				retVal = -1;
				Logg("Exception on WriteToFile: " + ex.Message);
			}
			return retVal;
		}

		/// <summary>
		/// Writes three objects one after another: the list, then CreatedOn, then ChangedOn.
		/// DeserializeMe reads them back in this order, so an override of either method must be
		/// matched in the other.
		/// </summary>
		protected virtual byte[] SerializeMe(BinaryFormatter ser)
		{
			byte[] retval;
			MemoryStream memStream = new MemoryStream();
			ser.Serialize(memStream, _Files);
			ser.Serialize(memStream, _CreatedOn);
			ser.Serialize(memStream, _ChangedOn);
			retval = memStream.ToArray();
			return retval;
		}

		/// <summary>
		/// Replaces the current entries and timestamps with those in the decrypted blob and returns
		/// 0 or -1. A wrong password, damaged data or a type rejected by ContainerBinder ends in
		/// the catch.
		/// </summary>
		public int Read(byte[] bEncodedData, string password)
		{
			int retVal = 0;
			try
			{
				if (password == null || password == "")
					password = "<default-container-password>";
				byte[] unEncryptedData = Encryption.DecryptByteArray(bEncodedData, password);
				MemoryStream ms = new MemoryStream(unEncryptedData);
				BinaryFormatter ser = new BinaryFormatter();
				// Allows the assembly of FileEntry and the assembly of the runtime type, so
				// subclasses can serialize types of their own.
				ser.Binder = new ContainerBinder(typeof(FileEntry).Assembly, GetType().Assembly);
				DeserializeMe(ms, ser);
			}
			catch (Exception ex)
			{
				retVal = -1;
				Logg("Exception on WriteToFile: " + ex.Message);
			}
			return retVal;
		}

		public int ReadFromFile(string filename, string password)
		{
			int retVal = 0;
			try
			{
				FileStream fs2 = System.IO.File.OpenRead(filename);
				MemoryStream new_ms = new MemoryStream();
				fs2.CopyTo(new_ms);
				fs2.Close();
				byte[] encodedData = null;
				encodedData = new_ms.ToArray();
				if (password == null || password == "")
					password = "<default-container-password>";
				byte[] unEncryptedData = Encryption.DecryptByteArray(encodedData, password);
				MemoryStream ms = new MemoryStream(unEncryptedData);
				BinaryFormatter ser = new BinaryFormatter();
				ser.Binder = new ContainerBinder(typeof(FileEntry).Assembly, GetType().Assembly);
				DeserializeMe(ms, ser);
			}
			catch (Exception ex)
			{
				retVal = -1;
				Logg("Exception on WriteToFile: " + ex.Message);
			}
			return retVal;
		}

		protected virtual void DeserializeMe(MemoryStream ms, BinaryFormatter ser)
		{
			// The as casts give null instead of throwing when an object has another type.
			_Files = ser.Deserialize(ms) as List<FileEntry>;
			_CreatedOn = ser.Deserialize(ms) as string;
			_ChangedOn = ser.Deserialize(ms) as string;
		}

		private sealed class ContainerBinder : System.Runtime.Serialization.SerializationBinder
		{
			private readonly System.Reflection.Assembly[] _Allowed;

			public ContainerBinder(params System.Reflection.Assembly[] allowed)
			{
				_Allowed = allowed;
			}

			public override Type BindToType(string assemblyName, string typeName)
			{
				Type t = Type.GetType(typeName + ", " + assemblyName, false);
				if (t == null || !IsAllowed(t))
					throw new System.Runtime.Serialization.SerializationException("Type not permitted: " + typeName);
				return t;
			}

			/// <summary>
			/// Arrays are judged by their element type, and generics pass only as List&lt;T&gt;
			/// with allowed arguments. So byte[] and List&lt;FileEntry&gt; pass, while
			/// Dictionary&lt;string,string&gt; is rejected. Other types pass when they are
			/// primitive, enum, string, one of the listed framework value types, or defined in a
			/// given assembly.
			/// </summary>
			private bool IsAllowed(Type t)
			{
				if (t.IsArray)
					return IsAllowed(t.GetElementType());
				if (t.IsGenericType)
					return t.GetGenericTypeDefinition() == typeof(List<>) && t.GetGenericArguments().All(IsAllowed);
				return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(DateTime) || t == typeof(decimal)
					|| t == typeof(TimeSpan) || t == typeof(Guid) || _Allowed.Contains(t.Assembly);
			}
		}
		#endregion

		public List<string> GetFileList()
		{
			List<string> retVal = new List<string>();
			for (Int32 c = 0; c < _Files.Count; c++)
			{
				if (_Files[c] != null)
					retVal.Add(_Files[c].RelativePath + _Files[c].Filename);
			}
			return retVal;
		}

		/// <summary>
		/// Finds the entry with the same two passes as GetFileData and replaces its bytes with a
		/// copy of data. Returns false when nothing matches or the copy throws, for example on null
		/// data.
		/// </summary>
		public bool ChangeFileData(string filename, byte[] data, bool tryContain = true)
		{
			bool retVal = false;
			FileEntry fileEntry = null;
			try
			{
				fileEntry = _Files.First(x => x.RelativePath + x.Filename == filename);
			}
			catch
			{
				fileEntry = null;
			}
			if (fileEntry == null)
			{
				if (tryContain)
				{
					try
					{
						fileEntry = _Files.First(x => (x.RelativePath + x.Filename).ToUpper().Contains(filename.ToUpper()));
					}
					catch
					{
						fileEntry = null;
					}
				}
			}
			try
			{
				if (fileEntry != null)
				{
					fileEntry.ChangeFileData(data);
					retVal = true;
				}
			}
			catch
			{
				retVal = false;
			}
			return retVal;
		}

		/// <summary>
		/// Changing the name or path changes the entry's key, so later lookups must use the new
		/// RelativePath + Filename.
		/// </summary>
		public bool ChangeFileInfo(string filename, string newFileName, string newRelativePath, string newDescription, bool tryContain = true)
		{
			bool retVal = false;
			FileEntry fileEntry = null;
			try
			{
				fileEntry = _Files.First(x => x.RelativePath + x.Filename == filename);
			}
			catch
			{
				fileEntry = null;
			}
			if (fileEntry == null)
			{
				if (tryContain)
				{
					try
					{
						fileEntry = _Files.First(x => (x.RelativePath + x.Filename).ToUpper().Contains(filename.ToUpper()));
					}
					catch
					{
						fileEntry = null;
					}
				}
			}
			try
			{
				if (fileEntry != null)
				{
					fileEntry.ChangeFileInfo(newFileName, newRelativePath, newDescription);
					retVal = true;
				}
			}
			catch
			{
				retVal = false;
			}
			return retVal;
		}

		/// <summary>
		/// First tries an exact, case-sensitive key match; First throws when nothing matches, and
		/// that becomes null. With tryContain, a second pass takes the first key that contains
		/// filename case-insensitively, so "A.TXT" finds "docs\a.txt".
		/// </summary>
		public FileEntry GetFileData(string filename, bool tryContain = true)
		{
			FileEntry retVal = null;
			try
			{
				retVal = _Files.First(x => x.RelativePath + x.Filename == filename);
			}
			catch
			{
				retVal = null;
			}
			if (retVal == null)
			{
				if (tryContain)
				{
					try
					{
						retVal = _Files.First(x => (x.RelativePath + x.Filename).ToUpper().Contains(filename.ToUpper()));
					}
					catch
					{
						retVal = null;
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Imports BaseDir's own files, then each subdirectory depth first, with a directory's
		/// files added before its children. Returns 0 in every case, and a missing directory is
		/// swallowed.
		/// </summary>
		public int ImportBaseDirectory(string BaseDir, IncludeFilter filter = IncludeFilter.None)
		{
			int retVal = 0;
			try
			{
				AddFiles(BaseDir, null, filter);
				AddDirectory(BaseDir, null, filter);
			}
			catch
			{
			}
			return retVal;
		}

		public int ImportBaseDirectory(string BaseDir, string[] Placeholders)
		{
			int retVal = 0;
			try
			{
				AddFiles(BaseDir, Placeholders, IncludeFilter.Placeholder);
				AddDirectory(BaseDir, Placeholders, IncludeFilter.Placeholder);
			}
			catch
			{
			}
			return retVal;
		}

		private int AddDirectory(string directory, string[] Placeholder, IncludeFilter filter = IncludeFilter.None)
		{
			int retVal = 0;
			foreach (string s in Directory.GetDirectories(directory))
			{
				AddFiles(s, Placeholder, filter);
				AddDirectory(s, Placeholder, filter);
			}
			return retVal;
		}

		private int AddFiles(string directory, string[] Placeholder, IncludeFilter filter = IncludeFilter.None)
		{
			int retVal = 0;
			foreach (string s in Directory.GetFiles(directory))
			{
				ImportFile(filter, Placeholder, s);
			}
			return retVal;
		}

		/// <summary>
		/// fileName is the path as returned by Directory.GetFiles, so its directory part becomes
		/// the entry's RelativePath. Unreadable files, duplicates and a null pattern array are
		/// dropped silently.
		/// </summary>
		protected virtual void ImportFile(IncludeFilter filter, string[] Placeholder, string fileName)
		{
			try
			{
				if (filter == IncludeFilter.Placeholder)
				{
					foreach (string s in Placeholder)
					{
						Wildcard wc = new Wildcard(s);
						if (wc.IsMatch(fileName))
						{
							byte[] buffer = File.ReadAllBytes(fileName);
							AddFile(fileName, FileType.Unknown, buffer, "");
							break;
						}
					}
				}
				else if (filter == IncludeFilter.Text && fileName.ToUpper().EndsWith(".TXT")
					|| filter == IncludeFilter.Xml && fileName.ToUpper().EndsWith(".XML") || filter == IncludeFilter.Images && (fileName.ToUpper().EndsWith(".BMP")
					|| fileName.ToUpper().EndsWith(".JPG") || fileName.ToUpper().EndsWith(".JPEG") || fileName.ToUpper().EndsWith(".PNG")) || filter == IncludeFilter.None)
				{
					byte[] buffer = File.ReadAllBytes(fileName);
					AddFile(fileName, FileType.Unknown, buffer, "");
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Builds the key so that "docs\" or "docs" with "a.txt" both give "docs\a.txt". Returns 0
		/// when added, 1 when that exact key exists, and -2 on an exception such as a missing local
		/// file.
		/// </summary>
		public virtual int ImportFile(string localFileName, string containerfileName, string containerRelativePath, FileType type, string description)
		{
			int retVal = -1; // Datei wurde nicht geändert
			try
			{
				string containerfilename = containerRelativePath.TrimEnd('\\') + "\\" + containerfileName;
				if (GetFileData(containerfilename, false) != null)
				{
					retVal = 1; //Datei schon vorhanden 
				}
				else
				{
					byte[] buffer = File.ReadAllBytes(localFileName);
					AddFile(containerfilename, type, buffer, description);
					retVal = 0;
				}

			}
			catch
			{
				retVal = -2;
			}
			return retVal;
		}

		/// <summary>
		/// Only the first entry found by the two-pass lookup is removed. With tryContain, a
		/// fragment can match a different entry than the exact name would.
		/// </summary>
		public bool DeleteFile(string filename, bool tryContain = true)
		{
			bool retVal = false;
			FileEntry fileEntry = null;
			try
			{
				fileEntry = _Files.First(x => x.RelativePath + x.Filename == filename);
			}
			catch
			{
				fileEntry = null;
			}
			if (fileEntry == null)
			{
				if (tryContain)
				{
					try
					{
						fileEntry = _Files.First(x => (x.RelativePath + x.Filename).ToUpper().Contains(filename.ToUpper()));
					}
					catch
					{
						fileEntry = null;
					}
				}
			}
			try
			{
				if (fileEntry != null)
				{
					_Files.Remove(fileEntry);
					retVal = true;
				}
			}
			catch
			{
				retVal = false;
			}
			return retVal;
		}

		/// <summary>
		/// Appends to a log file named after the runtime type in ..\Logs, resolved against the
		/// working directory, and only when that folder exists. A Logger is created and stopped on
		/// every call and the field is then cleared, so no file stays open between calls.
		/// </summary>
		protected void Logg(string Data, bool bfLogToDebugView = true)
		{
			if (bfLogToDebugView)
				Trace.WriteLine(this.GetType().FullName + " :: " + Data);
			if (_Log == null && Directory.Exists(@"..\Logs"))
			{
				_Log = new Logger();
				_Log.FileName = @"..\Logs\" + this.GetType().FullName + ".log";
				_Log.KeepLogFileOpen = false;
				_Log.AppendToLogFile = true;

			}
			if (_Log != null)
			{
				_Log.LogToFile_Date(Data);
				_Log.StopLogging();
			}
			_Log = null;
		}


	}
}
