/*
 * Reduces a polyline by repeatedly dropping the interior vertex whose triangle with its two
 * neighbours has the smallest area. Points are added with AddValue. Simplify then scores each
 * interior vertex with CalculateArea and keeps the vertices in a C5 min-heap. After each removal
 * it rescores the two neighbours through their heap handles, and it stops once NumberOfPoints or
 * fewer remain. The first and last points are never removed. Simplify edits and returns the same
 * internal list, so a later call continues from the reduced line.
 */
using System;
using System.Collections.Generic;
using ThirdParty.Logger;

namespace GIS.BusinessObjects
{
    public class SimplifyLine
    {

        public int NumberOfPoints { get; set; }

        public class PointXYValue : IComparable
        {
            public double X;
            public double Y;
            public double Value;

            /// <summary>
            /// A priority queue handle
            /// </summary>
            public C5.IPriorityQueueHandle<PointXYValue> Handler;
            

            public int CompareTo(object obj)
            {
                var other = obj as PointXYValue;
                // A null or non-point argument counts as smaller, so this instance sorts after it.
                return other == null ? 1 : Value.CompareTo(other.Value);
            }
        }

        /// <summary>
        /// Comparer for point value through area
        /// </summary>
        class PointValueComparer : IComparer<PointXYValue>
        {

            public int Compare(PointXYValue x, PointXYValue y)
            {
                if (x != null && y != null)
                {
                    return x.Value.CompareTo(y.Value);
                }

                return -1;
            }
        }
        
        private List<PointXYValue> points = new List<PointXYValue>();

        public SimplifyLine(int numberOfPoints = 20)
        {
            NumberOfPoints = numberOfPoints;
        }


        public void AddValue(double x, double y)
        {
            points.Add(new PointXYValue { X = x, Y = y });
        }


        public void ClearPoints()
        {
            points.Clear();
        }

        public IEnumerable<PointXYValue> Simplify()
        {

            

            C5.IntervalHeap<PointXYValue> heapPoints = new C5.IntervalHeap<PointXYValue>(new PointValueComparer());
            Dictionary<PointXYValue, C5.IPriorityQueueHandle<PointXYValue>> handlers =
                new Dictionary<PointXYValue, C5.IPriorityQueueHandle<PointXYValue>>();
            double maxArea = 0.0;
          
            try
            {
                // grab all heap point except the first and end.
                for (int index = 1; index < points.Count - 1; index++)
                {

                    var pointXYValue = points[index];
                    pointXYValue.Value = CalculateArea(index);
                    // The heap writes the new handle into Handler through the ref, and the
                    // dictionary keeps it for later Replace calls.
                    heapPoints.Add(ref pointXYValue.Handler, pointXYValue);
                    handlers.Add(pointXYValue, pointXYValue.Handler);
                }
                
                
                while (points.Count > NumberOfPoints)
                {
                    PointXYValue lowerPoint = heapPoints.DeleteMin();
                    var handler = handlers[lowerPoint];
                    var removedIndex = points.IndexOf(lowerPoint);
                    var previousPoint = points[removedIndex - 1];
                    var nextPoint = points[removedIndex + 1];
                    // Rescored neighbours are raised to at least the largest area removed so far,
                    // so the scores taken off the heap never decrease.
                    maxArea = Math.Max(maxArea, lowerPoint.Value);
                    points.Remove(lowerPoint);

                    // End points were never put in the heap, so this check skips them and keeps
                    // CalculateArea from indexing outside the list.
                    if (handlers.ContainsKey(previousPoint))
                    {
                        previousPoint.Value = Math.Max(maxArea,
                            CalculateArea(removedIndex - 1));
                        heapPoints.Replace(handlers[previousPoint], previousPoint);
                    }

                    if (handlers.ContainsKey(nextPoint))
                    {
                        // After the removal, the next point has shifted down to removedIndex.
                        nextPoint.Value = Math.Max(maxArea, CalculateArea(removedIndex));
                        heapPoints.Replace(handlers[nextPoint], nextPoint);
                    }
                }

            }
            catch (Exception e)
            {
                // If NumberOfPoints is below 2, the heap empties and DeleteMin throws, so the
                // partly reduced list is returned.
                Logger.Log.Debug(e);
            }
            return points;
        }



        private double CalculateArea(int index)
        {
            var p1 = points[index - 1];
            var p2 = points[index];
            var p3 = points[index + 1];

            // This is half the absolute shoelace determinant, which is the triangle's area. For
            // example, (0,0),(1,1),(2,0) gives |0·1 + 1·0 + 2·(−1)|/2 = 1. The index must lie
            // between 1 and Count−2.
            return Math.Abs(p1.X*(p2.Y - p3.Y) + p2.X*(p3.Y - p1.Y) + p3.X*(p1.Y - p2.Y))/2;
        }
    }
}
