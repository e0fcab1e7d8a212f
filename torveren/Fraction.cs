/*
 * Formats signed and unsigned fractions as reduced text such as "3/4", "5" or "0". The
 * constructors only store the two values. All normalization happens in ToString on local copies,
 * which pass through Reduce and then GCD, so the stored fields never change.
 */
using System;

namespace torveren
{
    public class Fraction
    {
        private int _numer;
        private int _denom;

        public Fraction(int numer, int denom)
        {
            this._numer = numer;
            this._denom = denom;
        }// constructor

        public override string ToString()
        {
            int num = _numer;
            // A zero denominator is read as 1, so 7/0 prints as "7". It also keeps a zero out of
            // GCD.
            int den = _denom == 0 ? 1 : _denom;
            // Moves the sign onto the numerator so Reduce gets a positive denominator: 6/-8
            // becomes -6/8, which reduces to "-3/4".
            if (den < 0)
            {
                num = num * -1;
                den = den * -1;
            }// if

            Reduce(ref num, ref den);
            string s;
            if (num == 0)
                s = "0";
            else if (den == 1)
                s = num + "";
            else
                s = num + "/" + den;
            return s;
        }// ToString()

        private static void Reduce(ref int numer, ref int denom)
        {
            // A zero numerator is left alone because the subtraction loop in GCD never ends when
            // one argument is zero.
            if (numer != 0)
            {
                int gcf = GCD(Math.Abs(numer), denom);
                numer = numer / gcf;
                denom = denom / gcf;
            }// if
        }// Reduce()

        /// <summary>
        /// Euclid's algorithm by repeated subtraction, so both arguments must be positive. Example:
        /// (6, 8) → (6, 2) → (4, 2) → (2, 2), returning 2.
        /// </summary>
        private static int GCD(int num1, int num2)
        {
            while (num1 != num2)
            {
                if (num1 > num2)
                    num1 = num1 - num2;
                else
                    num2 = num2 - num1;
            }// while
            return num1;
        }// GCD()

    }// class Fraction

    public class UFraction
    {
        private uint _numer;
        private uint _denom;

        public UFraction(uint numer, uint denom)
        {
            this._numer = numer;
            this._denom = denom;
        }// constructor

        public override string ToString()
        {
            uint num = _numer;
            // As in Fraction, a zero denominator is read as 1. Unsigned values need no sign step.
            uint den = _denom == 0 ? 1 : _denom;
            Reduce(ref num, ref den);
            string s;
            if (num == 0)
                s = "0";
            else if (den == 1)
                s = num + "";
            else
                s = num + "/" + den;
            return s;
        }// ToString()

        private static void Reduce(ref uint numer, ref uint denom)
        {
            if (numer != 0)
            {
                uint gcf = GCD(numer, denom);
                numer = numer / gcf;
                denom = denom / gcf;
            }// if
        }// Reduce()

        private static uint GCD(uint num1, uint num2)
        {
            while (num1 != num2)
            {
                if (num1 > num2)
                    num1 = num1 - num2;
                else
                    num2 = num2 - num1;
            }// while
            return num1;
        }// GCD()

    }// class UFraction

}// namespace torveren
