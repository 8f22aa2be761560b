// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: a modifier changes each live
// particle on every update; an emitter's modifiers are a collection filled with an initializer.
using System.Collections.Generic;

namespace ProjectMercury.Modifiers
{
	public abstract class Modifier
	{
		public abstract void Process(float elapsedSeconds, ref Particle particle);
	}

	public class ModifierCollection : List<Modifier>
	{
	}
}
