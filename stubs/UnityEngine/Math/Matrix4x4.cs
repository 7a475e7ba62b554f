// Stand-in for Unity: UnityEngine.Matrix4x4 (mRowCol fields stored column by column, column vectors).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 m = new Matrix4x4();
                m.m00 = m.m11 = m.m22 = m.m33 = 1f;
                return m;
            }
        }

        public static Matrix4x4 Translate(Vector3 v)
        {
            Matrix4x4 m = identity;
            m.m03 = v.x;
            m.m13 = v.y;
            m.m23 = v.z;
            return m;
        }

        // Translation, rotation and scale: p' = pos + q * (p scaled by s per axis).
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            double[] r = q.Matrix();
            Matrix4x4 m = identity;
            m.m00 = (float)(r[0] * s.x); m.m01 = (float)(r[1] * s.y); m.m02 = (float)(r[2] * s.z);
            m.m10 = (float)(r[3] * s.x); m.m11 = (float)(r[4] * s.y); m.m12 = (float)(r[5] * s.z);
            m.m20 = (float)(r[6] * s.x); m.m21 = (float)(r[7] * s.y); m.m22 = (float)(r[8] * s.z);
            m.m03 = pos.x;
            m.m13 = pos.y;
            m.m23 = pos.z;
            return m;
        }

        // OpenGL-style orthographic projection (view space looks down -Z, depth maps to -1..1).
        public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
        {
            Matrix4x4 m = identity;
            m.m00 = 2f / (right - left);
            m.m11 = 2f / (top - bottom);
            m.m22 = -2f / (zFar - zNear);
            m.m03 = -(right + left) / (right - left);
            m.m13 = -(top + bottom) / (top - bottom);
            m.m23 = -(zFar + zNear) / (zFar - zNear);
            return m;
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }

        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(
                m00 * v.x + m01 * v.y + m02 * v.z,
                m10 * v.x + m11 * v.y + m12 * v.z,
                m20 * v.x + m21 * v.y + m22 * v.z);
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            // Products are worked out in double and rounded to float once at the end. Unity works
            // in float throughout, so results can differ from Unity's in the last bits; the
            // inverse below does the same.
            double[] x = a.ToArray(), y = b.ToArray(), r = new double[16];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    r[i * 4 + j] = x[i * 4] * y[j] + x[i * 4 + 1] * y[4 + j] + x[i * 4 + 2] * y[8 + j] + x[i * 4 + 3] * y[12 + j];
                }
            }
            return FromArray(r);
        }

        // The inverse, or the zero matrix when this one is singular.
        public Matrix4x4 inverse
        {
            get
            {
                double[] a = ToArray(), inv = new double[16];
                int n = 4;
                double[,] g = new double[n, 2 * n];
                for (int i = 0; i < n; i++)
                {
                    for (int j = 0; j < n; j++)
                    {
                        g[i, j] = a[i * 4 + j];
                    }
                    g[i, n + i] = 1;
                }
                for (int c = 0; c < n; c++)
                {
                    int p = c;
                    for (int i = c + 1; i < n; i++)
                    {
                        if (Math.Abs(g[i, c]) > Math.Abs(g[p, c]))
                        {
                            p = i;
                        }
                    }
                    if (g[p, c] == 0)
                    {
                        return new Matrix4x4();
                    }
                    for (int j = 0; j < 2 * n; j++)
                    {
                        double t = g[c, j];
                        g[c, j] = g[p, j];
                        g[p, j] = t;
                    }
                    double d = g[c, c];
                    for (int j = 0; j < 2 * n; j++)
                    {
                        g[c, j] /= d;
                    }
                    for (int i = 0; i < n; i++)
                    {
                        if (i != c && g[i, c] != 0)
                        {
                            double f = g[i, c];
                            for (int j = 0; j < 2 * n; j++)
                            {
                                g[i, j] -= f * g[c, j];
                            }
                        }
                    }
                }
                for (int i = 0; i < n; i++)
                {
                    for (int j = 0; j < n; j++)
                    {
                        inv[i * 4 + j] = g[i, n + j];
                    }
                }
                return FromArray(inv);
            }
        }

        // Row-major copy: [row * 4 + col].
        private double[] ToArray()
        {
            return new double[]
            {
                m00, m01, m02, m03,
                m10, m11, m12, m13,
                m20, m21, m22, m23,
                m30, m31, m32, m33
            };
        }

        private static Matrix4x4 FromArray(double[] r)
        {
            Matrix4x4 m;
            m.m00 = (float)r[0]; m.m01 = (float)r[1]; m.m02 = (float)r[2]; m.m03 = (float)r[3];
            m.m10 = (float)r[4]; m.m11 = (float)r[5]; m.m12 = (float)r[6]; m.m13 = (float)r[7];
            m.m20 = (float)r[8]; m.m21 = (float)r[9]; m.m22 = (float)r[10]; m.m23 = (float)r[11];
            m.m30 = (float)r[12]; m.m31 = (float)r[13]; m.m32 = (float)r[14]; m.m33 = (float)r[15];
            return m;
        }
    }
}
