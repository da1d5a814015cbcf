/*
 * Stores a fraction as two ints, reduced by their greatest common divisor when built from values,
 * and renders it either as text with a chosen separator or as a double rounded to two decimals.
 */
using System;

namespace Fennovia.EXIF
{
    class Rational
    {
        private int n;
        private int d;

        public Rational(int n, int d)
        {
            this.n = n; this.d = d;
            simplify(ref this.n, ref this.d);
        }

        public Rational(uint n, uint d)
        {
            // Convert.ToInt32 throws OverflowException for any uint above int.MaxValue, so such a
            // pair cannot be built.
            this.n = Convert.ToInt32(n); this.d = Convert.ToInt32(d);
            simplify(ref this.n, ref this.d);
        }

        public Rational()
        {
            n = d = 0;
        }

        public string ToString(string sp)
        {
            if (sp == null) sp = "/";
            return n.ToString() +sp+ d.ToString();
        }

        public double ToDouble()
        {
            if (d == 0) return 0;
            return Math.Round((Convert.ToDouble(n) / Convert.ToDouble(d)),2);
        }

        private void simplify(ref int a, ref int b)
        {
            // A zero part skips reduction, so 0/5 stays 0/5; otherwise 4/6 gives euclid 2 and
            // becomes 2/3.
            if (a == 0 || b == 0) return;
            int c = euclid(a, b);
            a = a / c;
            b = b / c;
        }

        private int euclid(int a, int b)
        {
            if (b == 0) return a;
            return euclid(b, a % b);
        }

    }
}
