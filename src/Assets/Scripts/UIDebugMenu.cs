/*
 * An empty internal class with only a parameterless constructor and no behaviour.
 */
using UnityEngine;

namespace Assets.Scripts {
	internal class UIDebugMenu {
		public UIDebugMenu() {
		}
	}
}
