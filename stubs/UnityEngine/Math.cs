// Stand-in for the Unity engine's math types (not the real engine): Vector2/3/4, Quaternion, Matrix4x4,
// Mathf, Bounds, Color, Rect, Ray and Random. Left-handed, y up, z forward; Euler angles in degrees
// applied Z, then X, then Y; Matrix4x4 is column-major (m<row><col>, index = row + col * 4).
using System;
using System.Globalization;

namespace UnityEngine
{
    #region Mathf

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        /// <summary>
        /// Always the smallest denormal float here, whereas Unity uses the smallest normal float
        /// instead on platforms where denormals are flushed to zero, so tests against Mathf.Epsilon
        /// can differ there.
        /// </summary>
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin( float f ) => (float)Math.Sin( f );
        public static float Cos( float f ) => (float)Math.Cos( f );
        public static float Tan( float f ) => (float)Math.Tan( f );
        public static float Asin( float f ) => (float)Math.Asin( f );
        public static float Acos( float f ) => (float)Math.Acos( f );
        public static float Atan2( float y, float x ) => (float)Math.Atan2( y, x );
        public static float Sqrt( float f ) => (float)Math.Sqrt( f );
        public static float Pow( float f, float p ) => (float)Math.Pow( f, p );
        public static float Abs( float f ) => Math.Abs( f );
        public static float Min( float a, float b ) => a < b ? a : b;
        public static float Max( float a, float b ) => a > b ? a : b;
        public static int Max( int a, int b ) => a > b ? a : b;
        public static float Floor( float f ) => (float)Math.Floor( f );
        public static int RoundToInt( float f ) => (int)Math.Round( f, MidpointRounding.ToEven );
        public static float Clamp01( float value ) => value < 0f ? 0f : (value > 1f ? 1f : value);
        public static float Clamp( float value, float min, float max ) => value < min ? min : (value > max ? max : value);
        public static int Clamp( int value, int min, int max ) => value < min ? min : (value > max ? max : value);
    }

    #endregion

    #region Vectors

    public struct Vector2 : IEquatable<Vector2>
    {
        public float x;
        public float y;

        public Vector2( float x, float y ) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2( 0f, 0f );
        public static Vector2 up => new Vector2( 0f, 1f );
        public static Vector2 right => new Vector2( 1f, 0f );

        public static Vector2 Scale( Vector2 a, Vector2 b ) => new Vector2( a.x * b.x, a.y * b.y );

        public static Vector2 operator +( Vector2 a, Vector2 b ) => new Vector2( a.x + b.x, a.y + b.y );
        public static Vector2 operator -( Vector2 a, Vector2 b ) => new Vector2( a.x - b.x, a.y - b.y );
        public static Vector2 operator -( Vector2 a ) => new Vector2( -a.x, -a.y );
        public static Vector2 operator /( Vector2 a, float d ) => new Vector2( a.x / d, a.y / d );
        public static implicit operator Vector2( Vector3 v ) => new Vector2( v.x, v.y );
        public static implicit operator Vector3( Vector2 v ) => new Vector3( v.x, v.y, 0f );

        public bool Equals( Vector2 other ) => x == other.x && y == other.y;
        public override bool Equals( object other ) => other is Vector2 v && Equals( v );
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2);
        public override string ToString() => MathFormat.Join( "F2", x, y );
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public const float kEpsilon = 1E-05f;
        public float x;
        public float y;
        public float z;

        public Vector3( float x, float y, float z ) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3( 0f, 0f, 0f );
        public static Vector3 one => new Vector3( 1f, 1f, 1f );
        public static Vector3 up => new Vector3( 0f, 1f, 0f );
        public static Vector3 right => new Vector3( 1f, 0f, 0f );
        public static Vector3 forward => new Vector3( 0f, 0f, 1f );

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => Mathf.Sqrt( x * x + y * y + z * z );
        public Vector3 normalized => Normalize( this );

        public void Normalize() { this = Normalize( this ); }

        public static Vector3 Normalize( Vector3 value )
        {
            float mag = value.magnitude;
            return mag > kEpsilon ? value / mag : zero;
        }

        public static float Dot( Vector3 a, Vector3 b ) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross( Vector3 a, Vector3 b ) => new Vector3( a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x );
        public static float Distance( Vector3 a, Vector3 b ) => (a - b).magnitude;
        public static Vector3 Min( Vector3 a, Vector3 b ) => new Vector3( Mathf.Min( a.x, b.x ), Mathf.Min( a.y, b.y ), Mathf.Min( a.z, b.z ) );
        public static Vector3 Max( Vector3 a, Vector3 b ) => new Vector3( Mathf.Max( a.x, b.x ), Mathf.Max( a.y, b.y ), Mathf.Max( a.z, b.z ) );

        public static Vector3 operator +( Vector3 a, Vector3 b ) => new Vector3( a.x + b.x, a.y + b.y, a.z + b.z );
        public static Vector3 operator -( Vector3 a, Vector3 b ) => new Vector3( a.x - b.x, a.y - b.y, a.z - b.z );
        public static Vector3 operator *( Vector3 a, float d ) => new Vector3( a.x * d, a.y * d, a.z * d );
        public static Vector3 operator /( Vector3 a, float d ) => new Vector3( a.x / d, a.y / d, a.z / d );
        public static bool operator ==( Vector3 lhs, Vector3 rhs ) => (lhs - rhs).sqrMagnitude < kEpsilon * kEpsilon;
        public static bool operator !=( Vector3 lhs, Vector3 rhs ) => !(lhs == rhs);

        public bool Equals( Vector3 other ) => x == other.x && y == other.y && z == other.z;
        public override bool Equals( object other ) => other is Vector3 v && Equals( v );
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
        public override string ToString() => MathFormat.Join( "F2", x, y, z );
    }

    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4( float x, float y, float z, float w ) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
    }

    #endregion

    #region Quaternion

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion( float x, float y, float z, float w ) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion( 0f, 0f, 0f, 1f );

        /// <summary>Euler angles in degrees (0..360), the rotation being Z, then X, then Y.</summary>
        public Vector3 eulerAngles
        {
            get { return ToEuler( this ); }
            set { this = Euler( value ); }
        }

        public static Quaternion Normalize( Quaternion q )
        {
            float mag = Mathf.Sqrt( Dot( q, q ) );
            if( mag < Mathf.Epsilon ) { return identity; }
            return new Quaternion( q.x / mag, q.y / mag, q.z / mag, q.w / mag );
        }

        public static float Dot( Quaternion a, Quaternion b ) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static Quaternion Inverse( Quaternion q )
        {
            float sqr = Dot( q, q );
            if( sqr < Mathf.Epsilon ) { return q; }
            return new Quaternion( -q.x / sqr, -q.y / sqr, -q.z / sqr, q.w / sqr );
        }

        public static Quaternion AngleAxis( float angle, Vector3 axis )
        {
            Vector3 n = axis.normalized;
            if( n.sqrMagnitude < Mathf.Epsilon ) { return identity; }
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float s = Mathf.Sin( half );
            return new Quaternion( n.x * s, n.y * s, n.z * s, Mathf.Cos( half ) );
        }

        /// <summary>Rotates z degrees around z, then x degrees around x, then y degrees around y.</summary>
        public static Quaternion Euler( float x, float y, float z )
        {
            return AngleAxis( y, Vector3.up ) * AngleAxis( x, Vector3.right ) * AngleAxis( z, Vector3.forward );
        }

        public static Quaternion Euler( Vector3 euler ) => Euler( euler.x, euler.y, euler.z );

        private static Vector3 ToEuler( Quaternion q )
        {
            q = Normalize( q );
            // Rotation matrix terms for R = Ry * Rx * Rz.
            float m12 = 2f * (q.y * q.z - q.w * q.x);
            float ex, ey, ez;
            if( Mathf.Abs( m12 ) < 0.999999f )
            {
                ex = Mathf.Asin( -m12 );
                ey = Mathf.Atan2( 2f * (q.x * q.z + q.w * q.y), 1f - 2f * (q.x * q.x + q.y * q.y) );
                ez = Mathf.Atan2( 2f * (q.x * q.y + q.w * q.z), 1f - 2f * (q.x * q.x + q.z * q.z) );
            }
            else
            {
                // Gimbal lock: put the whole yaw on y and none on z.
                ex = m12 < 0f ? Mathf.PI * 0.5f : -Mathf.PI * 0.5f;
                ey = Mathf.Atan2( -2f * (q.x * q.z - q.w * q.y), 1f - 2f * (q.y * q.y + q.z * q.z) );
                ez = 0f;
            }
            return new Vector3( WrapDegrees( ex * Mathf.Rad2Deg ), WrapDegrees( ey * Mathf.Rad2Deg ), WrapDegrees( ez * Mathf.Rad2Deg ) );
        }

        private static float WrapDegrees( float angle )
        {
            angle %= 360f;
            if( angle < 0f ) { angle += 360f; }
            return angle >= 360f ? 0f : angle;
        }

        public static Quaternion LookRotation( Vector3 forward ) => LookRotation( forward, Vector3.up );

        public static Quaternion LookRotation( Vector3 forward, Vector3 upwards )
        {
            Vector3 f = forward.normalized;
            // A zero forward silently gives identity in this stub; Unity also returns identity but
            // logs that the look rotation viewing vector is zero.
            if( f.sqrMagnitude < Mathf.Epsilon ) { return identity; }
            Vector3 r = Vector3.Cross( upwards, f );
            if( r.sqrMagnitude < 1E-10f )
            {
                // Up is parallel to forward: turn from z to forward by the shortest arc.
                return FromToRotation( Vector3.forward, f );
            }
            r.Normalize();
            Vector3 u = Vector3.Cross( f, r );
            return FromBasis( r, u, f );
        }

        /// <summary>The rotation whose matrix has the columns right, up and forward.</summary>
        private static Quaternion FromBasis( Vector3 r, Vector3 u, Vector3 f )
        {
            float m00 = r.x, m01 = u.x, m02 = f.x;
            float m10 = r.y, m11 = u.y, m12 = f.y;
            float m20 = r.z, m21 = u.z, m22 = f.z;
            float trace = m00 + m11 + m22;
            Quaternion q;
            if( trace > 0f )
            {
                float s = Mathf.Sqrt( trace + 1f ) * 2f;
                q = new Quaternion( (m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s );
            }
            else if( m00 > m11 && m00 > m22 )
            {
                float s = Mathf.Sqrt( 1f + m00 - m11 - m22 ) * 2f;
                q = new Quaternion( 0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s );
            }
            else if( m11 > m22 )
            {
                float s = Mathf.Sqrt( 1f + m11 - m00 - m22 ) * 2f;
                q = new Quaternion( (m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s );
            }
            else
            {
                float s = Mathf.Sqrt( 1f + m22 - m00 - m11 ) * 2f;
                q = new Quaternion( (m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s );
            }
            return Normalize( q );
        }

        public static Quaternion FromToRotation( Vector3 fromDirection, Vector3 toDirection )
        {
            Vector3 a = fromDirection.normalized;
            Vector3 b = toDirection.normalized;
            float dot = Vector3.Dot( a, b );
            if( dot < -0.999999f )
            {
                Vector3 axis = Vector3.Cross( Vector3.right, a );
                if( axis.sqrMagnitude < 1E-06f ) { axis = Vector3.Cross( Vector3.up, a ); }
                return AngleAxis( 180f, axis );
            }
            Vector3 c = Vector3.Cross( a, b );
            return Normalize( new Quaternion( c.x, c.y, c.z, 1f + dot ) );
        }

        public static Quaternion LerpUnclamped( Quaternion a, Quaternion b, float t )
        {
            if( Dot( a, b ) < 0f ) { b = new Quaternion( -b.x, -b.y, -b.z, -b.w ); }
            return Normalize( new Quaternion( a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t ) );
        }

        public static Quaternion Slerp( Quaternion a, Quaternion b, float t ) => SlerpUnclamped( a, b, Mathf.Clamp01( t ) );

        public static Quaternion SlerpUnclamped( Quaternion a, Quaternion b, float t )
        {
            a = Normalize( a );
            b = Normalize( b );
            float dot = Dot( a, b );
            if( dot < 0f ) { b = new Quaternion( -b.x, -b.y, -b.z, -b.w ); dot = -dot; }
            if( dot > 0.9995f ) { return LerpUnclamped( a, b, t ); }
            float theta = Mathf.Acos( Mathf.Min( dot, 1f ) );
            float sinTheta = Mathf.Sin( theta );
            float wa = Mathf.Sin( (1f - t) * theta ) / sinTheta;
            float wb = Mathf.Sin( t * theta ) / sinTheta;
            return Normalize( new Quaternion( a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb ) );
        }

        public static Quaternion operator *( Quaternion lhs, Quaternion rhs )
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z );
        }

        public static Vector3 operator *( Quaternion rotation, Vector3 point )
        {
            float x2 = rotation.x * 2f, y2 = rotation.y * 2f, z2 = rotation.z * 2f;
            float xx = rotation.x * x2, yy = rotation.y * y2, zz = rotation.z * z2;
            float xy = rotation.x * y2, xz = rotation.x * z2, yz = rotation.y * z2;
            float wx = rotation.w * x2, wy = rotation.w * y2, wz = rotation.w * z2;
            return new Vector3(
                (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
                (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
                (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z );
        }

        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
    }

    #endregion

    #region Matrix4x4

    /// <summary>Column-major 4x4 matrix: m<row><col>; the flat index is row + col * 4.</summary>
    public struct Matrix4x4
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };

        public float this[int row, int column]
        {
            get { return this[row + column * 4]; }
            set { this[row + column * 4] = value; }
        }

        public float this[int index]
        {
            get
            {
                switch( index )
                {
                    case 0: return m00;
                    case 1: return m10;
                    case 2: return m20;
                    case 3: return m30;
                    case 4: return m01;
                    case 5: return m11;
                    case 6: return m21;
                    case 7: return m31;
                    case 8: return m02;
                    case 9: return m12;
                    case 10: return m22;
                    case 11: return m32;
                    case 12: return m03;
                    case 13: return m13;
                    case 14: return m23;
                    case 15: return m33;
                    default: throw new IndexOutOfRangeException( "Invalid matrix index!" );
                }
            }
            set
            {
                switch( index )
                {
                    case 0: m00 = value; break;
                    case 1: m10 = value; break;
                    case 2: m20 = value; break;
                    case 3: m30 = value; break;
                    case 4: m01 = value; break;
                    case 5: m11 = value; break;
                    case 6: m21 = value; break;
                    case 7: m31 = value; break;
                    case 8: m02 = value; break;
                    case 9: m12 = value; break;
                    case 10: m22 = value; break;
                    case 11: m32 = value; break;
                    case 12: m03 = value; break;
                    case 13: m13 = value; break;
                    case 14: m23 = value; break;
                    case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException( "Invalid matrix index!" );
                }
            }
        }

        public Matrix4x4 transpose
        {
            get
            {
                Matrix4x4 t = new Matrix4x4();
                for( int r = 0; r < 4; r++ )
                {
                    for( int c = 0; c < 4; c++ ) { t[r, c] = this[c, r]; }
                }
                return t;
            }
        }

        /// <summary>The inverse (all zeros when the matrix is singular, as the engine gives).</summary>
        public Matrix4x4 inverse { get { Inverse( this, out Matrix4x4 result ); return result; } }

        private static float Inverse( Matrix4x4 m, out Matrix4x4 result )
        {
            float[] a = new float[16];
            for( int i = 0; i < 16; i++ ) { a[i] = m[i]; }
            // Cofactor expansion on the flat column-major array (the formula is symmetric in layout).
            float[] inv = new float[16];
            inv[0] = a[5] * a[10] * a[15] - a[5] * a[11] * a[14] - a[9] * a[6] * a[15] + a[9] * a[7] * a[14] + a[13] * a[6] * a[11] - a[13] * a[7] * a[10];
            inv[4] = -a[4] * a[10] * a[15] + a[4] * a[11] * a[14] + a[8] * a[6] * a[15] - a[8] * a[7] * a[14] - a[12] * a[6] * a[11] + a[12] * a[7] * a[10];
            inv[8] = a[4] * a[9] * a[15] - a[4] * a[11] * a[13] - a[8] * a[5] * a[15] + a[8] * a[7] * a[13] + a[12] * a[5] * a[11] - a[12] * a[7] * a[9];
            inv[12] = -a[4] * a[9] * a[14] + a[4] * a[10] * a[13] + a[8] * a[5] * a[14] - a[8] * a[6] * a[13] - a[12] * a[5] * a[10] + a[12] * a[6] * a[9];
            inv[1] = -a[1] * a[10] * a[15] + a[1] * a[11] * a[14] + a[9] * a[2] * a[15] - a[9] * a[3] * a[14] - a[13] * a[2] * a[11] + a[13] * a[3] * a[10];
            inv[5] = a[0] * a[10] * a[15] - a[0] * a[11] * a[14] - a[8] * a[2] * a[15] + a[8] * a[3] * a[14] + a[12] * a[2] * a[11] - a[12] * a[3] * a[10];
            inv[9] = -a[0] * a[9] * a[15] + a[0] * a[11] * a[13] + a[8] * a[1] * a[15] - a[8] * a[3] * a[13] - a[12] * a[1] * a[11] + a[12] * a[3] * a[9];
            inv[13] = a[0] * a[9] * a[14] - a[0] * a[10] * a[13] - a[8] * a[1] * a[14] + a[8] * a[2] * a[13] + a[12] * a[1] * a[10] - a[12] * a[2] * a[9];
            inv[2] = a[1] * a[6] * a[15] - a[1] * a[7] * a[14] - a[5] * a[2] * a[15] + a[5] * a[3] * a[14] + a[13] * a[2] * a[7] - a[13] * a[3] * a[6];
            inv[6] = -a[0] * a[6] * a[15] + a[0] * a[7] * a[14] + a[4] * a[2] * a[15] - a[4] * a[3] * a[14] - a[12] * a[2] * a[7] + a[12] * a[3] * a[6];
            inv[10] = a[0] * a[5] * a[15] - a[0] * a[7] * a[13] - a[4] * a[1] * a[15] + a[4] * a[3] * a[13] + a[12] * a[1] * a[7] - a[12] * a[3] * a[5];
            inv[14] = -a[0] * a[5] * a[14] + a[0] * a[6] * a[13] + a[4] * a[1] * a[14] - a[4] * a[2] * a[13] - a[12] * a[1] * a[6] + a[12] * a[2] * a[5];
            inv[3] = -a[1] * a[6] * a[11] + a[1] * a[7] * a[10] + a[5] * a[2] * a[11] - a[5] * a[3] * a[10] - a[9] * a[2] * a[7] + a[9] * a[3] * a[6];
            inv[7] = a[0] * a[6] * a[11] - a[0] * a[7] * a[10] - a[4] * a[2] * a[11] + a[4] * a[3] * a[10] + a[8] * a[2] * a[7] - a[8] * a[3] * a[6];
            inv[11] = -a[0] * a[5] * a[11] + a[0] * a[7] * a[9] + a[4] * a[1] * a[11] - a[4] * a[3] * a[9] - a[8] * a[1] * a[7] + a[8] * a[3] * a[5];
            inv[15] = a[0] * a[5] * a[10] - a[0] * a[6] * a[9] - a[4] * a[1] * a[10] + a[4] * a[2] * a[9] + a[8] * a[1] * a[6] - a[8] * a[2] * a[5];
            float det = a[0] * inv[0] + a[1] * inv[4] + a[2] * inv[8] + a[3] * inv[12];
            result = new Matrix4x4();
            if( det == 0f ) { return 0f; }
            float invDet = 1f / det;
            for( int i = 0; i < 16; i++ ) { result[i] = inv[i] * invDet; }
            return det;
        }

        public static Matrix4x4 Rotate( Quaternion q )
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
            float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            Matrix4x4 m = identity;
            m.m00 = 1f - (yy + zz); m.m01 = xy - wz; m.m02 = xz + wy;
            m.m10 = xy + wz; m.m11 = 1f - (xx + zz); m.m12 = yz - wx;
            m.m20 = xz - wy; m.m21 = yz + wx; m.m22 = 1f - (xx + yy);
            return m;
        }

        /// <summary>Translation * Rotation * Scale: scales first, then rotates, then moves.</summary>
        public static Matrix4x4 TRS( Vector3 pos, Quaternion q, Vector3 s )
        {
            Matrix4x4 m = Rotate( q );
            m.m00 *= s.x; m.m10 *= s.x; m.m20 *= s.x;
            m.m01 *= s.y; m.m11 *= s.y; m.m21 *= s.y;
            m.m02 *= s.z; m.m12 *= s.z; m.m22 *= s.z;
            m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
            return m;
        }

        public Vector3 MultiplyPoint( Vector3 point )
        {
            Vector3 v = MultiplyPoint3x4( point );
            float w = m30 * point.x + m31 * point.y + m32 * point.z + m33;
            w = 1f / w;
            return new Vector3( v.x * w, v.y * w, v.z * w );
        }

        public Vector3 MultiplyPoint3x4( Vector3 point )
        {
            return new Vector3(
                m00 * point.x + m01 * point.y + m02 * point.z + m03,
                m10 * point.x + m11 * point.y + m12 * point.z + m13,
                m20 * point.x + m21 * point.y + m22 * point.z + m23 );
        }

        public Vector3 MultiplyVector( Vector3 vector )
        {
            return new Vector3(
                m00 * vector.x + m01 * vector.y + m02 * vector.z,
                m10 * vector.x + m11 * vector.y + m12 * vector.z,
                m20 * vector.x + m21 * vector.y + m22 * vector.z );
        }

        public static Matrix4x4 operator *( Matrix4x4 lhs, Matrix4x4 rhs )
        {
            Matrix4x4 result = new Matrix4x4();
            for( int r = 0; r < 4; r++ )
            {
                for( int c = 0; c < 4; c++ )
                {
                    result[r, c] = lhs[r, 0] * rhs[0, c] + lhs[r, 1] * rhs[1, c] + lhs[r, 2] * rhs[2, c] + lhs[r, 3] * rhs[3, c];
                }
            }
            return result;
        }
    }

    #endregion

    #region Bounds, Rect, Ray

    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds( Vector3 center, Vector3 size ) { m_Center = center; m_Extents = size * 0.5f; }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
        public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax( value, max ); } }
        public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax( min, value ); } }

        public void SetMinMax( Vector3 min, Vector3 max )
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public void Encapsulate( Vector3 point ) { SetMinMax( Vector3.Min( min, point ), Vector3.Max( max, point ) ); }

        public bool Intersects( Bounds bounds )
        {
            Vector3 lo = min, hi = max, otherLo = bounds.min, otherHi = bounds.max;
            return lo.x <= otherHi.x && hi.x >= otherLo.x && lo.y <= otherHi.y && hi.y >= otherLo.y && lo.z <= otherHi.z && hi.z >= otherLo.z;
        }

        public bool Equals( Bounds other ) => m_Center.Equals( other.m_Center ) && m_Extents.Equals( other.m_Extents );
        public override bool Equals( object other ) => other is Bounds b && Equals( b );
        public override int GetHashCode() => m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2);
    }

    public struct Rect
    {
        private float m_XMin;
        private float m_YMin;
        private float m_Width;
        private float m_Height;

        public Rect( float x, float y, float width, float height ) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }
        public Rect( Vector2 position, Vector2 size ) : this( position.x, position.y, size.x, size.y ) { }

        public static Rect zero => new Rect( 0f, 0f, 0f, 0f );

        public Vector2 size { get { return new Vector2( m_Width, m_Height ); } set { m_Width = value.x; m_Height = value.y; } }
        public Vector2 min => new Vector2( xMin, yMin );
        public float xMin { get { return m_XMin; } set { float oldMax = xMax; m_XMin = value; m_Width = oldMax - m_XMin; } }
        public float yMin { get { return m_YMin; } set { float oldMax = yMax; m_YMin = value; m_Height = oldMax - m_YMin; } }
        public float xMax { get { return m_Width + m_XMin; } set { m_Width = value - m_XMin; } }
        public float yMax { get { return m_Height + m_YMin; } set { m_Height = value - m_YMin; } }
    }

    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray( Vector3 origin, Vector3 direction ) { m_Origin = origin; m_Direction = direction.normalized; }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
        public Vector3 GetPoint( float distance ) => m_Origin + m_Direction * distance;
    }

    #endregion

    #region Color

    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color( float r, float g, float b, float a ) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white => new Color( 1f, 1f, 1f, 1f );
        public static Color gray => new Color( 0.5f, 0.5f, 0.5f, 1f );

        public static implicit operator Vector4( Color c ) => new Vector4( c.r, c.g, c.b, c.a );

        public bool Equals( Color other ) => r == other.r && g == other.g && b == other.b && a == other.a;
        public override bool Equals( object other ) => other is Color c && Equals( c );
        public override int GetHashCode() => ((Vector4)this).GetHashCode();
        public override string ToString() => "RGBA" + MathFormat.Join( "F3", r, g, b, a );
    }

    #endregion

    #region Random

    /// <summary>The engine's random numbers, drawn from one System.Random that InitState reseeds.</summary>
    public static class Random
    {
        private static System.Random s_random = new System.Random();

        /// <summary>
        /// Reseeding builds a new System.Random, so a given seed yields a different sequence of
        /// values and ranges here than Unity's own generator produces for the same seed.
        /// </summary>
        public static void InitState( int seed ) { s_random = new System.Random( seed ); }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => s_random.Next( 0x1000000 ) / (float)0xFFFFFF;

        /// <summary>A float in [minInclusive, maxInclusive].</summary>
        public static float Range( float minInclusive, float maxInclusive ) => minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>An int in [minInclusive, maxExclusive); equal bounds give minInclusive, reversed bounds count down.</summary>
        public static int Range( int minInclusive, int maxExclusive )
        {
            if( maxExclusive > minInclusive ) { return (int)(minInclusive + NextLong( (long)maxExclusive - minInclusive )); }
            if( maxExclusive < minInclusive ) { return (int)(minInclusive - NextLong( (long)minInclusive - maxExclusive )); }
            return minInclusive;
        }

        private static long NextLong( long count ) => s_random.NextInt64( count );
    }

    #endregion

    /// <summary>Invariant-culture formatting shared by the math types' ToString.</summary>
    internal static class MathFormat
    {
        public static string Join( string format, params float[] values ) => "(" + Row( format, values ) + ")";

        public static string Row( string format, params float[] values )
        {
            string[] parts = new string[values.Length];
            for( int i = 0; i < values.Length; i++ ) { parts[i] = values[i].ToString( format, CultureInfo.InvariantCulture ); }
            return string.Join( ", ", parts );
        }
    }
}
