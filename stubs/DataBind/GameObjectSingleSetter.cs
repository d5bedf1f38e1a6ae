// Stand-in for Data Bind's GameObjectSingleSetter (the Data Bind library is not here): plain C#, headless.
using UnityEngine;

namespace Slash.Unity.DataBind.Foundation.Setters
{
    /// <summary>A setter acting on a GameObject; Target falls back to this object.</summary>
    public abstract class GameObjectSingleSetter<T> : SingleSetter<T>
    {
        public GameObject Target;

        protected override void Awake()
        {
            if (this.Target == null)
            {
                this.Target = this.gameObject;
            }
            base.Awake();
        }
    }
}
