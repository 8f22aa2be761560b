// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: an emitter releases particles
// at the trigger point in any direction; the shaped emitters derive from it.
using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Modifiers;

namespace ProjectMercury.Emitters
{
	public class Emitter
	{
		// Speeds and accelerations are given for a 1500 pixel wide image; the caller sets image width / 1500.
		public static float VelocityRatio = 1f;

		public string Name;
		public bool Enabled;
		public int Budget;
		public float Term;
		public int ReleaseQuantity;
		public VariableFloat ReleaseSpeed;
		public VariableFloat3 ReleaseColour;
		public VariableFloat ReleaseOpacity;
		public VariableFloat ReleaseScale;
		public VariableFloat ReleaseRotation;
		public Vector2 ReleaseImpulse;
		public Vector2 TriggerOffset;
		public float MinimumTriggerPeriod;
		public ModifierCollection Modifiers;
		public EmitterBlendMode BlendMode;

		// Indices into the effect's texture sheet; the caller turns them into ParticleTextures.
		public string ParticleTextureAssetName;
		public Texture2D[] ParticleTextures;
		// The order in which released particles take the ParticleTextures.
		public string Handicap;

		public Particle[] Particles;
		public int ActiveParticlesCount { get; private set; }

		int[] HandicapIndices;
		int NextHandicap;
		float TotalSeconds;
		float LastTriggerSeconds = float.NegativeInfinity;

		public void Initialise()
		{
			Particles = new Particle[Budget];
			ActiveParticlesCount = 0;
			UpdateHandicap(Array.ConvertAll(Handicap.Split(','), s => int.Parse(s, CultureInfo.InvariantCulture)));
		}

		public void UpdateHandicap(int[] handicap)
		{
			HandicapIndices = handicap;
			NextHandicap = 0;
		}

		public void Terminate()
		{
			ActiveParticlesCount = 0;
		}

		public void Trigger(Vector2 position)
		{
			if (!Enabled || TotalSeconds - LastTriggerSeconds < MinimumTriggerPeriod) return;
			LastTriggerSeconds = TotalSeconds;

			for (int i = 0; i < ReleaseQuantity && ActiveParticlesCount < Budget; i++)
			{
				GenerateOffsetAndForce(out Vector2 offset, out Vector2 force);

				ref Particle particle = ref Particles[ActiveParticlesCount++];
				particle.Position = position + TriggerOffset + offset;
				particle.Velocity = force * ReleaseSpeed.Sample() * VelocityRatio + ReleaseImpulse;
				particle.Rotation = ReleaseRotation.Sample();
				particle.Scale = ReleaseScale.Sample();
				particle.Opacity = ReleaseOpacity.Sample();
				particle.Colour = ReleaseColour.Sample();
				particle.Seconds = 0f;
				particle.Age = 0f;
				particle.TextureIndex = HandicapIndices[NextHandicap];
				particle.Spin = VariableFloat.Random.Next(2) == 0 ? -1f : 1f;
				NextHandicap = (NextHandicap + 1) % HandicapIndices.Length;
			}
		}

		public void Update(float elapsedSeconds)
		{
			TotalSeconds += elapsedSeconds;

			int i = 0;
			while (i < ActiveParticlesCount)
			{
				ref Particle particle = ref Particles[i];
				particle.Seconds += elapsedSeconds;
				particle.Age = particle.Seconds / Term;

				if (particle.Age >= 1f)
				{
					// the particle dies: the last live one takes its place
					particle = Particles[--ActiveParticlesCount];
					continue;
				}

				foreach (Modifier modifier in Modifiers)
					modifier.Process(elapsedSeconds, ref particle);

				particle.Position += particle.Velocity * elapsedSeconds;
				i++;
			}
		}

		// Where a particle leaves, relative to the trigger point, and its unit direction.
		protected virtual void GenerateOffsetAndForce(out Vector2 offset, out Vector2 force)
		{
			offset = Vector2.Zero;
			force = RandomDirection();
		}

		protected static Vector2 RandomDirection()
		{
			float angle = VariableFloat.Random.NextSingle() * MathHelper.TwoPi;
			return new Vector2(MathF.Cos(angle), MathF.Sin(angle));
		}
	}
}
