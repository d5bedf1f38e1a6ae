// Stand-in for Data Bind's DataProvider (the Data Bind library is not here): plain C#, headless.
using System;

namespace Slash.Unity.DataBind.Core.Presentation
{
    /// <summary>
    ///   Computes a value from its own bindings. Subclasses register bindings from their own Awake; this base
    ///   has no Awake and starts listening in OnEnable.
    /// </summary>
    public abstract class DataProvider : DataBindingOperator
    {
        public abstract object Value { get; }

        /// <summary>Raised by OnValueChanged; bindings of type Provider listen to it.</summary>
        internal event Action<object> ValueChanged;

        /// <summary>Called when any added binding or the context changes (and when monitoring starts).</summary>
        protected abstract void UpdateValue();

        protected void OnValueChanged(object newValue)
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged(newValue);
            }
        }

        protected virtual void OnEnable()
        {
            this.StartMonitoringChanges();
        }

        protected virtual void OnDisable()
        {
            this.StopMonitoringChanges();
        }

        protected virtual void Start()
        {
        }

        internal override void OnBindingValuesChanged()
        {
            this.UpdateValue();
        }
    }
}
