/*
 * Base for components that accept or reject an object through Check.
 */
using UnityEngine;

public abstract class FilterComponentBase : MonoBehaviour 
{
    public abstract bool Check(object obj);
}
