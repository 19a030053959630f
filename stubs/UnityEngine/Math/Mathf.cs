// Stands in for the Unity engine: Mathf, float maths and Perlin noise.
namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)System.Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Sin(float f) { return (float)System.Math.Sin(f); }
        public static float Cos(float f) { return (float)System.Math.Cos(f); }
        public static float Tan(float f) { return (float)System.Math.Tan(f); }

        public static float Abs(float f) { return System.Math.Abs(f); }

        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }

        public static float Max(params float[] values)
        {
            if (values.Length == 0)
                return 0f;
            float max = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (values[i] > max)
                    max = values[i];
            }
            return max;
        }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }

        public static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        public static float Floor(float f) { return (float)System.Math.Floor(f); }
        public static int FloorToInt(float f) { return (int)System.Math.Floor(f); }

        // Math.Round: halves go to the even number, as in Unity.
        public static int RoundToInt(float f) { return (int)System.Math.Round(f); }

        // Classic 2D gradient noise: about 0.5 at whole coordinates, roughly within [0, 1], continuous.
        public static float PerlinNoise(float x, float y)
        {
            double fx = System.Math.Floor(x);
            double fy = System.Math.Floor(y);
            int xi = (int)fx & 255;
            int yi = (int)fy & 255;
            double dx = x - fx;
            double dy = y - fy;
            double u = Fade(dx);
            double v = Fade(dy);
            int a = Permutation[xi] + yi;
            int b = Permutation[xi + 1] + yi;
            double n00 = Gradient(Permutation[a], dx, dy);
            double n10 = Gradient(Permutation[b], dx - 1, dy);
            double n01 = Gradient(Permutation[a + 1], dx, dy - 1);
            double n11 = Gradient(Permutation[b + 1], dx - 1, dy - 1);
            double nx0 = n00 + u * (n10 - n00);
            double nx1 = n01 + u * (n11 - n01);
            double n = nx0 + v * (nx1 - nx0);
            return (float)((n + 1.0) * 0.5);
        }

        private static double Fade(double t)
        {
            return t * t * t * (t * (t * 6 - 15) + 10);
        }

        private static double Gradient(int hash, double x, double y)
        {
            switch (hash & 7)
            {
                case 0: return x + y;
                case 1: return -x + y;
                case 2: return x - y;
                case 3: return -x - y;
                case 4: return x;
                case 5: return -x;
                case 6: return y;
                default: return -y;
            }
        }

        // A fixed shuffle of 0..255, repeated once so that indexes up to 511 need no wrap.
        private static readonly int[] Permutation = MakePermutation();

        private static int[] MakePermutation()
        {
            int[] p = new int[256];
            for (int i = 0; i < 256; i++)
                p[i] = i;
            uint state = 2463534242u;
            for (int i = 255; i > 0; i--)
            {
                state ^= state << 13;
                state ^= state >> 17;
                state ^= state << 5;
                int j = (int)(state % (uint)(i + 1));
                int tmp = p[i];
                p[i] = p[j];
                p[j] = tmp;
            }
            int[] result = new int[512];
            for (int i = 0; i < 512; i++)
                result[i] = p[i & 255];
            return result;
        }
    }
}
