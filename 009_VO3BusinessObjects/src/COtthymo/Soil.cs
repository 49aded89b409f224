/*
 * Supplies soil hydraulic properties for each SoilTextureType from a static table of eleven rows,
 * built on first access. Static getters each return one field of the matching row. While the table
 * is built, length and rate values are multiplied by unit factors chosen from
 * Settings.Singleton.Unit, so the stored numbers are either metric or imperial. Because the
 * dictionary is cached, the unit in force at that first access decides the units for as long as
 * the static field lives, and changing the setting later does not rebuild it.
 */
using System.Collections.Generic;

namespace VO3.BusinessObjects.COtthymo
{
    /// <summary>
    /// Instances serve as the rows of the lookup table. The public setters let each row be filled
    /// by an object initializer, while the static getters read only the cached rows, never an
    /// instance a caller makes.
    /// </summary>
    public class Soil : ISoil
    {
        public SoilTextureType Texture { get; set; }
        public decimal TotalPorosity { get; set; }
        /// <summary>
        /// In every row, FieldCapacity and WiltingPoint are fractions below TotalPorosity, and
        /// WiltingPoint is below FieldCapacity.
        /// </summary>
        public decimal FieldCapacity { get; set; }
        public decimal WiltingPoint { get; set; }
        public decimal SaturatedHydaulicConductivity { get; set; }
        public decimal PercolationCoefficient { get; set; }
        public decimal WettingFrontSuctionHead { get; set; }
        public decimal SoilInfiltrationRate { get; set; }
        /// <summary>
        /// Left unset for five textures, so those rows keep the decimal default of 0.
        /// </summary>
        public decimal Seepage { get; set; }

        /// <summary>
        /// Holds the built table; null means it has not been built yet.
        /// </summary>
        private static Dictionary<SoilTextureType, Soil> _soilLookupTable;
        /// <summary>
        /// Only forwards to SoilLookup, so both names return the same cached dictionary.
        /// </summary>
        private static Dictionary<SoilTextureType, Soil> SoilLookupTable
        {
            get
            {
                return Soil.SoilLookup;
            }
        }

        private static Dictionary<SoilTextureType, Soil> SoilLookup
        {
            get
            {
                // The null check makes construction happen only once, and the unit factors below
                // are read only at this moment.
                if (_soilLookupTable == null)
                {

                    // Both factors are exactly 1 unless Unit is Imperial, so metric values are the
                    // literals as written. Unit_mm_inch turns the suction head (mm) and saturated K
                    // (mm/day) into in and in/day. Unit_m_ft turns the infiltration rate and seepage
                    // (m/hr) into ft/hr, and scales the percolation coefficient too. The vol/vol
                    // fractions take neither.
                    decimal Unit_mm_inch = Settings.Singleton.Unit == Unit.Imperial ? 0.0393700787M : new decimal(1);
                    // With Imperial, Sand seepage 0.005 becomes 0.005 × 3.28084 = 0.0164042; with
                    // any other unit it stays 0.005.
                    decimal Unit_m_ft = Settings.Singleton.Unit == Unit.Imperial ? 3.28084M : new decimal(1);

                    _soilLookupTable = new Dictionary<SoilTextureType, Soil>();

                    // Saturated conductivity is written as an inches-per-hour figure times 25.4
                    // and 24. For Sand this gives 4.74 × 25.4 × 24 = 2889.504 mm/day in metric,
                    // and multiplying by 0.0393700787 gives about 113.76 in/day. The infiltration
                    // rate 11.4 × 0.001 gives 0.0114 before the length factor is applied.
                    _soilLookupTable.Add(SoilTextureType.Sand, new Soil()
                    {
                        Texture = SoilTextureType.Sand,
                        TotalPorosity = 0.437M,
                        FieldCapacity = 0.062M,
                        WiltingPoint = 0.024M,
                        SaturatedHydaulicConductivity = 4.74M * 25.4M * 24M*Unit_mm_inch,
                        PercolationCoefficient = 4.49M *Unit_m_ft,
                        WettingFrontSuctionHead = 49.0M *Unit_mm_inch,
                        SoilInfiltrationRate = 11.4M * 0.001M *Unit_m_ft,
                        Seepage = 0.005M *Unit_m_ft
                    });

                    // LoamySand, like SiltLoam, SandyClayLoam, SiltyClayLoam and SandyClay, sets
                    // no Seepage, so getSeepage returns 0 for it.
                    _soilLookupTable.Add(SoilTextureType.LoamySand, new Soil()
                    {
                        Texture = SoilTextureType.LoamySand,
                        TotalPorosity = 0.437M,
                        FieldCapacity = 0.105M,
                        WiltingPoint = 0.047M,
                        SaturatedHydaulicConductivity = 1.18M * 25.4M * 24M*Unit_mm_inch,
                        PercolationCoefficient = 3.59M *Unit_m_ft,
                        WettingFrontSuctionHead = 61.2M *Unit_mm_inch,
                        SoilInfiltrationRate = 11.4M * 0.001M *Unit_m_ft
                    });

                    _soilLookupTable.Add(SoilTextureType.SandyLoam, new Soil()
                    {
                        Texture = SoilTextureType.SandyLoam,
                        TotalPorosity = 0.453M,
                        FieldCapacity = 0.190M,
                        WiltingPoint = 0.085M,
                        SaturatedHydaulicConductivity = 0.43M * 25.4M * 24M*Unit_mm_inch,
                        PercolationCoefficient = 1.98M * Unit_m_ft,
                        WettingFrontSuctionHead = 109.9M *Unit_mm_inch,
                        SoilInfiltrationRate = 11.4M * 0.001M *Unit_m_ft,
                        Seepage = 0.025M *Unit_m_ft
                    });

                    // Loam and the four loam textures after it use an infiltration rate of 5.1 ×
                    // 0.001 = 0.0051, while SandyClay, SiltyClay and Clay use 0.0015; the three
                    // sandier textures above use 0.0114.
                    _soilLookupTable.Add(SoilTextureType.Loam, new Soil()
                    {
                        Texture = SoilTextureType.Loam,
                        TotalPorosity = 0.463M,
                        FieldCapacity = 0.232M,
                        WiltingPoint = 0.116M,
                        SaturatedHydaulicConductivity = 0.13M * 25.4M * 24M*Unit_mm_inch,
                        PercolationCoefficient = 0.73M *Unit_m_ft,
                        WettingFrontSuctionHead = 88.9M *Unit_mm_inch,
                        SoilInfiltrationRate = 5.1M * 0.001M *Unit_m_ft,
                        Seepage = 0.013M *Unit_m_ft
                    });

                    _soilLookupTable.Add(SoilTextureType.SiltLoam, new Soil()
                    {
                        Texture = SoilTextureType.SiltLoam,
                        TotalPorosity = 0.501M,
                        FieldCapacity = 0.284M,
                        WiltingPoint = 0.135M,
                        SaturatedHydaulicConductivity =0.26M * 25.4M * 24M*Unit_mm_inch,
                        PercolationCoefficient = 0.48M *Unit_m_ft,
                        WettingFrontSuctionHead = 166.8M *Unit_mm_inch,
                        SoilInfiltrationRate = 5.1M * 0.001M *Unit_m_ft
                    });

                    _soilLookupTable.Add(SoilTextureType.SandyClayLoam, new Soil()
                    {
                        Texture = SoilTextureType.SandyClayLoam,
                        TotalPorosity = 0.398M,
                        FieldCapacity = 0.244M,
                        WiltingPoint = 0.136M,
                        SaturatedHydaulicConductivity = 0.06M * 25.4M * 24M*Unit_mm_inch,
                        PercolationCoefficient = 0.31M *Unit_m_ft,
                        WettingFrontSuctionHead = 218.4M *Unit_mm_inch,
                        SoilInfiltrationRate = 5.1M * 0.001M *Unit_m_ft
                    });

                    _soilLookupTable.Add(SoilTextureType.ClayLoam, new Soil()
                    {
                        Texture = SoilTextureType.ClayLoam,
                        TotalPorosity = 0.464M,
                        FieldCapacity = 0.310M,
                        WiltingPoint = 0.187M,
                        SaturatedHydaulicConductivity = 0.04M * 25.4M * 24M*Unit_mm_inch,
                        PercolationCoefficient = 0.18M *Unit_m_ft,
                        WettingFrontSuctionHead = 208.7M *Unit_mm_inch,
                        SoilInfiltrationRate = 5.1M * 0.001M *Unit_m_ft,
                        Seepage = 0.008M *Unit_m_ft
                    });

                    _soilLookupTable.Add(SoilTextureType.SiltyClayLoam, new Soil()
                    {
                        Texture = SoilTextureType.SiltyClayLoam,
                        TotalPorosity = 0.471M,
                        FieldCapacity = 0.342M,
                        WiltingPoint = 0.210M,
                        SaturatedHydaulicConductivity = 0.04M * 25.4M * 24M*Unit_mm_inch,
                        PercolationCoefficient = 0.23M *Unit_m_ft,
                        WettingFrontSuctionHead = 273.0M *Unit_mm_inch,
                        SoilInfiltrationRate = 5.1M * 0.001M *Unit_m_ft
                    });

                    _soilLookupTable.Add(SoilTextureType.SandyClay, new Soil()
                    {
                        Texture = SoilTextureType.SandyClay,
                        TotalPorosity = 0.430M,
                        FieldCapacity = 0.321M,
                        WiltingPoint =0.221M,
                        SaturatedHydaulicConductivity = 0.02M * 25.4M * 24M*Unit_mm_inch,
                        PercolationCoefficient = 0.03M *Unit_m_ft,
                        WettingFrontSuctionHead = 239.0M *Unit_mm_inch,
                        SoilInfiltrationRate = 1.5M * 0.001M *Unit_m_ft
                    });

                    _soilLookupTable.Add(SoilTextureType.SiltyClay, new Soil()
                    {
                        Texture = SoilTextureType.SiltyClay,
                        TotalPorosity = 0.479M,
                        FieldCapacity = 0.371M,
                        WiltingPoint = 0.251M,
                        SaturatedHydaulicConductivity = 0.02M * 25.4M * 24M*Unit_mm_inch,
                        PercolationCoefficient = 0.15M *Unit_m_ft,
                        WettingFrontSuctionHead = 292.1M *Unit_mm_inch,
                        SoilInfiltrationRate = 1.5M * 0.001M *Unit_m_ft,
                        Seepage = 0.0025M *Unit_m_ft
                    });

                    // Clay has the smallest nonzero seepage, 0.00005 in metric or about 0.000164
                    // in imperial, and the same 0.03 percolation coefficient as SandyClay.
                    _soilLookupTable.Add(SoilTextureType.Clay, new Soil()
                    {
                        Texture = SoilTextureType.Clay,
                        TotalPorosity = 0.475M,
                        FieldCapacity = 0.378M,
                        WiltingPoint = 0.265M,
                        SaturatedHydaulicConductivity = 0.01M * 25.4M * 24M*Unit_mm_inch,
                        PercolationCoefficient = 0.03M *Unit_m_ft,
                        WettingFrontSuctionHead = 316.2M *Unit_mm_inch,
                        SoilInfiltrationRate = 1.5M * 0.001M *Unit_m_ft,
                        Seepage = 0.00005M *Unit_m_ft
                    });
                }
                return _soilLookupTable;
            }
        }

        /// <summary>
        /// Each getter indexes the cached table by texture and returns one field as stored, since
        /// unit conversion already happened at build time. A texture with no row makes the indexer
        /// throw KeyNotFoundException.
        /// </summary>
        public static decimal getTotalPorosity(SoilTextureType texture)
        {
            return Soil.SoilLookupTable[texture].TotalPorosity;
        }
        public static decimal getFieldCapacity(SoilTextureType texture)
        {
            return Soil.SoilLookupTable[texture].FieldCapacity;
        }
        public static decimal getWiltingPoint(SoilTextureType texture)
        {
            return Soil.SoilLookupTable[texture].WiltingPoint;
        }
        /// <summary>
        /// Returns mm/day in metric or in/day in imperial; for example, Loam gives 0.13 × 25.4 × 24
        /// = 79.248 in metric.
        /// </summary>
        public static decimal getSaturatedHydraulicConductivity(SoilTextureType texture)
        {
            return Soil.SoilLookupTable[texture].SaturatedHydaulicConductivity;
        }
        public static decimal getPercolationCoefficient(SoilTextureType texture)
        {
            return Soil.SoilLookupTable[texture].PercolationCoefficient;
        }
        public static decimal getInfiltrationRate(SoilTextureType texture)
        {
            return Soil.SoilLookupTable[texture].SoilInfiltrationRate;
        }
        public static decimal getWettingFrontSuctionHead(SoilTextureType texture)
        {
            return Soil.SoilLookupTable[texture].WettingFrontSuctionHead;
        }
        /// <summary>
        /// Returns 0 for the five textures whose rows omit Seepage; only a texture with no row at
        /// all throws.
        /// </summary>
        public static decimal getSeepage(SoilTextureType texture)
        {
            return Soil.SoilLookupTable[texture].Seepage;
        }
    }
}
