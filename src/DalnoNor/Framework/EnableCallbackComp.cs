/*
 * Invokes the OnEnabled event each time the component is enabled, if the event is set.
 */
using ByteSheep.Events;

using UnityEngine;

namespace DalnoNor.Framework
{
	public class EnableCallbackComp : MonoBehaviour 
	{
		public	AdvancedEvent			OnEnabled;

		private	void	OnEnable()
		{
			if (this.OnEnabled != null)
			{
				this.OnEnabled.Invoke();
			}
		}
	}
}
