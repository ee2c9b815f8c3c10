namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Boîte d'une image de sprite ; W x H est la taille de sa texture.
	/// </summary>
	public struct STRUCT_SPRFRAME
	{
		public short m_frmGBBoxX;
		public short m_frmGBBoxY;
		public short m_frmGBBoxW;
		public short m_frmGBBoxH;
	}

	/// <summary>
	/// Boîte de collision d'un sprite.
	/// </summary>
	public struct STRUCT_COL_BOX
	{
		public short m_colBBoxX;
		public short m_colBBoxY;
		public short m_colBBoxW;
		public short m_colBBoxH;
	}

	/// <summary>
	/// Cercle de collision d'un sprite.
	/// </summary>
	public struct STRUCT_COL_CIRCLE
	{
		public short m_colBCircleX;
		public short m_colBCircleY;
		public short m_colBCircleR;
	}

	/// <summary>
	/// Infos d'un sprite lues dans son en-tête (CLASS_SPR_LOAD.m_infos).
	/// </summary>
	public struct STRUCT_SPR_INFO
	{
		public FLG_GPH m_sprFlg;
		public float m_sprAnmSpeed;
		public short m_sprFrmNb;
		public short m_sprFrmStart;
		public short m_sprFrmStop;
		public short m_sprFrmLoop;
		public short m_sprFrmWidth;
		public short m_sprFrmHeight;
		public STRUCT_COL_BOX[] m_sprColBox;
		public STRUCT_COL_CIRCLE[] m_sprColCircle;
		public bool m_sprInfo;
		public bool m_sprAnmOn;
		public bool m_sprAnmLoopOn;
		public bool m_sprAnmReverseOn;
		public int m_sprX;
		public int m_sprY;
		public int m_sprZ;
	}
}
