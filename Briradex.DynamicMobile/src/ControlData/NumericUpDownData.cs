using System;
using System.Xml.Serialization;

namespace Briradex.DynamicMobile.ControlData
{
    /// <summary>
    /// Value, decimal places and range of a numeric up-down control.
    /// </summary>
    [Serializable]
    public class NumericUpDownData
    {
        public NumericUpDownData()
        {
            Maximum = 100;
        }

        public NumericUpDownData(decimal value, int decimals, decimal min, decimal max)
        {
            Value = value;
            DecimalPlaces = decimals;
            Minimum = min;
            Maximum = max;
        }

        [XmlAttribute()]
        public decimal Value { get; set; }

        [XmlAttribute()]
        public int DecimalPlaces { get; set; }

        [XmlAttribute()]
        public decimal Minimum { get; set; }

        [XmlAttribute()]
        public decimal Maximum { get; set; }

        /// <summary>
        /// A plain number keeps its own decimal places and has no range limit.
        /// </summary>
        public static explicit operator NumericUpDownData(decimal value)
        {
            return new NumericUpDownData(value, (decimal.GetBits(value)[3] >> 16) & 0xFF, decimal.MinValue, decimal.MaxValue);
        }
    }
}
