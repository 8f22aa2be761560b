// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: an effect is the list of
// its emitters, triggered at a point and updated together.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using ProjectMercury.Emitters;

namespace ProjectMercury
{
	public class ParticleEffect : List<Emitter>
	{
		// "columns x rows x count" of the effect's texture sheet
		public string TextureClipSize;

		public void Initialise()
		{
			foreach (Emitter emitter in this) emitter.Initialise();
		}

		public void Trigger(Vector2 position)
		{
			foreach (Emitter emitter in this) emitter.Trigger(position);
		}

		public void Update(float elapsedSeconds)
		{
			foreach (Emitter emitter in this) emitter.Update(elapsedSeconds);
		}

		public void Terminate()
		{
			foreach (Emitter emitter in this) emitter.Terminate();
		}
	}
}
