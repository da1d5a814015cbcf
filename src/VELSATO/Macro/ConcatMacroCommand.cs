/*
 * Implements the macro commands. Each one is a BasicMacroCommand subclass whose constructor sets
 * its three-letter code and parameter count, and whose ExecuteCommand override turns the
 * _Parameter strings into a result string. The commands cover concatenation, padding, trimming and
 * slicing of strings, date and time text, integer arithmetic, hex and text conversions, checksums,
 * conditional selection, a variable store on the parent MacroProcessor, a jump marker, a sleep,
 * and a URL carrying a CRC-protected bit payload. Every ExecuteCommand catches all exceptions and
 * falls back to a fixed string. That string is empty in every case except LEN, which gives "0".
 */
using System;
using System.Collections.Generic;

namespace VELSATO
{
	namespace Macro
	{
		public class ConcatMacroCommand : BasicMacroCommand
		{
			/// <summary>
			/// Every command's constructor follows this pattern: call Initialize first, then set
			/// the number of _Parameter entries ExecuteCommand reads, the three-letter code and a
			/// null _MacroHandler.
			/// </summary>
			public ConcatMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 2;
				_Command = "CAT";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				try
				{
					// Joins the first _ParameterCount entries in order, so "ab" and "12" give
					// "ab12". If _Parameter holds fewer entries, the index throws and the result
					// is empty.
					for (Int32 ParamIndex = 0; ParamIndex < _ParameterCount; ParamIndex++)
					{
						strRetVal = strRetVal + _Parameter[ParamIndex];
					}
				}
				catch
				{
					strRetVal = "";
				}
				return strRetVal;
			}
		}

		public class DateMacroCommand : BasicMacroCommand
		{
			public DateMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 1;
				_Command = "DAT";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				try
				{
					// S selects the short date and L the long date, both in the current culture's
					// format. Any other code leaves the result empty.
					if (_Parameter[0]=="S")
					{
						DateTime dtCurrent = DateTime.Now;
						strRetVal = dtCurrent.ToShortDateString();
					}
					else if (_Parameter[0] == "L")
					{
						strRetVal = DateTime.Now.ToLongDateString();
					}

				}
				catch
				{
					strRetVal = "";
				}
				return strRetVal;
			}
		}

		public class DateTimestampMacroCommand : BasicMacroCommand
		{
			public DateTimestampMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 1;
				_Command = "DTS";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				try
				{
					// Counts whole days since the date parsed from the literal, which is read with
					// the current culture's rules. A parse failure lands in the catch and yields
					// an empty string.
					Int32 Stamp = (DateTime.Now - DateTime.Parse("01.01.2018")).Days;
					strRetVal = Stamp.ToString();
				}
				catch
				{
					strRetVal = "";
				}
				return strRetVal;
			}
		}

		public class TimeMacroCommand : BasicMacroCommand
		{
			public TimeMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 1;
				_Command = "TIM";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				try
				{
					// Uses the same S and L codes as DAT, applied to the current time.
					if (_Parameter[0] == "S")
					{
						DateTime dtCurrent = DateTime.Now;
						strRetVal = dtCurrent.ToShortTimeString();
					}
					else if (_Parameter[0] == "L")
					{
						strRetVal = DateTime.Now.ToLongTimeString();
					}

				}
				catch
				{
					strRetVal = "";
				}
				return strRetVal;
			}
		}

		public class IncrementMacroCommand : BasicMacroCommand
		{
			public IncrementMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 2;
				_Command = "INC";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				try
				{
					// Both operands must fit Int16 (-32768 to 32767), but the sum is computed in
					// Int32, so 32767 and 1 give 32768. Non-numeric text yields an empty string.
					Int32 Val1 = Convert.ToInt16(_Parameter[0]);
					Int32 Val2 = Convert.ToInt16(_Parameter[1]);

					Val1 = Val1 + Val2;
					strRetVal = Val1.ToString();
				}
				catch
				{
					strRetVal = "";
				}
				return strRetVal;
			}
		}

		public class DecrementMacroCommand : BasicMacroCommand
		{
			public DecrementMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 2;
				_Command = "DEC";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				try
				{
					// Has the same Int16 limits as INC, but the difference is Int32, so -32768
					// minus 1 gives -32769.
					Int32 Val1 = Convert.ToInt16(_Parameter[0]);
					Int32 Val2 = Convert.ToInt16(_Parameter[1]);

					Val1 = Val1 - Val2;
					strRetVal = Val1.ToString();
				}
				catch
				{
					strRetVal = "";
				}
				return strRetVal;
			}
		}

		public class FillMacroCommand : BasicMacroCommand
		{
			public FillMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 3;
				_Command = "FIL";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				try
				{
					String strInput = _Parameter[0];
					Int32 FillCount = Convert.ToInt16(_Parameter[2]);
					String FillString = _Parameter[1];

					// An empty fill string would never lengthen the input, so the loop is skipped
					// and the input is returned as is.
					if (FillString.Length > 0)
					{
						// The whole fill string is prepended each round, so a multi-character fill
						// can overshoot: input "7", fill "ab" and count 4 give "ab7", then
						// "abab7", length 5.
						while (strInput.Length<FillCount)
						{
							strInput = FillString + strInput;
						}
					}

					strRetVal = strInput;
				}
				catch
				{
					strRetVal = "";
				}
				return strRetVal;
			}
		}

		public class FillRightMacroCommand : BasicMacroCommand
		{
			public FillRightMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 3;
				_Command = "FIR";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				try
				{
					String strInput = _Parameter[0];
					Int32 FillCount = Convert.ToInt16(_Parameter[2]);
					String FillString = _Parameter[1];

					// Mirrors FIL but appends on the right, so input "7", fill "0" and count 3
					// give "700".
					if (FillString.Length > 0)
					{
						while (strInput.Length < FillCount)
						{
							strInput = strInput + FillString ;
						}
					}

					strRetVal = strInput;
				}
				catch
				{
					strRetVal = "";
				}
				return strRetVal;
			}
		}

		public class LimitterMacroCommand : BasicMacroCommand
		{
			public LimitterMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 3;
				_Command = "LIM";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				try
				{
					String strInput = _Parameter[0];
					String strDirection = _Parameter[1];
					Int32 LimitCount = Convert.ToInt16(_Parameter[2]);

					// L keeps the first LimitCount characters and R the last, so "ABCDEF" with R
					// and 2 gives "EF". Any other direction returns the input unchanged, and a
					// negative count makes Substring throw, giving an empty string.
					if (strDirection == "L")
					{
						if (strInput.Length>LimitCount)
						{
							strInput = strInput.Substring(0, LimitCount);
						}
					}
					else if (strDirection=="R")
					{
						if (strInput.Length > LimitCount)
						{
							strInput = strInput.Substring(strInput.Length-LimitCount, LimitCount);
						}
					}

					strRetVal = strInput;
				}
				catch
				{
					strRetVal = "";
				}
				return strRetVal;
			}
		}

		public class LengthMacroCommand : BasicMacroCommand
		{
			public LengthMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 1;
				_Command = "LEN";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				try
				{
					String strInput = _Parameter[0];
					strRetVal = strInput.Length.ToString();
				}
				catch
				{
					// Unlike the other commands, a failure here, such as a missing parameter,
					// reports the length "0".
					strRetVal = "0";
				}
				return strRetVal;
			}
		}

		public class SubStringMacroCommand : BasicMacroCommand
		{
			public SubStringMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 3;
				_Command = "SUB";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				
				try
				{
					String strInput = _Parameter[0];
					// Start is zero-based. A start or length running past the end makes Substring
					// throw, so the result is empty rather than truncated.
					Int32 Start = Convert.ToInt32(_Parameter[1]);
					Int32 Length = Convert.ToInt32(_Parameter[2]);

					strRetVal = strInput.Substring(Start, Length);
				}
				catch
				{
					strRetVal = "";
				}

				return strRetVal;
			}
		}

		public class TextToHexStringMacroCommand : BasicMacroCommand
		{
			public TextToHexStringMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 1;
				_Command = "THX";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				String strInput = "";
				try
				{
					strInput = _Parameter[0];
					Byte[] Code = StringUtils.StringToByteArray(strInput);
					strInput = StringUtils.ByteArrayToHexString(Code);
					strRetVal = strInput;
				}
				catch
				{
					strRetVal = "";
				}

				return strRetVal;
			}
		}

		public class IntToHexStringMacroCommand : BasicMacroCommand
		{
			public IntToHexStringMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 1;
				_Command = "IHX";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				String strInput = "";
				try
				{
					// The value is parsed as Int32 and widened to Int64, so BitConverter yields
					// eight bytes. The hex result therefore always covers eight bytes, with
					// negatives in two's complement.
					Int64 Value = Convert.ToInt32(_Parameter[0]);
					Byte[]  Data = BitConverter.GetBytes(Value);
					Byte[] Code = new Byte[Data.Length];
					// Reversing the bytes puts the most significant byte first on a little-endian
					// machine, so 255 becomes 00 00 00 00 00 00 00 FF before hex formatting.
					for (int i = 0; i < Data.Length; i++){

						Code[i] = Data[Data.Length - 1 - i];
					}
					
					strInput = StringUtils.ByteArrayToHexString(Code);
					strRetVal = strInput;
				}
				catch
				{
					strRetVal = "";
				}

				return strRetVal;
			}
		}

		public class HexStringToDezStringMacroCommand : BasicMacroCommand
		{
			public HexStringToDezStringMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 1;
				_Command = "HXI";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				String strInput = "";
				try
				{
					strInput = _Parameter[0];
					Byte[] Data = StringUtils.HexStringToByte(strInput);
					// Eight bytes match what ToInt64 reads. Unused high positions stay zero, so a
					// short input is zero-extended.
					Byte[] Code = new Byte[8];
					// The bytes are reversed into little-endian order: if the hex decodes to 01
					// 02, Code starts 02 01 and the value is 258. With more than eight bytes only
					// the last eight are used, and an eight-byte value with its top bit set comes
					// out negative.
					for (int i=0;(i<Data.Length) && (i< Code.Length); i++)
					{

						Code[i] = Data[Data.Length-1-i];
					}
					
					Int64 Value = BitConverter.ToInt64(Code, 0);
					strInput = Value.ToString("D");
					strRetVal = strInput;
				}
				catch
				{
					strRetVal = "";
				}

				return strRetVal;
			}
		}

		public class HexStringToTextMacroCommand : BasicMacroCommand
		{
			public HexStringToTextMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 1;
				_Command = "HXT";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				String strInput = "";
				try
				{
					strInput = _Parameter[0];
					Byte[] Code = StringUtils.HexStringToByte(strInput);
					strInput = StringUtils.ByteArrayToString(Code);
					strRetVal = strInput;
				}
				catch
				{
					strRetVal = "";
				}

				return strRetVal;
			}
		}

		public class DeleteLeaderMacroCommand : BasicMacroCommand
		{
			public DeleteLeaderMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 2;
				_Command = "LED";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				try
				{
					String strInput = _Parameter[0];
					String strChar = _Parameter[1];

					// Strips repeated leading copies of one character, so "000123" with "0" gives
					// "123". When the string empties, Substring(0,1) throws, so an input made only
					// of that character returns an empty string through the catch. A
					// multi-character strChar never matches and leaves the input unchanged.
					while (strInput.Substring(0,1) == strChar)
					{
						strInput = strInput.Substring(1);
					}

					strRetVal = strInput;
				}
				catch
				{
					strRetVal = "";
				}
				return strRetVal;
			}
		}

		public class ReplaceMacroCommand : BasicMacroCommand
		{
			public ReplaceMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 3;
				_Command = "RPL";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				try
				{
					String strInput = _Parameter[0];
					String strSearch = _Parameter[1];
					String strReplace = _Parameter[2];

					// String.Replace replaces every occurrence. An empty search string makes it
					// throw, which yields an empty result.
					strRetVal = strInput.Replace(strSearch, strReplace);
				}
				catch
				{
					strRetVal = "";
				}
				return strRetVal;
			}
		}

		public class TrimMacroCommand : BasicMacroCommand
		{
			public TrimMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 1;
				_Command = "TRM";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				try
				{
					String strInput = _Parameter[0];

					// Cuts the input at the first NUL, then at the first CR, then at the first LF,
					// so "AB\r\nC" gives "AB" and everything after the first line end is dropped.
					Int32 Pos = strInput.IndexOf("\0");
					if (Pos >= 0)
					{
						strInput = strInput.Substring(0, Pos);
					}
					Pos = strInput.IndexOf("\r");
					if (Pos >= 0)
					{
						strInput = strInput.Substring(0, Pos);
					}
					Pos = strInput.IndexOf("\n");
					if (Pos >= 0)
					{
						strInput = strInput.Substring(0, Pos);
					}
					strRetVal = strInput;
				}
				catch
				{
					strRetVal = "";
				}
				return strRetVal;
			}
		}

		public class ConditionMacroCommand : BasicMacroCommand
		{
			public ConditionMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 5;
				_Command = "CON";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				try
				{
					String strVariable1 = _Parameter[0];
					String Operator = _Parameter[1];
					String strVariable2 = _Parameter[2];
					String strOutputIfTrue = _Parameter[3];
					String strOutputIfFalse = _Parameter[4];

					// The false output is the default, so an operator not handled by the switch
					// returns it.
					strRetVal = strOutputIfFalse;

					switch (Operator)
					{
						// != and == compare the texts ordinally, so "01" and "1" count as
						// different.
						case "!=":
							if (strVariable1!= strVariable2)
							{
								strRetVal = strOutputIfTrue;
							}
							else
							{
								strRetVal = strOutputIfFalse;
							}
							break;
						case "==":
							if (strVariable1 == strVariable2)
							{
								strRetVal = strOutputIfTrue;
							}
							else
							{
								strRetVal = strOutputIfFalse;
							}
							break;
						case ">":
							// A non-numeric operand in > falls back to the false output.
							try
							{
								Int32 Val1 = Convert.ToInt32(strVariable1);
								Int32 Val2 = Convert.ToInt32(strVariable2);
								if (Val1 > Val2)
								{
									strRetVal = strOutputIfTrue;
								}
								else
								{
									strRetVal = strOutputIfFalse;
								}
							}
							catch
							{
								strRetVal = strOutputIfFalse;
							}
							break;
						case "<":
							{
								// This branch has no inner try, so a non-numeric operand reaches
								// the outer catch and the result is an empty string rather than
								// the false output.
								Int32 Val1 = Convert.ToInt32(strVariable1);
								Int32 Val2 = Convert.ToInt32(strVariable2);
								if (Val1 < Val2)
								{
									strRetVal = strOutputIfTrue;
								}
								else
								{
									strRetVal = strOutputIfFalse;
								}
							}
							break;
					}
				}
				catch
				{
					strRetVal = "";
				}
				return strRetVal;
			}
		}

		public class SetVariableMacroCommand : BasicMacroCommand
		{
			public SetVariableMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 2;
				_Command = "SET";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				try
				{
					// SET works only when the parent is a MacroProcessor, whose DataList holds the
					// variables. It returns an empty string in every case.
					if (_Parent == null) return strRetVal;
					if (!(_Parent is MacroProcessor)) return strRetVal;

					String strVariableName = _Parameter[0];
					String strVariableValue = _Parameter[1];

					StringEntry Var = null;

					if ((_Parent as MacroProcessor).DataList == null)
					{
						(_Parent as MacroProcessor).DataList = new List<BasicTypeEntry>();
					}
					else
					{
						// The first entry with a matching name is reused. If that entry is not a
						// StringEntry, the cast throws and no value is stored.
						foreach (BasicTypeEntry Entry in (_Parent as MacroProcessor).DataList)
						{
							if (Entry.Name == strVariableName)
							{
								Var = (StringEntry)Entry;
								break;
							}
						}
					}

					// A name that is not found, including when DataList was just created, gets a
					// new StringEntry.
					if (Var == null)
					{
						Var = new StringEntry(strVariableName);
						(_Parent as MacroProcessor).DataList.Add(Var);
					}
					Var.Value = strVariableValue;

				}
				catch
				{
					strRetVal = "";
				}
				return strRetVal;
			}
		}

		public class AvancePayQrMacroCommand : BasicMacroCommand
		{
			public AvancePayQrMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 4;
				_Command = "APQ";
				_MacroHandler = null;
			}

			/// <summary>
			/// Parses Data as a decimal Int32 and renders it in binary at exactly Len bits, adding
			/// leading zeros or dropping leading bits: "5" with 4 gives "0101", and "18" with 4
			/// gives "0010".
			/// </summary>
			private String String2BinaryString(String Data, Int32 Len)
			{
				String strRetVal = Convert.ToString(Convert.ToInt32(Data), 2);

				while (strRetVal.Length<Len)
				{
					strRetVal = "0" + strRetVal;
				}

				while (strRetVal.Length > Len)
				{
					strRetVal = strRetVal.Substring(1);
				}

				return strRetVal;
			}

			/// <summary>
			/// Applies the same fixed-width rendering to a UInt16 and is used for the 16-bit CRC.
			/// </summary>
			private String UShort2BinaryString(UInt16 Data, Int32 Len)
			{
				String strRetVal = Convert.ToString(Data, 2);
				while (strRetVal.Length < Len)
				{
					strRetVal = "0" + strRetVal;
				}

				while (strRetVal.Length > Len)
				{
					strRetVal = strRetVal.Substring(1);
				}

				return strRetVal;
			}

			/// <summary>
			/// Takes Data as a ready bit string: short input is padded with zeros on the right,
			/// while long input loses bits from the left.
			/// </summary>
			private String BinaryString2BinaryString(String Data, Int32 Len)
			{
				String strRetVal = Data;

				while (strRetVal.Length<Len)
				{
					strRetVal = strRetVal + "0";
				}

				while (strRetVal.Length > Len)
				{
					strRetVal = strRetVal.Substring(1);
				}

				return strRetVal;
			}

			/// <summary>
			/// Builds a 256-entry table for polynomial 0x1021, processing bits most significant
			/// first, then folds in each byte starting from 0x6363. The table is rebuilt on every
			/// call.
			/// </summary>
			private UInt16 Crc16Ccitt(Byte[] bytes)
			{
				UInt16[] table = new UInt16[256];

				UInt16 initialValue = 0x6363;

				UInt16 temp, a;
				UInt16 crc = initialValue;
				for (int i = 0; i < table.Length; ++i)
				{
					temp = 0;
					a = (UInt16)(i << 8);
					for (int j = 0; j < 8; ++j)
					{
						if (((temp ^ a) & 0x8000) != 0)
						{
							temp = (UInt16)((temp << 1) ^ 0x1021);
						}
						else
						{
							temp <<= 1;
						}
						a <<= 1;
					}
					table[i] = temp;
				}
				for (int i = 0; i < bytes.Length; ++i)
				{
					// The top CRC byte XORed with the input byte picks the table entry, which is
					// XORed into the CRC shifted left by eight. The cast keeps 16 bits.
					crc = (UInt16)((crc << 8) ^ table[((crc >> 8) ^ (0xff & bytes[i]))]);
				}

				return crc;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				try
				{
					String Data = "";
					// The payload holds three decimal fields of 18, 15 and 24 bits, a fixed 8-bit
					// field and a 63-bit bit string, 128 bits in all.
					Data += String2BinaryString(_Parameter[0], 18);
					Data += String2BinaryString(_Parameter[1], 15);
					Data += String2BinaryString(_Parameter[2], 24);
					Data += "00001000";
					Data += BinaryString2BinaryString(_Parameter[3], 63);

					// The CRC is computed over the payload followed by sixteen zero bits. Data2
					// then puts the computed CRC in that position.
					String Crc1 = "0000000000000000";

					// Pads the total to a multiple of 24 bits. With 128 payload bits plus 16 CRC
					// bits the total is 144, which is 6 × 24, so FillCount is 0 and 18 bytes go
					// into the CRC.
					Int32 FillCount = (Data.Length + Crc1.Length) % 24 == 0 ? 0 : 24 - (Data.Length + Crc1.Length) % 24;
					String Fill = "";

					if (FillCount > 0)
					{
						for (int i = 0; i < FillCount; i++)
						{
							Fill += "0";
						}
					}

					Byte[] Bytes = new Byte[(Data.Length + Crc1.Length + Fill.Length) / 8];
					for (int i = 0; i < Bytes.Length; i++)
					{
						Bytes[i] = Convert.ToByte((Data + Crc1 + Fill).Substring(i * 8, 8), 2);
					}
					UInt16 Crc = Crc16Ccitt(Bytes);
					String Data2 = Data + UShort2BinaryString(Crc, 16) + Fill;

					// The 144 bits encode to 24 characters of six bits each.
					String Encoded = Encode(Data2);
					strRetVal = "https://apay.ch/?a=" + Encoded;

				}
				catch
				{
					strRetVal = "";
				}
				return strRetVal;
			}

			/// <summary>
			/// Maps each 6-bit group to 0-9, A-Z, a-z, '.' or '-', so 000000 gives '0', 001011
			/// gives 'B' and 111111 gives '-'. Trailing bits short of a full group of six are
			/// ignored.
			/// </summary>
			private String Encode(String binData)
			{
				String returnValue = "";
				for (int i = 0; i < (binData.Length / 6); i++)
				{
					Byte dataInt = Convert.ToByte(binData.Substring(i * 6, 6), 2);
					if (dataInt >= 0 && dataInt <= 9)
					{
						returnValue += (Char)(48 + dataInt); // +48
					}
					else if (dataInt >= 10 && dataInt <= 35)
					{
						returnValue += (Char)(65 + dataInt - 10); // +65-10
					}
					else if (dataInt >= 36 && dataInt <= 61)
					{
						returnValue += (Char)(97 + dataInt - 36); // +97-36
					}
					else if (dataInt == 62)
					{
						returnValue += (Char)'.'; // .
					}
					else if (dataInt == 63)
					{
						returnValue += (Char)'-'; // -
					}
				}
				return returnValue;
			}
		}


		public class XorChecksumMacroCommand : BasicMacroCommand
		{
			public XorChecksumMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 1;
				_Command = "XCK";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				String strInput = "";
				try
				{
					strInput = _Parameter[0];
					Byte[] Data = StringUtils.HexStringToByte(strInput);
					// XORs all decoded bytes into a single byte, so 01 02 03 gives 00. An empty
					// input also yields 00.
					Byte[] Code = new Byte[1];
					foreach(Byte B in Data)
					{
						Code[0] = (Byte)(Code[0] ^ B);
					}

					strRetVal = StringUtils.ByteArrayToHexString(Code);
				}
				catch
				{
					strRetVal = "";
				}

				return strRetVal;
			}
		}

		public class LegicTWN4ChecksumMacroCommand : BasicMacroCommand
		{
			public LegicTWN4ChecksumMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 1;
				_Command = "LT4";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				String strInput = "";
				try
				{
					strInput = _Parameter[0];

					// The checksum text comes entirely from
					// RFID.LegicCommons.Legic_Command_CRC_Str, and any exception there yields an
					// empty string.
					strRetVal = RFID.LegicCommons.Legic_Command_CRC_Str(strInput);
				}
				catch
				{
					strRetVal = "";
				}

				return strRetVal;
			}
		}

		public class JumpMacroCommand : BasicMacroCommand
		{
			public JumpMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 1;
				_Command = "JMP";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				try
				{
					String strLable = _Parameter[0];
					// Does not jump itself; it only returns the label prefixed with GT:, for
					// example "GT:END".
					strRetVal = "GT:"+ strLable;
				}
				catch
				{
					strRetVal = "";
				}
				return strRetVal;
			}
		}

		public class SleepMacroCommand : BasicMacroCommand
		{
			public SleepMacroCommand()
			{
				this.Initialize();
				_ParameterCount = 1;
				_Command = "SLP";
				_MacroHandler = null;
			}

			protected override String ExecuteCommand()
			{
				String strRetVal = "";
				try
				{
					// The delay is in milliseconds and limited to Int16, so at most 32767. A value
					// of -1 blocks the thread indefinitely, and other negative values make Sleep
					// throw and are caught. The result is always empty.
					Int16 Time = Convert.ToInt16(_Parameter[0]);

					System.Threading.Thread.Sleep(Time);
				}
				catch
				{
					strRetVal = "";
				}
				return strRetVal;
			}
		}
	}
}
