// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: one live particle.
using Microsoft.Xna.Framework;

namespace ProjectMercury
{
	public struct Particle
	{
		public Vector2 Position;
		public Vector2 Velocity;
		public float Rotation;
		public float Scale;
		public float Opacity;
		public Vector3 Colour;
		// seconds lived, and the part of its Term lived (0..1)
		public float Seconds;
		public float Age;
		// index into the emitter's ParticleTextures, and the sense of its spin (1 or -1)
		public int TextureIndex;
		public float Spin;
	}
}
