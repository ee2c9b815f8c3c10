using System;
using Microsoft.Xna.Framework;

namespace GameLibrary.LowLevel
{
	public enum Displacement
	{
		NONE = 0,
	}

	public enum CollisionType
	{
		NONE = 0,
		RECTANGLE,
		TRIANGLE,
	}

	/// <summary>
	/// Named after the way the slope's diagonal faces (its normal), so UP_RIGHT is the solid
	/// bottom-left half. Values are the shape bits of a tile description (0x70).
	/// </summary>
	public enum TriangleFacing
	{
		NONE = 0,
		UP_RIGHT = 16,
		DOWN_RIGHT = 32,
		DOWN_LEFT = 48,
		UP_LEFT = 64,
		TOP_LEFT = UP_LEFT,
	}

	/// <summary>
	/// A collision shape: a rectangle given by its centre and size, or a half-cell triangle of
	/// that rectangle with the given facing.
	/// </summary>
	public class CLASS_COL
	{
		Vector2 m_center;
		float m_width;
		float m_height;
		Displacement m_displacement;
		CollisionType m_collType;
		TriangleFacing m_triFacing;

		public CLASS_COL(Vector2 _center, float _width, float _height, Displacement _displacement)
		{
			m_center = _center;
			m_width = _width;
			m_height = _height;
			m_displacement = _displacement;
			m_collType = CollisionType.NONE;
			m_triFacing = TriangleFacing.NONE;
		}

		public void SetNewRectCollision(Vector2 _center, int _width, int _height)
		{
			m_center = _center;
			m_width = _width;
			m_height = _height;
		}

		public void SetCollType(CollisionType _type, TriangleFacing _facing = TriangleFacing.NONE)
		{
			m_collType = _type;
			m_triFacing = _facing;
		}

		public CollisionType GetCollType()
		{
			return m_collType;
		}

		public TriangleFacing GetTriFacing()
		{
			return m_triFacing;
		}

		public Rectangle GetBoundingRectangle()
		{
			return new Rectangle((int)(m_center.X - m_width / 2f), (int)(m_center.Y - m_height / 2f), (int)m_width, (int)m_height);
		}
	}
}
