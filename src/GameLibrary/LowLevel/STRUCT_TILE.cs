using System;

namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Passable must stay 0: callers test GetHardness() != 0 for a solid tile.
	/// </summary>
	public enum TileCollision : byte
	{
		Passable = 0,
		Impassable = 1,
	}

	/// <summary>
	/// Same byte as STRUCT_TILE.TypeNew (the border material 1..4); AUCUN (0) is an empty tile.
	/// </summary>
	public enum TileType : byte
	{
		AUCUN = 0,
		UNBRK = 1,
	}

	/// <summary>
	/// Ordered: a drill of level _req breaks tiles whose Prerequisite is at most _req.
	/// </summary>
	public enum TileDrillPrerequisite : byte
	{
		NONE = 0,
	}

	/// <summary>
	/// One map cell. A record is 4 bytes, in the map file after its 64-byte header and in save
	/// data from offset 0: description, type, life, attached world object.
	/// </summary>
	public struct STRUCT_TILE
	{
		/// <summary>
		/// Bits 0-2 texture number, bit 3 hidden (boost layer), bits 4-6 shape 0/16/32/48/64.
		/// </summary>
		public byte m_description;
		/// <summary>
		/// 0 empty, 1..4 border material. Type reads and writes this same byte.
		/// </summary>
		public byte TypeNew;
		/// <summary>
		/// 0 gone, 255 full (Ark_InitTileNpc / Ark_KillTileNpc / Ark_CreateTileNpc).
		/// </summary>
		public byte m_life;
		/// <summary>
		/// 0 = none; otherwise world object type in the high nibble, its index in the low nibble.
		/// </summary>
		public byte m_attachedWO;
		public TileCollision Hardness;
		public TileDrillPrerequisite Prerequisite;
		// Bordures precalculees (CLASS_TILES.PrecalcAllBorders)
		public uint m_trg_border;
		public uint m_trg_border_type;
		public bool m_trg_border_ok;

		/// <summary>
		/// Reads tile number _idx of _data (4 bytes per tile, starting at byte _idx * 4).
		/// </summary>
		public STRUCT_TILE(byte[] _data, int _idx)
			: this()
		{
			Reload(_data, _idx);
		}

		/// <summary>
		/// Same reading as the constructor; a tile with a type is solid. Border words are left to
		/// PrecalcAllBorders.
		/// </summary>
		public void Reload(byte[] _data, int _idx)
		{
			int pos = _idx * 4;
			m_description = _data[pos];
			TypeNew = _data[pos + 1];
			m_life = _data[pos + 2];
			m_attachedWO = _data[pos + 3];
			Hardness = (TypeNew != 0) ? TileCollision.Impassable : TileCollision.Passable;
			Prerequisite = TileDrillPrerequisite.NONE;
		}

		public TileType Type
		{
			get { return (TileType)TypeNew; }
			set { TypeNew = (byte)value; }
		}

		/// <summary>
		/// Shape bits of the description: 0 flat, 16, 32, 48 or 64 for a half-cell triangle.
		/// </summary>
		public int TriFacingNew
		{
			get { return m_description & 0x70; }
		}

		public TriangleFacing TriFacing
		{
			get { return (TriangleFacing)(m_description & 0x70); }
		}

		public TileCollision GetHardness()
		{
			return Hardness;
		}

		public int GetWOType()
		{
			return m_attachedWO >> 4;
		}

		public int GetWOIdx()
		{
			return m_attachedWO & 0xF;
		}

		public void Dispose()
		{
		}
	}
}
