/*
 * Holds one measurement record; the two effort values are stored as given and reported in the unit
 * held by Unit: unchanged for MPa, or scaled by a fixed factor and rounded to an integer for KgS.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PropertyChanged;

namespace BraviVex.Models
{
    public class InkData : INotifyPropertyChanged
    {
        /// <summary>
        /// Multiplier applied to a stored effort when Unit is KgS.
        /// </summary>
        private const double _convertFactor = 10.197162;

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime MeasureTime { get; set; }
        public int Num { get; set; }
        public double REINF_LENGTH { get; set; }
        public int REINF_DIAMETER { get; set; }

        public UnitType Unit { get; set; }

        private int _projEffort;
        public int PROJ_EFFORT { 
            get {
                switch (Unit)
                {
                    case UnitType.MPa:
                        return _projEffort;
                    
                    case UnitType.KgS:
                        // For example, a stored 50 gives 50 × 10.197162 = 509.8581, which
                        // Convert.ToInt32 rounds to 510.
                        return Convert.ToInt32(_projEffort * _convertFactor);
                    default:
                        // Any Unit value other than MPa or KgS makes reading the effort throw.
                        throw new Exception();
                }
            }
            set
            {
                // Stores the raw value, and conversion happens only on read, so changing Unit
                // later changes what the getter returns.
                _projEffort = value;
            }
        }
        private int _msrEffort;
        public int MSR_EFFORT { 
            get
            {
                switch (Unit)
                {
                    case UnitType.MPa:
                        return _msrEffort;

                    case UnitType.KgS:
                        // Same scaling and rounding as PROJ_EFFORT.
                        return Convert.ToInt32(_msrEffort * _convertFactor);
                    default:
                        throw new Exception();
                }
            }
            set
            {
                _msrEffort = value;
            }
        }
        public double EFFORT_ERROR { get; set; }
        public double DELTA_LENGTH { get; set; }
        public double FREQUENCY { get; set; }
        public int NOISE { get; set; }
        public string Comment { get; set; }
    }
}
