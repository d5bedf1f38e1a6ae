// Stand-in for Data Bind's ComponentSingleSetter (the Data Bind library is not here): plain C#, headless.
using UnityEngine;

namespace Slash.Unity.DataBind.Foundation.Setters
{
    /// <summary>A setter acting on a component; Target falls back to the component of that type on this object.</summary>
    public abstract class ComponentSingleSetter<TComponent, T> : SingleSetter<T>
        where TComponent : Component
    {
        public TComponent Target;

        protected override void Awake()
        {
            if (this.Target == null)
            {
                this.Target = this.GetComponent<TComponent>();
            }
            base.Awake();
        }
    }
}
