// Stand-in for UnityEngine's ParticleSystem (the Unity engine is not here): plain C#, headless.
// Draws nothing; records what is emitted so tests can read it.
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class ParticleSystem : Component {
		public struct EmitParams {
			public Vector3 position { get; set; }
			public Color32 startColor { get; set; }
		}

		public int EmittedCount { get; private set; }
		public List<EmitParams> EmittedParams { get; } = new List<EmitParams>();
		public bool isPlaying { get; private set; }

		public void Emit(int count) { EmittedCount += count; }
		public void Emit(EmitParams emitParams, int count) {
			EmittedCount += count;
			EmittedParams.Add(emitParams);
		}
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
