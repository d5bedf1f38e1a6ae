// Stand-in for Data Bind's ContextHolder (the Data Bind library is not here): plain C#, headless.
using System;
using UnityEngine;

namespace Slash.Unity.DataBind.Core.Presentation
{
    /// <summary>
    ///   Holds the context for the bindings on its GameObject and below (down to the next ContextHolder).
    ///   As in a scene, ContextType (a type name such as "RootContext") creates the context when none is set.
    /// </summary>
    public class ContextHolder : MonoBehaviour
    {
        public string ContextType;

        private object context;

        public object Context
        {
            get
            {
                if (this.context == null && !string.IsNullOrEmpty(this.ContextType))
                {
                    this.context = Activator.CreateInstance(FindType(this.ContextType));
                }
                return this.context;
            }
            set
            {
                if (this.context == value)
                {
                    return;
                }
                this.context = value;
                Notify(this.transform, true);
            }
        }

        protected void Awake()
        {
            if (this.context == null && !string.IsNullOrEmpty(this.ContextType))
            {
                this.Context = Activator.CreateInstance(FindType(this.ContextType));
            }
        }

        private static void Notify(Transform t, bool isHolderObject)
        {
            if (!isHolderObject && t.GetComponent<ContextHolder>() != null)
            {
                return;
            }
            foreach (DataBindingOperator op in t.GetComponents<DataBindingOperator>())
            {
                op.OnContextChanged();
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Notify(t.GetChild(i), false);
            }
        }

        private static Type FindType(string name)
        {
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name);
                if (type != null)
                {
                    return type;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type candidate in types)
                {
                    if (candidate != null && candidate.Name == name)
                    {
                        return candidate;
                    }
                }
            }
            throw new ArgumentException("Context type not found: " + name);
        }
    }
}
