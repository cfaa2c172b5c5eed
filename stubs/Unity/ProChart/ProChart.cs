// Stand-in for CP.ProChart: BarChart and PieChart keep the values the game sets (SetValues), with
// Spacing and Thickness; ChartData1D/2D are growable value tables. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace CP.ProChart
{
    public class ChartData1D
    {
        readonly List<float> values = new List<float>();
        public int Length => values.Count;

        /// <summary>Setting past the end grows the table with zeros.</summary>
        public float this[int i]
        {
            get => values[i];
            set { while (values.Count <= i) values.Add(0); values[i] = value; }
        }
    }

    public class ChartData2D
    {
        readonly List<List<float>> rows = new List<List<float>>();
        public int Rows => rows.Count;
        public int Columns { get; private set; }

        /// <summary>Setting past the end grows the table with zeros.</summary>
        public float this[int row, int column]
        {
            get => column < rows[row].Count ? rows[row][column] : 0;
            set
            {
                while (rows.Count <= row) rows.Add(new List<float>());
                var r = rows[row];
                while (r.Count <= column) r.Add(0);
                r[column] = value;
                if (column >= Columns) Columns = column + 1;
            }
        }
    }

    public class BarChart : MonoBehaviour
    {
        public float Spacing { get; set; }
        public float Thickness { get; set; }
        public ChartData2D Values { get; private set; }
        public void SetValues(ref ChartData2D values) => Values = values;
    }

    public class PieChart : MonoBehaviour
    {
        public ChartData1D Values { get; private set; }
        public void SetValues(ref ChartData1D values) => Values = values;
    }
}
