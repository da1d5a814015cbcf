/*
 * Holds one stored file: its name, the directory part of its path, a description, a type tag and
 * its own copy of the bytes. Instances are serialized with BinaryFormatter, which writes the
 * private fields directly.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using VELSATO.Crypto;
using VELSATO.Imaging;
using sd = System.Drawing;

namespace VELSATO.Files
{
	[Serializable]
	public class FileEntry
	{
		private string _Filename;
		public string Filename
		{
			get
			{
				return _Filename;
			}
		}

		private string _RelativePath;
		public string RelativePath
		{
			get
			{
				return _RelativePath;
			}
		}

		private string _Description;
		public string Description
		{
			get
			{
				return _Description;
			}
			set
			{
				_Description = value;
			}
		}

		private byte[] _Data;
		public byte[] Data
		{
			get
			{
				return _Data;
			}
		}

		private FileType _Type;

		/// <summary>
		/// Standard Constructor, Data is invalid!
		/// </summary>
		public FileEntry()
		{
			_Filename = "FileEntry.txt";
			_RelativePath = @".\";
			_Description = "This is a generic FileEntry without data!";
			_Data = null;
			_Type = FileType.Unknown;
		}

		public FileEntry(string filename, FileType type, byte[] data)
		{
			SetFileData(filename, type, data);
			_Description = "";
		}

		public FileEntry(string filename, FileType type, byte[] data, string description)
		{
			SetFileData(filename, type, data);
			_Description = description;
		}

		/// <summary>
		/// Splits the path, for example "docs\a.txt" into Filename "a.txt" and RelativePath
		/// "docs\". The bytes are copied, so later changes to the caller's array do not reach the
		/// entry.
		/// </summary>
		private void SetFileData(string filename, FileType type, byte[] data)
		{
			this._Filename = System.IO.Path.GetFileName(filename);
			this._RelativePath = filename.Replace(this._Filename, "");
			this._Data = new byte[data.Length];
			Buffer.BlockCopy(data, 0, this._Data, 0, data.Length);
			this._Type = type;
		}

		public void ChangeFileData(byte[] data)
		{
			this._Data = null;
			GC.Collect();
			this._Data = new byte[data.Length];
			Buffer.BlockCopy(data, 0, this._Data, 0, data.Length);
		}

		/// <summary>
		/// A null or empty argument keeps the current value, so these fields cannot be cleared
		/// here.
		/// </summary>
		public void ChangeFileInfo(string newFileName, string newRelativePath, string newDescription)
		{
			if (newFileName != null && newFileName != "")
				this._Filename = newFileName;
			if (newRelativePath != null && newRelativePath != "")
				this._RelativePath = newRelativePath;
			if (newDescription != null && newDescription != "")
				this._Description = newDescription;
		}

		~FileEntry()
		{
		}
	}
}
