/*
 * Extends the encrypted file container with a school identifier that is stored after the file list
 * and the two timestamps. SerializeMe and DeserializeMe write and read the same four objects in
 * the same order. GetXmlData decodes the first entry whose name ends in .xml, in any case, as
 * UTF-8 text. ImportFile adds a file according to its filter, and images are scaled with a 300 by
 * 300 bound and stored as JPEG bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using VELSATO.Crypto;
using VELSATO.Imaging;
using VELSATO.Files;
using sd = System.Drawing;

namespace VELSATO.Files
{
	public class ANEduCardContainer : ANFileCryptContainer
	{
		protected string _SchoolID;
		public string SchoolID
		{
			get
			{
				return _SchoolID;
			}
			set
			{
				_SchoolID = value;
			}
		}

		public ANEduCardContainer()
		{
			_SchoolID = "";
		}

		protected override byte[] SerializeMe(BinaryFormatter ser)
		{
			byte[] retval;
			MemoryStream memStream = new MemoryStream();
			ser.Serialize(memStream, _Files);
			ser.Serialize(memStream, _CreatedOn);
			ser.Serialize(memStream, _ChangedOn);
			// DeserializeMe reads in exactly this sequence, so both methods must change together.
			ser.Serialize(memStream, _SchoolID);
			retval = memStream.ToArray();
			return retval;
		}

		protected override void DeserializeMe(MemoryStream ms, BinaryFormatter ser)
		{
			// The as casts give null instead of throwing when a stored object has another type.
			_Files = ser.Deserialize(ms) as List<FileEntry>;
			_CreatedOn = ser.Deserialize(ms) as string;
			_ChangedOn = ser.Deserialize(ms) as string;
			_SchoolID = ser.Deserialize(ms) as string;
		}

		/// <summary>
		/// On success return all data in an xml string, if wrong or helpless it returns an empty string
		/// </summary>
		/// <returns></returns>
		public string GetXmlData()
		{
			string retstr = "";
			try
			{
				// With several XML entries only the first in list order is used, and a null _Files
				// throws and ends in the catch with an empty result.
				FileEntry fe = _Files.Find(x => x.Filename.ToUpper().EndsWith(".XML"));
				if (fe != null)
				{
					UTF8Encoding uTF8Encoding = new UTF8Encoding();
					retstr = uTF8Encoding.GetString(fe.Data);
				}
			}
			catch (Exception ex)
			{
				Logg("Exception on GetXmlData: " + ex.Message);
				retstr = "";
			}
			return retstr;
		}

		protected override void ImportFile(IncludeFilter filter, string[] Placeholder, string fileName)
		{
			try
			{
				// Placeholder goes to the base class. In the next test && binds tighter than ||,
				// so Text and Xml each need their own extension while None accepts any file.
				if (filter == IncludeFilter.Placeholder)
					base.ImportFile(filter, Placeholder, fileName);
				else if (filter == IncludeFilter.Text && fileName.ToUpper().EndsWith(".TXT")
					|| filter == IncludeFilter.Xml && fileName.ToUpper().EndsWith(".XML") || filter == IncludeFilter.None)
				{
					byte[] buffer = File.ReadAllBytes(fileName);
					AddFile(fileName, FileType.Unknown, buffer, "");
				}
				else if (filter == IncludeFilter.Images)
				{
					if (fileName.ToUpper().EndsWith(".BMP") || fileName.ToUpper().EndsWith(".JPG") || fileName.ToUpper().EndsWith(".JPEG") || fileName.ToUpper().EndsWith(".PNG"))
					{
						sd.Bitmap inImage = (sd.Bitmap)sd.Bitmap.FromFile(fileName);
						sd.Bitmap outImage = ImageSizer.ZoomImageBySize(inImage, 300, 300);
						byte[] buffer = ImageConversion.ImageToByteArray(outImage, "JPEG");
						AddFile(fileName, FileType.Unknown, buffer, "");
					}
				}
			}
			catch
			{
			}
		}
	}
}
