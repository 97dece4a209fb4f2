using System;
using System.Collections.Generic;

namespace RalneLio
{
    /// <summary>
    /// Statystyka jednego parametru: wartość średnia, odchylenie standardowe i błędy grube
    /// </summary>
    public class Stats
    {
        private double _mean;
        private double _deviation;
        private List<int> _indError = new List<int>();

        /// <summary>
        /// Obliczanie średniej, odchylenia standardowego z próby i błędów grubych
        /// </summary>
        public void Calculate(double[] data)
        {
            _indError.Clear();
            Average(data, -1, out _mean, out _deviation);

            // A value is a gross error when it lies more than three standard deviations from the
            // mean of the other values, both computed without it; two or fewer values give none.
            if (data.Length < 3)
                return;
            for (int i = 0; i < data.Length; i++)
            {
                double mean, deviation;
                Average(data, i, out mean, out deviation);
                if (Math.Abs(data[i] - mean) > 3 * deviation)
                    _indError.Add(i);
            }
        }

        /// <summary>
        /// Average and sample standard deviation of data without the value at index skip (-1:
        /// all values). A single value has a deviation of 0.
        /// </summary>
        private static void Average(double[] data, int skip, out double mean, out double deviation)
        {
            int n = 0;
            double sum = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (i == skip) continue;
                sum += data[i];
                n++;
            }
            mean = sum / n;

            double sum2 = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (i == skip) continue;
                sum2 += (data[i] - mean) * (data[i] - mean);
            }
            deviation = n > 1 ? Math.Sqrt(sum2 / (n - 1)) : 0;
        }

        /// <summary>
        /// Wynik w postaci "średnia ± odchylenie jednostka", np. "12.346 ± 0.120 [kN]" dla prec "F3"
        /// </summary>
        public string ResultToString(string prec, string unit)
        {
            return String.Format("{0:" + prec + "} ± {1:" + prec + "} " + unit, _mean, _deviation);
        }

        /// <summary>
        /// Indeksy błędów grubych w tablicy danych
        /// </summary>
        public List<int> IndError
        {
            get { return _indError; }
        }
    }
}
