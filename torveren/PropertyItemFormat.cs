/*
 * Turns GDI+ PropertyItem image metadata into display text. FormatValue reads the item's tag type
 * code and hands it to one helper per type, which decodes the first Len bytes of Value. Byte and
 * undefined data become hyphenated hex pairs and ASCII data becomes text. Integers become
 * space-separated decimals, and rational pairs become decimal numbers. getPropertyNameByID is a
 * separate later step: given a tag id and the text FormatValue produced, it sets a readable tag
 * name and, for some coded tags, swaps the value text for a description, so it must run after
 * formatting and depends on that exact text. The class holds only constants, so no state carries
 * over between calls.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace torveren
{
	/// <summary>
	/// PropertyItemFormat
	/// We are here by adding convenience methods for the PropertyItem class, in the event that
	/// you would wish to display a property’s value as a string. For each property tag type, 
	/// a method is provided to convert the raw PropertyItem data to an appropriate string 
	/// representation.
	/// </summary>
	public class PropertyItemFormat
	{
		/// <summary>
		/// DOUBLETYPE_FORMAT:
		/// Specify the double type format to output  
		/// </summary>
		private const string DOUBLETYPE_FORMAT = "0.0####";

		/// <summary>
		/// BYTEJUMP_SHORT  BYTEJUMP_LONG BYTEJUMP_RATIONAL
		/// </summary>
		private const int BYTEJUMP_SHORT = 2;
		/// <summary>
		/// These are the byte widths of one value of each numeric tag type, and the loops in the
		/// helpers move their read offset forward by them. Len should be a whole multiple of the
		/// width so that the last value read lies inside Value. A rational takes 8 bytes, a 4-byte
		/// numerator followed by a 4-byte denominator, so a Len of 24 holds three rationals.
		/// </summary>
		private const int BYTEJUMP_LONG = 4;
		private const int BYTEJUMP_RATIONAL = 8;
		private const int BYTEJUMP_SLONG = 4;
		private const int BYTEJUMP_SRATIONAL = 8;

		/// <summary>
		/// Property Tag Data types:
		/// The following constants will be used to determine the byte size of each tag type.
		/// </summary>
		private const int PropertyTagTypeByte		= 1;
		/// <summary>
		/// These are tag type codes as stored in PropertyItem.Type, and they are the labels
		/// FormatValue's switch matches on. A code not in this list, such as 6 or 8, reaches the
		/// default branch and produces an empty string.
		/// </summary>
		private const int PropertyTagTypeASCII		= 2;
		private const int PropertyTagTypeShort		= 3;
		private const int PropertyTagTypeLong		= 4;
		private const int PropertyTagTypeRational	= 5;
		private const int PropertyTagTypeUndefined	= 7;
		private const int PropertyTagTypeSLong		= 9;
		private const int PropertyTagTypeSRational  = 10;
	
		/// <summary>
		/// This format method will determine the tag’s type, calling one of its private methods 
		/// in turn to return a string representation of the raw PropertyItem data.
		/// </summary>
		/// <param name="propItem"></param>
		/// <returns></returns>
		public string FormatValue(PropertyItem propItem)
		{			
			// A null item gives an empty string rather than an exception, which is the same result
			// as an unrecognised type. A caller can't tell the two cases apart from the returned
			// text alone.
			if ( propItem == null )
				return string.Empty;

			// The instruction is fixed at NO_OP, so each helper called below takes its default
			// branch. That means hex pairs for byte and undefined data, and decimals rather than
			// fractions for the two rational types. Changing this value is the only way this
			// method reaches the BASE64, ALLCHAR or FRACTION branches.
			FormatInstr formatInstr = FormatInstr.NO_OP;		

			string text;
			switch (propItem.Type)
			{ 
				case PropertyTagTypeByte:  
                    text = FormatTagByte (propItem, formatInstr);  
                    break; 
				case PropertyTagTypeASCII:   
                    text = FormatTagAscii (propItem, formatInstr);   
                    break;  
				case PropertyTagTypeShort:   
                    text = FormatTagShort (propItem, formatInstr);   
                    break;  
				case PropertyTagTypeLong:
					text = FormatTagLong (propItem, formatInstr);  
					break;  
				case PropertyTagTypeRational: 
					text = FormatTagRational (propItem, formatInstr);  
					break;  
				case PropertyTagTypeUndefined:    
					text = FormatTagUndefined(propItem, formatInstr); 
					break;  
				case PropertyTagTypeSLong: 
					text = FormatTagSLong (propItem, formatInstr);  
					break;  
				case PropertyTagTypeSRational: 
					text = FormatTagSRational (propItem, formatInstr); 
					break;  
				default:   
                    // The empty string from an unhandled type is still a value. If it is later
                    // passed to getPropertyNameByID for a tag that maps unknown text to
                    // "reserved", such as Orientation, it comes back as "reserved".
                    text = ""; 
                    break; 
			}

			return text;
		}
		
		/// <summary>
		/// When the type is PropertyTagTypeByte, we make a convenience method FormatTagByte to return the tag 
		/// as a string: Base64 encoded, or as hexadecimal pairs of the raw bytes.
		/// </summary>
		/// <param name="propItem"></param>
		/// <returns></returns>
		private static string FormatTagByte (PropertyItem propItem, FormatInstr formatInstr) 
		{
			/// Base64 encode the raw bytes in value.
			string text;
			// The BASE64 branch encodes the whole Value array, while the hex branch below limits
			// itself to the first Len bytes.
			if (formatInstr == FormatInstr.BASE64) 
			{
				text = Convert.ToBase64String(propItem.Value);
			} 
			else 
			{
				// BitConverter.ToString writes each byte as two uppercase hex digits joined by
				// hyphens. Bytes 2, 0, 0, 0 give "02-00-00-00", and a single 0 byte gives "00".
				// getPropertyNameByID compares against exactly this form for GPSVersionID,
				// GPSAltitudeRef and PixelUnit. A Len of 0 gives an empty string.
				text = BitConverter.ToString (propItem.Value, 0, propItem.Len);			
			}
			return text;
		}

		/// <summary>
		/// When the type is PropertyTagTypeAscii, the tag is simple to interpret because it is already of 
		/// string type. In this case we just return it as is.
		/// </summary>
		/// <param name="propItem"></param>
		/// <returns></returns>
		private static string FormatTagAscii(PropertyItem propItem, FormatInstr formatInstr) 
		{
			string text;

			// The count Len - 1 leaves out the final byte, the null that ends an ASCII tag, so Len
			// must be at least 1. A one-letter reference stored as N plus null comes out as "N",
			// which is the form the reference tests in getPropertyNameByID match. ASCIIEncoding
			// turns any byte above 0x7F into '?', so non-ASCII text does not come through as
			// stored.
			ASCIIEncoding encoding = new ASCIIEncoding();
			/// Returns a Unicode string corresponding to the input ANSI string.
			text = encoding.GetString (propItem.Value, 0, propItem.Len - 1);
			return text;
		}

		/// <summary>
		/// FormatTagShort is a convenience method that converts a propItem that is PropertyTagTypeShort – 
		/// as a string representation – and returns it. BYTEJUMP_SHORT is equal to 2 because there are 
		/// 2 bytes per short value.
		/// </summary>
		/// <param name="propItem"></param>
		/// <returns></returns>
		private static string FormatTagShort(PropertyItem propItem, FormatInstr formatInstr) 
		{
			string text = "";
			// Values are read two bytes at a time in the byte order of the machine, which
			// BitConverter uses. On a little-endian machine the bytes 01 00 02 00 with Len 4 read
			// as 1 and then 2, giving "1 2".
			for (int i=0; i < propItem.Len; i=i+BYTEJUMP_SHORT)
			{
				ushort item = BitConverter.ToUInt16 (propItem.Value, i);
				text = text + item.ToString();				
				// A space is added only when another value follows, so the text has no trailing
				// space. A single-value tag gives just the number, such as "1" for Orientation,
				// which is the exact form getPropertyNameByID compares against. A two-value tag
				// gives "1 2", which none of those tests match.
				if (i + BYTEJUMP_SHORT < propItem.Len) 
				{
					text = text + " ";
				}
			}
			return text;
		}

		/// <summary>
		/// FormatTagLong is a convenience method that converts an unsigned integer propItem of type 
		/// PropertyTagTypeLong – as a string representation – and returns it. BYTEJUMP_LONG is equal 
		/// to 4 because there are 4 bytes per long value.
		/// </summary>
		/// <param name="propItem"></param>
		/// <returns></returns>
		private static string FormatTagLong(PropertyItem propItem, FormatInstr formatInstr) 
		{
			string text = "";
			// This follows the same pattern as FormatTagShort but reads four-byte unsigned values.
			// On a little-endian machine the bytes 00 01 00 00 read as 256, and the separator rule
			// again leaves no trailing space.
			for (int i=0; i < propItem.Len; i=i+BYTEJUMP_LONG)
			{
				uint item = BitConverter.ToUInt32 (propItem.Value, i);
				text = text + item.ToString();				
				if (i + BYTEJUMP_LONG < propItem.Len) 
				{
					text = text + " ";
				}
			}
			return text;

		}

		/// <summary>
		/// FormatTagRational is a convenience method that converts an rational propItem of type 
		/// PropertyTagTypeRational – as a string representation – and returns it. BYTEJUMP_RATIONAL 
		/// is equal to 8 because a rational number is actually 2 32-bit unsigned integers.
		/// </summary>
		/// <param name="propItem"></param>
		/// <returns></returns>
		private static string FormatTagRational(PropertyItem propItem, FormatInstr formatInstr) 
		{
			string text = "";
			// Each step reads one rational from eight bytes. With Len 16 the loop runs for i = 0
			// and i = 8, producing two numbers separated by one space.
			for (int i=0; i < propItem.Len; i=i+BYTEJUMP_RATIONAL)
			{
				// The numerator sits at offset i and the denominator at i + 4, both unsigned
				// 32-bit in machine byte order. Both reads must fall inside Value for each step of
				// the loop.
				uint n = BitConverter.ToUInt32 (propItem.Value, i);
				uint d = BitConverter.ToUInt32 (propItem.Value, i+4);
				if (formatInstr == FormatInstr.FRACTION) 
				{
					// This branch runs only when the caller passes FRACTION. The text appended is
					// whatever UFraction.ToString returns for the numerator and denominator pair.
					UFraction f = new UFraction (n,d);
					text = text + f.ToString();
				} 
				else 
				{
					double v;
					// A zero denominator is turned into 0.0 instead of letting the division yield
					// infinity or NaN. A stored pair of 5 and 0 therefore prints as "0.0", the
					// same as a true zero such as 0/1.
					if (d == 0)
						v = 0.0;
					else
						v = (double) n / (double) d;
					// The format "0.0####" forces at least one decimal place and allows up to
					// five. So 72/1 prints "72.0", 1/8 prints "0.125" and 1/3 prints "0.33333".
					// The decimal separator follows the current culture, so the text can differ
					// between machines.
					text = text + v.ToString(DOUBLETYPE_FORMAT);
				}
				// Values are separated by single spaces with none after the last. A three-rational
				// tag such as 35/1, 41/1, 25/2 gives "35.0 41.0 12.5".
				if (i + BYTEJUMP_RATIONAL < propItem.Len) 
				{
					text = text + " ";
				}
			}
			return text;

		}

		/// <summary>
		/// FormatTagUndefined is a convenience method that converts a byte propItem of type 
		/// PropertyTagTypeUndefined – as a string representation – and returns it.
		/// </summary>
		/// <param name="propItem"></param>
		/// <returns></returns>
		private static string FormatTagUndefined(PropertyItem propItem, FormatInstr formatInstr) 
		{
			string text;
			// ALLCHAR decodes all Len bytes as ASCII and keeps any trailing null. This differs
			// from FormatTagAscii, which drops the last byte, so a string test against this text
			// would also have to include that null.
			if (formatInstr == FormatInstr.ALLCHAR) 
			{
				ASCIIEncoding encoding = new ASCIIEncoding();
				text = encoding.GetString(propItem.Value, 0, propItem.Len);	
			} 
			else 
			{
				// The default gives the same hyphenated hex pairs as FormatTagByte. Two bytes 1
				// and 2 become "01-02", and a one-byte 0 becomes "00", the form matched for
				// PixelUnit.
				text = BitConverter.ToString (propItem.Value, 0, propItem.Len);
			}
			return text;
		}

		/// <summary>
		/// This method converts the propItem of PropertyTagTypeSLong into its decimal form, 
		/// as string representation.
		/// </summary>
		/// <param name="propItem"></param>
		/// <returns></returns>
		private static string FormatTagSLong(PropertyItem propItem, FormatInstr formatInstr) 
		{
			string text = "";
			// This steps by BYTEJUMP_LONG, the same width as BYTEJUMP_SLONG. Reading with ToInt32
			// keeps the sign, so the bytes FF FF FF FF give "-1" here, whereas FormatTagLong gives
			// "4294967295" for the same bytes.
			for (int i=0; i < propItem.Len; i=i+BYTEJUMP_LONG)
			{
				int item = BitConverter.ToInt32 (propItem.Value, i);
				text = text + item.ToString();				
				if (i + BYTEJUMP_LONG < propItem.Len) 
				{
					text = text + " ";
				}
			}
			return text;
		}


		/// <summary>
		/// This method converts the propItem of PropertyTagTypeSRational into a fraction or a 
		/// double value, and returns it back as a string.
		/// </summary>
		/// <param name="propItem"></param>
		/// <returns></returns>
		private static string FormatTagSRational(PropertyItem propItem, FormatInstr formatInstr) 
		{
			string text = "";
			for (int i=0; i < propItem.Len; i=i+BYTEJUMP_SRATIONAL)
			{
				// Both parts are signed, so the sign can sit in either one and the division
				// carries it through. A pair of -1 and 3 prints "-0.33333", and 1 and -2 prints
				// "-0.5".
				int n = BitConverter.ToInt32 (propItem.Value, i);
				int d = BitConverter.ToInt32 (propItem.Value, i+4);
				if (formatInstr == FormatInstr.FRACTION) 
				{
					Fraction f = new Fraction (n,d);
					text = text + f.ToString();
				} 
				else 
				{
					double v;
					// As in FormatTagRational, a zero denominator prints "0.0" whatever the
					// numerator, so -7/0 gives "0.0".
					if (d == 0)
						v = 0.0;
					else
						v = (double) n / (double) d;
					text = text + v.ToString(DOUBLETYPE_FORMAT);
				}
				
				if (i + BYTEJUMP_SRATIONAL < propItem.Len) 
				{
					text = text + " ";
				}
			}
			return text;
		}

		/// <summary>
		/// Looks up a display name for a tag id and, for some coded tags, rewrites strValue from
		/// the text FormatValue made into a description. It returns true for every listed id,
		/// including those that only set the name, and false for any other id. Value tests are
		/// exact, case-sensitive whole-string comparisons. They only match single-value tags in the
		/// exact text the Format helpers produce, so a hex pair, a bare number or a single letter.
		/// </summary>
		public bool getPropertyNameByID (int propID, ref string strName, ref string strValue)
		{
			// The result starts as true, and only the default branch at the end sets it to false.
			bool bFormatted=true;

			switch(propID)
			{
					// GPS Attribute Information
				case 0x0000:
					strName = "GPSVersionID";
					// The match is on the exact formatted string, so strValue must already hold
					// the output of the matching Format method, hex pairs for this byte tag. Any
					// other text becomes "reserved".
					if (strValue == "02-00-00-00") 
					{
						strValue = "Version 2.0.0.0";
					} 
					else 
					{
						strValue = "reserved";
					}
					break;
				case 0x0001:
					strName = "GPSLatitudeRef";
					// Only an exact single capital letter matches, which FormatTagAscii yields by
					// dropping the trailing null. A lowercase letter, extra characters or an empty
					// string all become "reserved".
					if (strValue == "N") 
					{
						strValue = "North latitude";
					} 
					else if (strValue == "S") 
					{
						strValue = "South latitude";
					} 
					else 
					{
						strValue = "reserved";
					}
					break;
				case 0x0002:			
					// Name-only cases leave strValue exactly as passed. A coordinate formatted by
					// FormatTagRational, such as "35.0 41.0 12.5", comes back unchanged.
					strName = "GPSLatitude";
					break;
				case 0x0003:			
					strName = "GPSLongitudeRef";
					if (strValue == "E") 
					{
						strValue = "East longitude";
					} 
					else if (strValue == "W") 
					{
						strValue = "West longitude";
					} 
					else 
					{
						strValue = "reserved";
					}
					break;
				case 0x0004:			
					strName = "GPSLongitude";
					break;
				case 0x0005:			
					strName = "GPSAltitudeRef";
					// Only 0, formatted as the hex pair "00", is named. Every other altitude
					// reference, including 1, is reported as "reserved".
					if (strValue == "00") 
					{
						strValue = "Sea level";
					} 
					else 
					{
						strValue = "reserved";
					}
					break;
				case 0x0006:			
					strName = "GPSAltitude";
					break;
				case 0x0007:			
					strName = "GPSTimeStamp";
					break;
				case 0x0008:			
					strName = "GpsSatellites";
					break;
				case 0x0009:			
					strName = "GpsStatus";
					// Only "A" and "V" are translated, and anything else becomes "reserved". The
					// descriptions are fixed strings returned as written.
					if (strValue == "A") 
					{
						strValue = "Measurement in progress";
					} 
					else if (strValue == "V") 
					{
						strValue = "Measurement Interoperability";
					} 
					else 
					{
						strValue = "reserved";
					}
					break;
				case 0x000A:			
					strName = "GpsMeasureMode";
					break;
				case 0x000B:			
					strName = "GpsDop";
					break;
				case 0x000C:			
					strName = "GPSSpeedRef";
					break;
				case 0x000D:			
					strName = "GPSSpeed";
					break;
				case 0x000E:			
					strName = "GPSTrackRef";
					// GPSTrackRef, GPSImgDirRef and GPSDestBearRef share this T and M mapping.
					// Other letters become "reserved".
					if (strValue == "T") 
					{
						strValue = "True direction";
					} 
					else if (strValue == "M") 
					{
						strValue = "Magnetic direction";
					} 
					else 
					{
						strValue = "reserved";
					}
					break;
				case 0x000F:			
					strName = "GPSTrack";
					break;
				case 0x0010:			
					strName = "GPSImgDirRef";
					if (strValue == "T") 
					{
						strValue = "True direction";
					} 
					else if (strValue == "M") 
					{
						strValue = "Magnetic direction";
					} 
					else 
					{
						strValue = "reserved";
					}
					break;
				case 0x0011:			
					strName = "GPSImgDir";
					break;
				case 0x0012:			
					strName = "GPSMapDatum";
					break;
				case 0x0013:			
					strName = "GPSDestLatRef";
					if (strValue == "N") 
					{
						strValue = "North latitude";
					} 
					else if (strValue == "S") 
					{
						strValue = "South latitude";
					} 
					else 
					{
						strValue = "reserved";
					}
					break;
				case 0x0014:			
					strName = "GPSDestLat";
					break;
				case 0x0015:			
					strName = "GPSDestLongRef";
					if (strValue == "E") 
					{
						strValue = "East longitude";
					} 
					else if (strValue == "W") 
					{
						strValue = "West longitude";
					} 
					else 
					{
						strValue = "reserved";
					}
					break;
				case 0x0016:			
					strName = "GPSDestLong";
					break;
				case 0x0017:			
					strName = "GPSDestBearRef";
					if (strValue == "T") 
					{
						strValue = "True direction";
					} 
					else if (strValue == "M") 
					{
						strValue = "Magnetic direction";
					} 
					else 
					{
						strValue = "reserved";
					}
					break;
				case 0x0018:			
					strName = "GPSDestBear";
					break;
				case 0x0019:			
					strName = "GPSDestDistRef";
					// The same letter means different things depending on the id. In
					// GPSDestDistRef "M" becomes "Miles" and "N" becomes "Knots", while in the
					// track and bearing references "M" means "Magnetic direction" and in the
					// latitude references "N" means "North latitude".
					if (strValue == "K") 
					{
						strValue = "Kilometers";
					} 
					else if (strValue == "M") 
					{
						strValue = "Miles";
					} 
					else if (strValue == "N") 
					{
						strValue = "Knots";
					} 
					else 
					{
						strValue = "reserved";
					}
					break;
				case 0x001A:			
					strName = "GPSDestDist";
					break;

					// Image Data Structure
				case 0x00FE:
					// Most image-structure ids from here on only set strName. Their values,
					// whether numbers, rational decimals or hex, pass through as formatted.
					strName = "NewSubfileType";
					break;
				case 0x00FF:
					strName = "SubfileType";
					break;
				case 0x0100:
					strName = "ImageWidth";
					break;
				case 0x0101:
					strName = "ImageHeight";
					break;
				case 0x0102:
					strName = "BitsPerSample";
					break;
				case 0x0103:
					strName = "Compression";
					break;
				case 0x0106:
					strName = "PhotometricInterp";
					break;
				case 0x0107:			
					strName = "ThreshHolding";
					break;
				case 0x0108:			
					strName = "CellWidth";
					break;
				case 0x0109:			
					strName = "CellHeight";
					break;
				case 0x010A:			
					strName = "FillOrder";
					break;
				case 0x010D:			
					strName = "DocumentName";
					break;
				case 0x010E:			
					strName = "ImageDescription";
					break;
				case 0x010F:			
					strName = "EquipMake";
					break;
				case 0x0110:			
					strName = "EquipModel";
					break;
				case 0x0111:			
					strName = "StripOffsets";
					break;
				case 0x0112:			
					strName = "Orientation";
					// Codes "1" to "8" map to corner pairs, and any other text, including "" from
					// an unhandled type or a two-value list, becomes "reserved". The thumbnail
					// Orientation id 0x5029 sets only the name and keeps the bare number.
					if (strValue == "1") 
					{
						strValue = "top left";
					} 
					else if (strValue == "2") 
					{
						strValue = "top right";
					} 
					else if (strValue == "3") 
					{
						strValue = "bottom right";
					} 
					else if (strValue == "4") 
					{
						strValue = "bottom left";
					} 
					else if (strValue == "5") 
					{
						strValue = "left top";
					} 
					else if (strValue == "6") 
					{
						strValue = "right top";
					} 
					else if (strValue == "7") 
					{
						strValue = "right bottom";
					} 
					else if (strValue == "8") 
					{
						strValue = "left bottom";
					} 
					else 
					{
						strValue = "reserved";
					}
					break;
				case 0x0115:			
					strName = "SamplesPerPixel";
					break;
				case 0x0116:			
					strName = "RowsPerStrip";
					break;
				case 0x0117:			
					strName = "StripBytesCount";
					break;
				case 0x0118:			
					strName = "MinSampleValue";
					break;
				case 0x0119:			
					strName = "MaxSampleValue";
					break;
				case 0x011A:
					strName = "XResolution";
					break;
				case 0x011B:
					strName = "YResolution";
					break;
				case 0x011C:
					strName = "PlanarConfig";       // Data order
					break;
				case 0x011D:			
					strName = "PageName";
					break;
				case 0x011E:			
					strName = "XPosition";
					break;
				case 0x011F:			
					strName = "YPosition";
					break;
				case 0x0120:			
					strName = "FreeOffset";
					break;
				case 0x0121:			
					strName = "FreeByteCounts";
					break;
				case 0x0122:			
					strName = "GrayResponseUnit";
					break;
				case 0x0123:			
					strName = "GrayResponseCurve";
					break;
				case 0x0124:			
					strName = "T4Option";
					break;
				case 0x0125:			
					strName = "T6Option";
					break;
				case 0x0128:
					strName = "ResolutionUnit";
					// Codes other than 2 and 3 are replaced with "reserved", unlike several tags
					// below that keep unknown codes as they stand.
					if (strValue == "2") 
					{
						strValue = "inches";
					} 
					else if (strValue == "3") 
					{
						strValue = "centimeters";
					} 
					else 
					{
						strValue = "reserved";
					}
					break;
				case 0x0129:			
					strName = "PageNumber";
					break;
				case 0x012D:			
					strName = "TransferFunction";
					break;
				case 0x0131:			
					strName = "SoftwareUsed";
					break;
				case 0x0132:			
					strName = "DateTime";
					break;
				case 0x013B:			
					strName = "Artist";
					break;
				case 0x013C:			
					strName = "HostComputer";
					break;
				case 0x013D:			
					strName = "Predictor";
					break;
				case 0x013E:			
					strName = "WhitePoint";
					break;
				case 0x013F:			
					strName = "PrimaryChromaticities";
					break;
				case 0x0140:			
					strName = "ColorMap";
					break;
				case 0x0141:			
					strName = "HalftoneHints";
					break;
				case 0x0142:			
					strName = "TileWidth";
					break;
				case 0x0143:			
					strName = "TileLength";
					break;
				case 0x0144:			
					strName = "TileOffset";
					break;
				case 0x0145:			
					strName = "TileByteCounts";
					break;
				case 0x014C:			
					strName = "InkSet";
					break;
				case 0x014D:			
					strName = "InkNames";
					break;
				case 0x014E:			
					strName = "NumberOfInks";
					break;
				case 0x0150:			
					strName = "DotRange";
					break;
				case 0x0151:			
					strName = "TargetPrinter";
					break;
				case 0x0152:			
					strName = "ExtraSamples";
					break;
				case 0x0153:			
					strName = "SampleFormat";
					break;
				case 0x0154:			
					strName = "SMinSampleValue";
					break;
				case 0x0155:			
					strName = "SMaxSampleValue";
					break;
				case 0x0156:			
					strName = "TransferRange";
					break;
				case 0x0200:			
					strName = "Proc";
					break;
				case 0x0201:			
					strName = "InterFormat";
					break;
				case 0x0202:			
					strName = "InterLength";
					break;
				case 0x0203:			
					strName = "RestartInterval";
					break;
				case 0x0205:			
					strName = "LosslessPredictors";
					break;
				case 0x0206:			
					strName = "PointTransforms";
					break;
				case 0x0207:			
					strName = "QTables";
					break;
				case 0x0208:			
					strName = "DCTables";
					break;
				case 0x0209:			
					strName = "ACTables";
					break;
				case 0x0211:			
					strName = "YCbCrCoefficients";
					break;
				case 0x0212:			
					strName = "YCbCrSubsampling";
					break;
				case 0x0213:			
					strName = "YCbCrPositioning";
					break;
				case 0x0214:			
					strName = "REFBlackWhite";
					break;

					// Other tags
				case 0x0301:			
					strName = "Gamma";
					break;
				case 0x0302:			
					strName = "ICCProfileDescriptor";
					break;
				case 0x0303:			
					strName = "SRGBRenderingIntent";
					// This case has no else branch. A code outside 0 to 3 keeps its numeric text,
					// and the method still returns true.
					if (strValue == "0") 
					{
						strValue = "perceptual";
					} 
					else if (strValue == "1") 
					{
						strValue = "relative colorimetric";
					} 
					else if (strValue == "2") 
					{
						strValue = "saturation";
					} 
					else if (strValue == "3") 
					{
						strValue = "absolute colorimetric";
					}
					break;
				case 0x0320:			
					strName = "ImageTitle";
					break;
				case 0x5001:			
					strName = "ResolutionXUnit";
					// ResolutionXUnit, ResolutionYUnit and the two length-unit tags after them
					// also have no else branch. An unmatched code, such as "3" here, keeps its
					// number instead of becoming "reserved".
					if (strValue == "1") 
					{
						strValue = "pixels per inch";
					} 
					else if (strValue == "2") 
					{
						strValue = "pixels per centimeter";
					}
					break;
				case 0x5002:			
					strName = "ResolutionYUnit";
					if (strValue == "1") 
					{
						strValue = "pixels per inch";
					} 
					else if (strValue == "2") 
					{
						strValue = "pixels per centimeter";
					}
					break;
				case 0x5003:			
					strName = "ResolutionXLengthUnit";
					if (strValue == "1") 
					{
						strValue = "inches";
					} 
					else if (strValue == "2") 
					{
						strValue = "centimeters";
					} 
					else if (strValue == "3") 
					{
						strValue = "points";
					} 
					else if (strValue == "4") 
					{
						strValue = "picas";
					} 
					else if (strValue == "5") 
					{
						strValue = "columns";
					}
					break;
				case 0x5004:			
					strName = "ResolutionYLengthUnit";
					if (strValue == "1") 
					{
						strValue = "inches";
					} 
					else if (strValue == "2") 
					{
						strValue = "centimeters";
					} 
					else if (strValue == "3") 
					{
						strValue = "points";
					} 
					else if (strValue == "4") 
					{
						strValue = "picas";
					} 
					else if (strValue == "5") 
					{
						strValue = "columns";
					}
					break;
				case 0x5005:			
					strName = "PrintFlags";
					break;
				case 0x5006:			
					strName = "PrintFlagsVersion";
					break;
				case 0x5007:			
					strName = "PrintFlagsCrop";
					break;
				case 0x5008:			
					strName = "PrintFlagsBleedWidth";
					break;
				case 0x5009:			
					strName = "PrintFlagsBleedWidthScale";
					break;
				case 0x500A:			
					strName = "HalftoneLPI";
					break;
				case 0x500B:			
					strName = "HalftoneLPIUnit";
					// As with the other halftone and print tags, only the listed codes are
					// translated and anything else stays as passed.
					if (strValue == "1") 
					{
						strValue = "lines per inch";
					} 
					else if (strValue == "2") 
					{
						strValue = "lines per centimeter";
					}
					break;
				case 0x500C:			
					strName = "HalftoneDegree";
					break;
				case 0x500D:			
					strName = "HalftoneShape";
					if (strValue == "1") 
					{
						strValue = "round";
					} 
					else if (strValue == "2") 
					{
						strValue = "ellipse";
					} 
					else if (strValue == "3") 
					{
						strValue = "line";
					} 
					else if (strValue == "4") 
					{
						strValue = "square";
					} 
					else if (strValue == "5") 
					{
						strValue = "cross";
					} 
					else if (strValue == "6") 
					{
						strValue = "diamond";
					}
					break;
				case 0x500E:			
					strName = "HalftoneMisc";
					break;
				case 0x500F:			
					strName = "HalftoneScreen";
					// Codes other than "1" and "2" keep their text. The same applies to Format at
					// 0x5012 just below.
					if (strValue == "1") 
					{
						strValue = "use printer's default screens";
					} 
					else if (strValue == "2") 
					{
						strValue = "other";
					}
					break;
				case 0x5010:			
					strName = "JPEGQuality";
					break;
				case 0x5011:			
					strName = "GridSize";
					break;
				case 0x5012:			
					strName = "Format";
					if (strValue == "1") 
					{
						strValue = "raw RGB";
					} 
					else if (strValue == "2") 
					{
						strValue = "JPEG";
					}
					break;
				case 0x5013:			
					strName = "Width";
					break;
				case 0x5014:			
					strName = "Height";
					break;
				case 0x5015:			
					strName = "ColorDepth";
					break;
				case 0x5016:			
					strName = "Planes";
					break;
				case 0x5017:			
					strName = "RawBytes";
					break;
				case 0x5018:			
					strName = "Size";
					break;
				case 0x5019:			
					strName = "CompressedSize";
					break;
				case 0x501A:			
					strName = "ColorTransferFunction";
					break;

					// Thumbnail tags
				case 0x5020:			
					// Thumbnail ids from 0x5020 to 0x503B reuse the names of the main-image tags,
					// such as ImageWidth and Compression. A caller that shows both sets must keep
					// propID to tell them apart, since the name alone is the same.
					strName = "ImageWidth";
					break;
				case 0x5021:			
					strName = "ImageHeight";
					break;
				case 0x5022:			
					strName = "BitsPerSample";
					break;
				case 0x5023:			
					strName = "Compression";
					break;
				case 0x5024:			
					strName = "PhotometricInterp";
					break;
				case 0x5025:			
					strName = "ImageDescription";
					break;
				case 0x5026:			
					strName = "EquipMake";
					break;
				case 0x5027:			
					strName = "EquipModel";
					break;
				case 0x5028:			
					strName = "StripOffsets";
					break;
				case 0x5029:			
					strName = "Orientation";
					break;
				case 0x502A:			
					strName = "SamplesPerPixel";
					break;
				case 0x502B:			
					strName = "RowsPerStrip";
					break;
				case 0x502C:			
					strName = "StripBytesCount";
					break;
				case 0x502D:			
					strName = "ResolutionX";
					break;
				case 0x502E:			
					strName = "ResolutionY";
					break;
				case 0x502F:			
					strName = "PlanarConfig";
					break;
				case 0x5030:			
					strName = "ResolutionUnit";
					break;
				case 0x5031:			
					strName = "TransferFunction";
					break;
				case 0x5032:			
					strName = "SoftwareUsed";
					break;
				case 0x5033:			
					strName = "DateTime";
					break;
				case 0x5034:			
					strName = "Artist";
					break;
				case 0x5035:			
					strName = "WhitePoint";
					break;
				case 0x5036:			
					strName = "PrimaryChromaticities";
					break;
				case 0x5037:			
					strName = "YCbCrCoefficients";
					break;
				case 0x5038:			
					strName = "YCbCrSubsampling";
					break;
				case 0x5039:			
					strName = "YCbCrPositioning";
					break;
				case 0x503A:			
					strName = "RefBlackWhite";
					break;
				case 0x503B:			
					strName = "CopyRight";
					break;

					// Others also declared in the EXIF standard
				case 0x5090:
					strName = "LuminanceTable";
					break;
				case 0x5091:
					strName = "ChrominanceTable";
					break;
				case 0x5100:
					strName = "FrameDelay";
					break;
				case 0x5101:
					strName = "LoopCount";
					break;
				case 0x5110:
					strName = "PixelUnit";
					// Only 0, a byte formatted as "00", is translated. Other pixel units keep
					// their raw text.
					if (strValue == "00") 
					{
						strValue = "unknown";
					} 
					break;
				case 0x5111:
					strName = "PixelPerUnitX";
					break;
				case 0x5112:
					strName = "PixelPerUnitY";
					break;
				case 0x5113:
					strName = "PaletteHistogram";
					break;
				case 0x8298:			
					strName = "Copyright";
					break;
				case 0x829A:			
					strName = "FNumber";
					break;
				case 0x8769:			
					strName = "IFD";
					break;
				case 0x8773:			
					strName = "ICCProfile";
					break;
				case 0x8822:			
					strName = "ExposureProg";
					// Codes "0" to "8" are named, and any other text, including an empty string,
					// becomes "reserved".
					if (strValue == "0") 
					{
						strValue = "Not defined";
					} 
					else if (strValue == "1") 
					{
						strValue = "Manual";
					} 
					else if (strValue == "2") 
					{
						strValue = "Normal program";
					} 
					else if (strValue == "3") 
					{
						strValue = "Aperture priority";
					} 
					else if (strValue == "4") 
					{
						strValue = "Shutter priority";
					} 
					else if (strValue == "5") 
					{
						strValue = "Creative program";
					} 
					else if (strValue == "6") 
					{
						strValue = "Action program";
					} 
					else if (strValue == "7") 
					{
						strValue = "Portrait mode";
					} 
					else if (strValue == "8") 
					{
						strValue = "Landscape mode";
					} 
					else 
					{
						strValue = "reserved";
					}
					break;
				case 0x8824:			
					strName = "SpectralSense";
					break;
				case 0x8825:			
					strName = "GpsIFD";
					break;
				case 0x8827:			
					strName = "ISOSpeed";
					break;
				case 0x8828:			
					strName = "OECF";
					break;
				case 0x9000:			
					strName = "Ver";
					break;
				case 0x9003:			
					strName = "DTOrig";
					break;
				case 0x9004:			
					strName = "DTDigitized";
					break;
				case 0x9101:			
					strName = "CompConfig";
					break;
				case 0x9102:			
					strName = "CompBPP";
					break;
				case 0x9201:			
					strName = "ShutterSpeed";
					break;
				case 0x9202:			
					strName = "Aperture";
					break;
				case 0x9203:			
					strName = "Brightness";
					break;
				case 0x9204:			
					strName = "ExposureBias";
					break;
				case 0x9205:			
					strName = "MaxAperture";
					break;
				case 0x9206:			
					strName = "SubjectDist";
					break;
				case 0x9207:			
					strName = "MeteringMode";
					// "255" has its own case before the fallback, so codes 8 to 254 become
					// "reserved" while 255 becomes "other".
					if (strValue == "0") 
					{
						strValue = "unknown";
					} 
					else if (strValue == "1") 
					{
						strValue = "Average";
					} 
					else if (strValue == "2") 
					{
						strValue = "CenterWeightedAverage";
					} 
					else if (strValue == "3") 
					{
						strValue = "Spot";
					} 
					else if (strValue == "4") 
					{
						strValue = "MultiSpot";
					} 
					else if (strValue == "5") 
					{
						strValue = "Pattern";
					} 
					else if (strValue == "6") 
					{
						strValue = "Partial";
					} 
					else if (strValue == "7") 
					{
						strValue = "Manual";
					} 
					else if (strValue == "255") 
					{
						strValue = "other";
					} 
					else 
					{
						strValue = "reserved";
					}
					break;
				case 0x9208:			
					strName = "LightSource";
					// Only 0 to 3, 17 to 22 and 255 are named. Codes in the gaps, such as "4" or
					// "10", become "reserved".
					if (strValue == "0") 
					{
						strValue = "unknown";
					} 
					else if (strValue == "1") 
					{
						strValue = "Daylight";
					} 
					else if (strValue == "2") 
					{
						strValue = "Fluorescent";
					} 
					else if (strValue == "3") 
					{
						strValue = "Tungsten";
					} 
					else if (strValue == "17") 
					{
						strValue = "Standard light A";
					} 
					else if (strValue == "18") 
					{
						strValue = "Standard light B";
					} 
					else if (strValue == "19") 
					{
						strValue = "Standard light C";
					} 
					else if (strValue == "20") 
					{
						strValue = "D55";
					} 
					else if (strValue == "21") 
					{
						strValue = "D65";
					} 
					else if (strValue == "22") 
					{
						strValue = "D75";
					} 
					else if (strValue == "255") 
					{
						strValue = "other";
					} 
					else 
					{
						strValue = "reserved";
					}
					break;
				case 0x9209:			
					strName = "Flash";
					// Because the whole number is compared as text, only 0, 1, 5 and 7 are named.
					// Any other flash value, for example 9 or 16, becomes "reserved".
					if (strValue == "0") 
					{
						strValue = "Flash did not fire";
					} 
					else if (strValue == "1") 
					{
						strValue = "Flash fired";
					} 
					else if (strValue == "5") 
					{
						strValue = "Strobe return light not detected";
					} 
					else if (strValue == "7") 
					{
						strValue = "Strobe return light detected";
					} 
					else 
					{
						strValue = "reserved";
					}
					break;
				case 0x920A:			
					strName = "FocalLength";
					break;
				case 0x927C:			
					strName = "MakerNote";
					break;
				case 0x9286:			
					strName = "UserComment";
					break;
				case 0x9290:			
					strName = "DTSubsec";
					break;
				case 0x9291:			
					strName = "DTOrigSS";
					break;
				case 0x9292:			
					strName = "DTDigSS";
					break;
				case 0xA000:			
					strName = "FPXVer";
					break;
				case 0xA001:			
					strName = "ColorSpace";
					// Only "1" and "65535" are named, and any other text becomes "reserved".
					if (strValue == "1") 
					{
						strValue = "sRGB";
					} 
					else if (strValue == "65535") 
					{
						strValue = "Uncalibrated";
					} 
					else 
					{
						strValue = "reserved";
					}
					break;
				case 0xA002:			
					strName = "PixXDim";
					break;
				case 0xA003:			
					strName = "PixYDim";
					break;
				case 0xA004:			
					strName = "RelatedWav";
					break;
				case 0xA005:			
					strName = "Interop";
					break;
				case 0xA20B:			
					strName = "FlashEnergy";
					break;
				case 0xA20C:			
					strName = "SpatialFR";
					break;
				case 0xA20E:			
					strName = "FocalXRes";
					break;
				case 0xA20F:			
					strName = "FocalYRes";
					break;
				case 0xA210:			
					strName = "FocalResUnit";
					// This case has no else branch. Codes other than "2" and "3", such as "1",
					// keep their text unchanged.
					if (strValue == "2") 
					{
						strValue = "inch";
					} 
					else if (strValue == "3") 
					{
						strValue = "centimeter";
					}
					break;
				case 0xA214:			
					strName = "SubjectLoc";
					break;
				case 0xA215:			
					strName = "ExposureIndex";
					break;
				case 0xA217:			
					strName = "SensingMethod";
					break;
				case 0xA300:			
					strName = "FileSource";
					break;
				case 0xA301:			
					strName = "SceneType";
					break;
				case 0xA302:			
					strName = "CfaPattern";
					break;
				default:
					// An unlisted id returns false and leaves both strName and strValue exactly as
					// the caller passed them. A caller relying on strName must therefore give it a
					// fallback before the call.
					bFormatted = false;
					break;
			}
			return bFormatted;
		}

		/// <summary>
		/// Picks an alternate rendering inside the helpers. FRACTION applies to the two rational
		/// types, ALLCHAR to undefined data and BASE64 to byte data. NO_OP, or any value a given
		/// helper does not test, gives that helper's default rendering, and FormatValue always
		/// passes NO_OP.
		/// </summary>
		public enum FormatInstr 
		{ 
			NO_OP, 
			FRACTION, 
			ALLCHAR,
			BASE64 
		}; 

	}

}
