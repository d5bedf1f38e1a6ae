// Stand-in for Data Bind's SingleSetter (the Data Bind library is not here): plain C#, headless.
using Slash.Unity.DataBind.Core.Presentation;

namespace Slash.Unity.DataBind.Foundation.Setters
{
    /// <summary>Passes one bound value (Data), converted to T, to OnValueChanged: at start and on every change.</summary>
    public abstract class SingleSetter<T> : DataBindingOperator
    {
        public DataBinding Data;

        /// <summary>When false the setter keeps listening while disabled.</summary>
        public bool StopWhenDisabled = true;

        protected abstract void OnValueChanged(T newValue);

        protected virtual void Awake()
        {
            this.AddBinding(this.Data);
        }

        protected virtual void OnEnable()
        {
            this.StartMonitoringChanges();
        }

        protected virtual void OnDisable()
        {
            if (this.StopWhenDisabled)
            {
                this.StopMonitoringChanges();
            }
        }

        internal override void OnBindingValuesChanged()
        {
            if (this.HasBinding(this.Data))
            {
                this.OnValueChanged(this.Data.GetValue<T>());
            }
        }
    }
}
