// Stand-in for Data Bind's DataBinding (the Data Bind library is not here): plain C#, headless.
using System;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Utils;
using UnityEngine;

namespace Slash.Unity.DataBind.Core.Presentation
{
    /// <summary>
    ///   One bound value: a path on the context of the nearest ContextHolder above the owner, a provider's
    ///   value, or a constant string.
    /// </summary>
    [Serializable]
    public class DataBinding
    {
        public enum DataBindingType
        {
            Context,
            Provider,
            Constant
        }

        public DataBindingType Type;

        /// <summary>Dotted path from the context; empty means the context itself.</summary>
        public string Path;

        public DataProvider Provider;

        public string Constant;

        [NonSerialized]
        private MonoBehaviour owner;

        [NonSerialized]
        private IDisposable contextListener;

        [NonSerialized]
        private DataProvider observedProvider;

        [NonSerialized]
        private bool monitoring;

        /// <summary>Raised with the new value while the binding is initialised (between Init and Deinit).</summary>
        [field: NonSerialized]
        public event Action<object> ValueChanged;

        /// <summary>The current value, read when asked.</summary>
        public object Value
        {
            get
            {
                switch (this.Type)
                {
                    case DataBindingType.Provider:
                        return this.Provider != null ? this.Provider.Value : null;
                    case DataBindingType.Constant:
                        return this.Constant;
                    default:
                        object context = this.FindContext();
                        return context != null ? PathAccess.Resolve(context, this.Path, false) : null;
                }
            }
        }

        public T GetValue<T>()
        {
            return (T)ReflectionUtils.ConvertValue(this.Value, typeof(T));
        }

        /// <summary>Sets the owner (whose nearest ContextHolder gives the context) and starts listening for changes.</summary>
        public void Init(MonoBehaviour owner)
        {
            this.owner = owner;
            this.monitoring = true;
            this.Subscribe();
        }

        /// <summary>Stops listening for changes.</summary>
        public void Deinit()
        {
            this.monitoring = false;
            this.Unsubscribe();
        }

        internal void SetOwner(MonoBehaviour owner)
        {
            this.owner = owner;
        }

        /// <summary>The context may have changed: listen on the new one.</summary>
        internal void OnContextChanged()
        {
            if (this.monitoring)
            {
                this.Unsubscribe();
                this.Subscribe();
            }
        }

        private object FindContext()
        {
            if (this.owner == null)
            {
                return null;
            }
            for (Transform t = this.owner.transform; t != null; t = t.parent)
            {
                ContextHolder holder = t.GetComponent<ContextHolder>();
                if (holder != null)
                {
                    return holder.Context;
                }
            }
            return null;
        }

        private void Subscribe()
        {
            if (this.Type == DataBindingType.Provider)
            {
                this.observedProvider = this.Provider;
                if (this.observedProvider != null)
                {
                    this.observedProvider.ValueChanged += this.OnValueChanged;
                }
            }
            else if (this.Type == DataBindingType.Context)
            {
                object context = this.FindContext();
                if (context != null && !string.IsNullOrEmpty(this.Path))
                {
                    this.contextListener = new PathObserver(context, this.Path, this.OnValueChanged);
                }
            }
        }

        private void Unsubscribe()
        {
            if (this.observedProvider != null)
            {
                this.observedProvider.ValueChanged -= this.OnValueChanged;
                this.observedProvider = null;
            }
            if (this.contextListener != null)
            {
                this.contextListener.Dispose();
                this.contextListener = null;
            }
        }

        private void OnValueChanged(object newValue)
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged(newValue);
            }
        }
    }
}
