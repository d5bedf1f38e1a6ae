// Stand-in for Data Bind's Property / Property<T> (the Data Bind library is not here): plain C#, headless.
using System;
using System.Collections.Generic;

namespace Slash.Unity.DataBind.Core.Data
{
    /// <summary>Non-generic face of a Property, so a path can be watched without knowing T.</summary>
    public abstract class Property
    {
        /// <summary>Raised after the value changed (not when the same value is set again).</summary>
        public event Action ValueChanged;

        internal abstract object ValueObject { get; set; }

        internal abstract Type ValueType { get; }

        protected void OnValueChanged()
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged();
            }
        }
    }

    public class Property<T> : Property
    {
        private T value;

        public Property()
        {
        }

        public Property(T value)
        {
            this.value = value;
        }

        public T Value
        {
            get { return this.value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    return;
                }
                this.value = value;
                this.OnValueChanged();
            }
        }

        internal override object ValueObject
        {
            get { return this.value; }
            set { this.Value = (T)value; }
        }

        internal override Type ValueType
        {
            get { return typeof(T); }
        }
    }
}
