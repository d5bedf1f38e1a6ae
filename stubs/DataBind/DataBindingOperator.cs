// Stand-in for Data Bind's common base of setters and providers (the Data Bind library is not here): plain C#, headless.
using System.Collections.Generic;
using UnityEngine;

namespace Slash.Unity.DataBind.Core.Presentation
{
    /// <summary>A component that owns data bindings and reacts when any of them changes.</summary>
    public abstract class DataBindingOperator : MonoBehaviour
    {
        private readonly List<DataBinding> bindings = new List<DataBinding>();

        /// <summary>True while the bindings are listened to.</summary>
        protected bool isMonitoringChanges;

        /// <summary>The context above changed (ContextHolder.Context was set): re-read the bindings.</summary>
        public virtual void OnContextChanged()
        {
            foreach (DataBinding binding in this.bindings)
            {
                binding.OnContextChanged();
            }
            if (this.isMonitoringChanges)
            {
                this.OnBindingValuesChanged();
            }
        }

        /// <summary>Registers a binding; if monitoring already runs it starts at once and the value is passed on.</summary>
        protected void AddBinding(DataBinding binding)
        {
            if (binding == null || this.bindings.Contains(binding))
            {
                return;
            }
            this.bindings.Add(binding);
            binding.SetOwner(this);
            binding.ValueChanged += this.OnBindingValueChanged;
            if (this.isMonitoringChanges)
            {
                binding.Init(this);
                this.OnBindingValuesChanged();
            }
        }

        protected bool HasBinding(DataBinding binding)
        {
            return binding != null && this.bindings.Contains(binding);
        }

        /// <summary>Starts listening to every binding and passes the current values on once.</summary>
        protected void StartMonitoringChanges()
        {
            if (this.isMonitoringChanges)
            {
                return;
            }
            this.isMonitoringChanges = true;
            foreach (DataBinding binding in this.bindings)
            {
                binding.Init(this);
            }
            this.OnBindingValuesChanged();
        }

        protected void StopMonitoringChanges()
        {
            if (!this.isMonitoringChanges)
            {
                return;
            }
            this.isMonitoringChanges = false;
            foreach (DataBinding binding in this.bindings)
            {
                binding.Deinit();
            }
        }

        /// <summary>A binding's value changed, or monitoring started.</summary>
        internal abstract void OnBindingValuesChanged();

        private void OnBindingValueChanged(object newValue)
        {
            if (this.isMonitoringChanges)
            {
                this.OnBindingValuesChanged();
            }
        }
    }
}
