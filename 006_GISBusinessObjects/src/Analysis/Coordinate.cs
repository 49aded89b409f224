using System;
using System.Text;

namespace GIS.BusinessObjects.Analysis
{
    /// <summary>
    /// Represents coordinates utilizing the decimal amounts of latitude,longitude and UTM.
    /// </summary>
    [Serializable]
    public class Coordinate : IEquatable<Coordinate>
    {
        #region Instance Fields

        private double _x;
        private double _y;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new <see cref="Coordinate"/> instance.
        /// </summary>
        public Coordinate(decimal x, decimal y)
        {
            // The decimal values are converted to double, so any precision beyond double is lost.
            _x = (double)x;
            _y = (double)y;
        }
        public Coordinate(double x, double y)
        {
            _x = x;
            _y = y;
        }
        public Coordinate(float x, float y)
        {
            _x = x;
            _y = y;
        }
        #endregion

        #region Instance Properties

        /// <summary>
        /// Easting in Decimal meters
        /// </summary>
        public double X
        {
            get { return _x; }
        }
        /// <summary>
        /// Northing in Decimal meters
        /// </summary>
        public double Y
        {
            get { return _y; }

        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Returns a string representing the coordinates as Y,X.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return ToString("N6");
        }

        /// <summary>
        /// Returns a string representing the coordinates as Y,X. The format is not applied.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public string ToString(string format)
        {
            // The output is Y then X, the same order that Parse reads, and the format argument is
            // ignored.
            StringBuilder sb = new StringBuilder();
            sb.Append(Y);
            sb.Append(",");
            sb.Append(X);
            return sb.ToString();
        }

        /// <summary>
        /// Parses a coordinate from a string formatted as Latitude, Longitude.
        /// </summary>
        /// <param name="value">A string containing a coordinate.</param>
        /// <returns>A <see cref="Coordinate"/> represented by the specified string.</returns>
        public static Coordinate Parse(string value)
        {
            // A null value raises an ApplicationException, while any other failure is wrapped in a
            // FormatException.
            if (value == null)
                throw new ApplicationException("value");

            try
            {
                string[] parts = value.Split(new Char[] { ',' });

                if (parts.Length != 2)
                    throw new FormatException("Missing data for points.");

                double y = Convert.ToDouble(parts[0].Trim());
                double x = Convert.ToDouble(parts[1].Trim());
                return new Coordinate(x, y);
            }
            catch (Exception ex)
            {
                throw new FormatException("Failed to parse coordinate.", ex);
            }
        }

        /// <summary>
        /// Determines whether or not the specified object is equal to this instance.
        /// </summary>
        /// <param name="obj">the object to compare with this instance.</param>
        /// <returns><b>true</b> if the specified object is equal to this instance; otherwise, <b>false</b>.</returns>
        public override bool Equals(Object obj)
        {
            return Equals(obj as Coordinate);
        }

        /// <summary>
        /// Determines whether or not the specified object is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="Coordinate"/> to compare to.</param>
        /// <returns><b>true</b> if the specified <b>Point</b> is equal to this instance, otherwise <b>false</b>.</returns>
        public bool Equals(Coordinate other)
        {
            if (other == null)
                return false;

           if(other.X == X && other.Y == Y)
               return true;
           else
               return false;
        }

        /// <summary>
        /// Returns the Int32 hash code with the respect to the value of this instance.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash is computed from X and Y, so Coordinates that are equal by value share a hash.
            // Zero is normalised so that 0.0 and -0.0, which compare equal, hash alike.
            double x = X == 0 ? 0.0 : X;
            double y = Y == 0 ? 0.0 : Y;
            return x.GetHashCode() ^ (y.GetHashCode() * 397);
        }
        #endregion
    }
}
