/*
 * Reads big-endian values. BinaryReader always reads little-endian, so each method reads the value
 * as it is and passes it to the matching CLASS_TOOLS converter, which reverses its bytes.
 */
using System;
using System.IO;

namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Lectures big-endian (fichiers de particules) : lecture puis inversion des octets par
	/// CLASS_TOOLS.
	/// </summary>
	public static class BinaryReaderConvertEndian
	{
		/// <summary>
		/// Bytes 0x01 0x02 read as 0x0201; once reversed they give 0x0102, which is 258.
		/// </summary>
		public static Int16 ReadInt16ConvertEndian(this BinaryReader _reader)
		{
			return CLASS_TOOLS.Ark_ToolsConvertEndianInt16(_reader.ReadInt16());
		}

		public static UInt16 ReadUInt16ConvertEndian(this BinaryReader _reader)
		{
			return CLASS_TOOLS.Ark_ToolsConvertEndianUInt16(_reader.ReadUInt16());
		}

		public static Int32 ReadInt32ConvertEndian(this BinaryReader _reader)
		{
			return CLASS_TOOLS.Ark_ToolsConvertEndianInt32(_reader.ReadInt32());
		}

		public static UInt32 ReadUInt32ConvertEndian(this BinaryReader _reader)
		{
			return CLASS_TOOLS.Ark_ToolsConvertEndianUInt32(_reader.ReadUInt32());
		}

		public static float ReadSingleConvertEndian(this BinaryReader _reader)
		{
			return CLASS_TOOLS.Ark_ToolsConvertEndianFloat32(_reader.ReadSingle());
		}
	}
}
