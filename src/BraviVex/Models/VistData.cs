/*
 * Holds one ВИСТ measurement row for display and export. Each property setter stores the value and
 * raises PropertyChanged with the property's name, and it skips both steps when the new value
 * equals the old one.
 */
using System;
using System.ComponentModel;

namespace BraviVex.Models
{
    /// <summary>
    /// The field types mirror the VIST columns, except FREQUENCY, which is a double here while the
    /// loader unboxes a float.
    /// </summary>
    public class VistData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private DateTime _measureTime;
        private int _num;
        private string _mode;
        private double _frequency;
        private int _noise;
        private string _msrParam;
        private string _comment;

        /// <summary>
        /// Дата, время
        /// </summary>
        public DateTime MeasureTime
        {
            get { return _measureTime; }
            set
            {
                // The static DateTime.Equals compares ticks and ignores Kind, so a UTC value and a
                // local value with the same ticks count as equal and raise nothing.
                if (DateTime.Equals(_measureTime, value)) return;
                _measureTime = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(MeasureTime)));
            }
        }

        /// <summary>
        /// Номер
        /// </summary>
        public int Num
        {
            get { return _num; }
            set
            {
                if (_num == value) return;
                _num = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Num)));
            }
        }

        /// <summary>
        /// Режим
        /// </summary>
        public string Mode
        {
            get { return _mode; }
            set
            {
                // The comparison is ordinal, so strings that differ only in case or trailing
                // spaces count as different: changing "A" to "A " still notifies, while null to
                // null does not.
                if (string.Equals(_mode, value, StringComparison.Ordinal)) return;
                _mode = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Mode)));
            }
        }

        /// <summary>
        /// Частота
        /// </summary>
        public double FREQUENCY
        {
            get { return _frequency; }
            set
            {
                // This is an exact double comparison; NaN never equals itself, so assigning NaN
                // again raises PropertyChanged every time.
                if (_frequency == value) return;
                _frequency = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(FREQUENCY)));
            }
        }

        /// <summary>
        /// Помехи %
        /// </summary>
        public int NOISE
        {
            get { return _noise; }
            set
            {
                if (_noise == value) return;
                _noise = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(NOISE)));
            }
        }

        /// <summary>
        /// Параметр
        /// </summary>
        public string MSR_PARAM
        {
            get { return _msrParam; }
            set
            {
                if (string.Equals(_msrParam, value, StringComparison.Ordinal)) return;
                _msrParam = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(MSR_PARAM)));
            }
        }

        /// <summary>
        /// Комментарий
        /// </summary>
        public string Comment
        {
            get { return _comment; }
            set
            {
                if (string.Equals(_comment, value, StringComparison.Ordinal)) return;
                _comment = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Comment)));
            }
        }

        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // With no subscribers, the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
