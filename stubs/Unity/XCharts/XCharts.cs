// Stand-in for XCharts (XCharts.Runtime): BarChart keeps its series data and x-axis labels as the
// game adds them. Nothing is drawn. A chart starts with one empty serie, and AddData adds the series
// up to the index it names (the scene's chart would have them configured).
using System.Collections.Generic;
using UnityEngine;

namespace XCharts.Runtime
{
    public class Serie
    {
        public float barWidth { get; set; }
        public readonly List<double> data = new List<double>();
    }

    public class BaseChart : MonoBehaviour
    {
        public List<Serie> series { get; } = new List<Serie> { new Serie() };
        public readonly List<string> xAxisData = new List<string>();

        public void AddXAxisData(string category) => xAxisData.Add(category);

        public void AddData(int serieIndex, double data)
        {
            while (series.Count <= serieIndex) series.Add(new Serie());
            series[serieIndex].data.Add(data);
        }

        /// <summary>Empties every serie and the x axis; the series themselves stay.</summary>
        public virtual void ClearData()
        {
            foreach (var s in series) s.data.Clear();
            xAxisData.Clear();
        }
    }

    public class BarChart : BaseChart { }
}
