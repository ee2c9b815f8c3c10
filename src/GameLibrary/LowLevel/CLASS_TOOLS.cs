/*
 * Static helpers shared across the game library. They cover a random position picker, which needs
 * Ark_ToolsRandomInit to have run first, and readers that take fields from a byte buffer and
 * advance a cursor held by the caller. The rest are number and timer formatting into buffers the
 * caller supplies, byte-order swaps, an inclusive range test and a reflection-based enum listing.
 * The byte readers chain on one ref index, each moving it past the bytes it read.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#pragma warning disable 1591

namespace GameLibrary.LowLevel
{
    static public class CLASS_TOOLS
    {
        /// <summary>
        /// Stays null until Ark_ToolsRandomInit runs, so Ark_ToolsRandomPosition throws if called
        /// before it.
        /// </summary>
        static public System.Random m_random;

        static public void Ark_ToolsRandomInit()
        {
            m_random = new Random();
        }

        static public UTF8Encoding encoding = new UTF8Encoding();

        static public Vector2 Ark_ToolsRandomPosition(Vector2 _position, int _range, int _zoneWidth, int _zoneHeight)
        {
            return Ark_ToolsRandomPosition(_position, _range, _range, _zoneWidth, _zoneHeight, Vector2.Zero);
        }
        static public Vector2 Ark_ToolsRandomPosition(Vector2 _position, int _range, int _zoneWidth, int _zoneHeight, Vector2 _direction)
        {
            return Ark_ToolsRandomPosition(_position, _range, _range, _zoneWidth, _zoneHeight, _direction);
        }
        /// <summary>
        /// Picks a point in a box of ±range around _position. A non-zero direction component keeps
        /// only the half of the box on that side. Example: position (10,10), range 5, zone 12×12,
        /// direction (1,0) gives minX 10, maxX 12, minY 5, maxY 12.
        /// </summary>
        static public Vector2 Ark_ToolsRandomPosition(Vector2 _position, int _rangeX, int _rangeY, int _zoneWidth, int _zoneHeight, Vector2 _direction)
        {
            int minX = 1, maxX = 1, minY = 1, maxY = 1;

            minX = (int)_position.X - _rangeX;
            maxX = (int)_position.X + _rangeX;
            minY = (int)_position.Y - _rangeY;
            maxY = (int)_position.Y + _rangeY;

            if (_direction.X > 0)
                minX = (int)_position.X;
            else if (_direction.X < 0)
                maxX = (int)_position.X;

            if (_direction.Y > 0)
                minY = (int)_position.Y;
            else if (_direction.Y < 0)
                maxY = (int)_position.Y;

            // The lower bounds never go below 1, and a zone size of -1 or less leaves the upper
            // bound unclamped.
            minX = minX > 0 ? minX : 1;
            if (_zoneWidth > -1)
                maxX = maxX < _zoneWidth ? maxX : _zoneWidth;

            minY = minY > 0 ? minY : 1;
            if (_zoneHeight > -1)
                maxY = maxY < _zoneHeight ? maxY : _zoneHeight;

            // If the clamps cross the bounds, the range collapses to the single value min instead
            // of giving Random.Next an inverted range.
            if (minX > maxX) maxX = minX;
            if (minY > maxY) maxY = minY;

            // Random.Next excludes its upper bound, so maxX and maxY themselves are never returned
            // unless they equal the minimum.
            return new Vector2((float)m_random.Next(minX, maxX), (float)m_random.Next(minY, maxY));
        }


        //
        // Convert a part of bytes into a Int16 and increment the index
        static public Int16 Ark_ToolsBytesToInt16(byte[] _raw, ref int _idx)
        {
            // BitConverter reads in the machine's byte order. The Ark_ToolsConvertEndian helpers
            // below swap values stored in the other order.
            Int16 _i = BitConverter.ToInt16(_raw, _idx);

            _idx += 2;

            return _i;
        }

        //
        // Convert a part of bytes into a Int32 and increment the index
        static public Int32 Ark_ToolsBytesToInt32(byte[] _raw, ref int _idx)
        {
            Int32 _i = BitConverter.ToInt32(_raw, _idx);

            _idx += 4;

            return _i;
        }

        //
        // Convert a part of bytes into a UInt32 and increment the index
        static public UInt32 Ark_ToolsBytesToUInt32(byte[] _raw, ref int _idx)
        {
            UInt32 _i = BitConverter.ToUInt32(_raw, _idx);

            _idx += 4;

            return _i;
        }

        //
        // Convert a part of bytes into a Float and increment the index
        static public float Ark_ToolsBytesToFloat(byte[] _raw, ref int _idx)
        {
            float _f = BitConverter.ToSingle(_raw, _idx);

            _idx += 4;

            return _f;
        }

        //
        // Convert a part of bytes into a String and increment the index
        static public string Ark_ToolsBytesToString(byte[] _raw, ref int _idx, int _length)
        {
            string _s;

            // _length counts bytes, not characters, because a UTF-8 character can take several
            // bytes.
            _s = encoding.GetString(_raw, _idx, _length);

            _idx += _length;

            return _s;
        }

        //
        // Convert a part of bytes into a Bool and increment the index
        static public Boolean Ark_ToolsBytesToBool(byte[] _raw, ref int _idx)
        {
            Boolean _b = BitConverter.ToBoolean(_raw, _idx);

            _idx += 1;

            return _b;
        }

        private static string m_charZero = "0";

        /// <summary>
        /// Writes _val as decimal digits into _char and returns the same array. The layout is an
        /// optional '$' or '#' prefix, then _nbSpace spaces, then zeros padding the digits to
        /// _nbZero wide, then the digits. Example: 42 with _nbZero 4 gives "0042". _char must be
        /// long enough, because no index is checked.
        /// </summary>
        static public char[] Ark_ToolsToCharArray(int _val, char[] _char, int _nbZero, int _nbSpace, IntToCharType _type)
        {
            int pow; long pow2;
            // k ends as the power of ten of the leading digit. It starts at 9 because 10^9 is the
            // largest power that fits in int. Zero is set to k = 0 so that one '0' is written.
            int k = 9;
            int _shiftChar = 0;

            if(_val != 0)
                for (; _val / ((int)Math.Pow(10, k)) == 0; k--) ;
            else
                k = 0;

            if(_type == IntToCharType.MONEY)
            {
                _char[0] = '$';
                _shiftChar = 1;
            }
            else if(_type == IntToCharType.RANK)
            {
                _shiftChar = 1;
                _char[0] = '#';
            }
            
            for (int i = _shiftChar; i < _nbSpace + _shiftChar; i++)
            {
                _char[i] = ' ';
            }

            // The count of padding zeros is _nbZero minus the digit count (k + 1), so no zeros are
            // written when the number is already that wide.
            for (int i = _shiftChar; i < _nbZero - k - 1 + _shiftChar; i++)
            {
                _char[i + _nbSpace] = '0';
            }

            // Widening _nbZero to the digit count makes it the width of the digit field for the
            // index arithmetic below.
            if (_nbZero < k + 1) _nbZero = k + 1;

            for (int i = k; i >= 0; i--)
            {
                pow = (int)Math.Pow(10, i);
                pow2 = (long)Math.Pow(10, i + 1);

                // Takes the digit at power i as (val rounded down to 10^i minus val rounded down
                // to 10^(i+1)) / 10^i. pow2 is a long because 10^10 overflows int. Example: 42
                // with i = 1 gives (40 - 0) / 10 = 4.
                _char[_shiftChar + _nbZero + _nbSpace - i - 1] = (char)((_val / pow * pow - _val / pow2 * pow2) / pow);
                _char[_shiftChar + _nbZero + _nbSpace - i - 1] += (char)48;
            }

            // PERCENTAGE sets no prefix, so _shiftChar is still 0 here and '%' lands right after
            // the digits.
            if(_type == IntToCharType.PERCENTAGE)
                _char[_nbZero + _nbSpace] = '%';

            // A terminator follows the digits (and the '%') when there is room.
            if(_type == IntToCharType.PERCENTAGE) _shiftChar = 1;
            if(_nbZero + _nbSpace + _shiftChar < _char.Length)
                _char[_nbZero + _nbSpace + _shiftChar] = '\0';

            return _char;
        }

        static public char[] Ark_ToolsToCharArray(int _val, char[] _char)
        {
            return Ark_ToolsToCharArray(_val, _char, 0, 0, IntToCharType.DEFAULT);
        }
        static public char[] Ark_ToolsToCharArray(int _val, char[] _char, int _nbZero)
        {
            return Ark_ToolsToCharArray(_val, _char, _nbZero, 0, IntToCharType.DEFAULT);
        }

        private static string m_charColon = ":";
        /// <summary>
        /// Overwrites _string with the seconds as "SS:HH", padding each part to two digits.
        /// Example: 7.25 gives "07:25". Seconds of 100 or more print in full.
        /// </summary>
        static public void Ark_ToolsFloatToStrTimer(float _timer, StringBuilder _string)
        {
            int _time;
            
            _string.Remove(0, _string.Length);

            _time = (int)_timer;

            if (_time < 10)
                _string.Append(m_charZero);

            _string.Append(_time);
            _string.Append (m_charColon);

            // Hundredths come from the fraction: (int)(725.0) % 100 = 25 for 7.25.
            _time = (int)(_timer * 100) % 100;

            if (_time < 10)
                _string.Append(m_charZero);

            _string.Append(_time);
        }



        /// <summary>
        /// Reverses the two bytes. Example: 0x1234 becomes 0x3412.
        /// </summary>
        static public Int16 Ark_ToolsConvertEndianInt16(Int16 _value)
        {
            return (Int16)(((_value & 0xFF00) >> 8) + ((_value & 0x00FF) << 8));
        }
        static public UInt16 Ark_ToolsConvertEndianUInt16(UInt16 _value)
        {
            return (UInt16)(((_value & 0xFF00) >> 8) + ((_value & 0x00FF) << 8));
        }
        /// <summary>
        /// Reverses the four bytes. Example: 0x11223344 becomes 0x44332211. The masks are unsigned,
        /// so the arithmetic runs in long before the cast back.
        /// </summary>
        static public Int32 Ark_ToolsConvertEndianInt32(Int32 _value)
        {
            return (Int32)(((_value & 0xFF000000) >> 24) + ((_value & 0x00FF0000) >> 8) + ((_value & 0x0000FF00) << 8) + ((_value & 0x000000FF) << 24));
        }
        static public UInt32 Ark_ToolsConvertEndianUInt32(UInt32 _value)
        {
            return ((_value & 0xFF000000) >> 24) + ((_value & 0x00FF0000) >> 8) + ((_value & 0x0000FF00) << 8) + ((_value & 0x000000FF) << 24);
        }
        /// <summary>
        /// Swaps the float's four bytes in its byte representation rather than through integer
        /// arithmetic.
        /// </summary>
        static public float Ark_ToolsConvertEndianFloat32(float _value)
        {
            // temp var
            Byte swap;
            // convert the single precision float into byte array
            Byte[] raw = System.BitConverter.GetBytes(_value);

            // reverse the byte order
            swap = raw[0]; raw[0] = raw[3]; raw[3] = swap;
            swap = raw[1]; raw[1] = raw[2]; raw[2] = swap;

            return System.BitConverter.ToSingle(raw, 0);
        }

        /// <summary>
        /// Both bounds are inclusive.
        /// </summary>
        static public bool Ark_ToolsValueInRange(float _nb, float _lower, float _upper) { return (_nb >= _lower && _nb <= _upper); }

        /// <summary>
        /// Lists an enum's members by reading its public static fields, which are exactly the enum
        /// constants. A non-enum T yields an empty list.
        /// </summary>
        static public List<T> GetValues<T>()
        {
            Type enumType = typeof(T);
            List<T> values = new List<T>();

            if (enumType.IsEnum)
            {
                FieldInfo[] fieldInfos = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);

                foreach (FieldInfo fieldInfo in fieldInfos)
                {
                    values.Add((T)fieldInfo.GetValue(null));
                }
            }

            return values;
        }
    }
}
