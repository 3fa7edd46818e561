using System;

namespace Dravetix
{
    /// <summary>
    /// A column whose rows grow by a fixed step: row r is worth Base + Gradient * r. Used for
    /// rising prices, such as the n-th heart bought. It sits in namespace Dravetix, where its
    /// user looks for it.
    /// </summary>
    public class GradientDataColumn
    {
        public double Base { get; set; }
        public double Gradient { get; set; }

        public double GetValue(int row)
        {
            return Base + Gradient * Math.Max(0, row);
        }

        /// <summary>
        /// The sum of count rows from startRow on: the price of count more items when startRow
        /// are owned. Example: Base 10, Gradient 5, (2, 2) gives 20 + 25 = 45.
        /// </summary>
        public double GetValue(int startRow, int count)
        {
            double sum = 0;
            for (int i = 0; i < count; i++)
            {
                sum += GetValue(startRow + i);
            }
            return sum;
        }

        /// <summary>
        /// The row reached from startRow by paying rows while amount lasts. Example: Base 10,
        /// Gradient 5, (2, 50) pays rows 2 and 3 (45) and gives 4.
        /// </summary>
        public int CalculateRowIndex(int startRow, long amount)
        {
            int row = Math.Max(0, startRow);
            double left = amount;
            while (true)
            {
                double price = GetValue(row);
                if (price <= 0 || price > left)
                {
                    return row;
                }
                left -= price;
                row++;
            }
        }
    }
}
