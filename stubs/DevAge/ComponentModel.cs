// Stand-in for DevAge.ComponentModel, written from this project's callers: the event arguments
// an editor's value conversion passes through its overridable steps.
using System;

namespace DevAge.ComponentModel
{
    public enum ConvertingStatus
    {
        /// <summary>Not converted yet: the default conversion still runs.</summary>
        Converting,
        /// <summary>Converted: Value holds the result and the default conversion is skipped.</summary>
        Completed,
        /// <summary>The value cannot be converted.</summary>
        Error
    }

    public class ConvertingObjectEventArgs : EventArgs
    {
        public ConvertingObjectEventArgs(object value, Type destinationType)
        {
            Value = value;
            DestinationType = destinationType;
            ConvertingStatus = ConvertingStatus.Converting;
        }

        public object Value { get; set; }

        public Type DestinationType { get; set; }

        public ConvertingStatus ConvertingStatus { get; set; }
    }
}
