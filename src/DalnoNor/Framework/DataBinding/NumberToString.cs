/*
 * Converters turn a bound value into another object; NumberToString passes the value through
 * string.Format with the Format pattern, so the default "{0}" yields the value's plain string
 * form.
 */
using UnityEngine;

namespace DalnoNor.Framework.DataBinding {
    public abstract class DataTypeConverter : MonoBehaviour {
        public abstract object Convert(object data);
    }

    public class NumberToString : DataTypeConverter {
        public string Format = "{0}";

        public override object Convert(object data) {
            return string.Format(Format, data);
        }
    }
}
