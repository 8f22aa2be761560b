/*
 * Draws a bordered rectangular panel as an XNA game component, from two render targets: one
 * holding the background and one holding the padded inner area. The caller sets Padding and the
 * colours before LoadContent runs. LoadContent and ReSize size both targets from Rectf and fill
 * them, and RenderInsade can later replace the inner target's contents with any texture.
 * SetMatrixAnimation starts a scale and translation animation that Update advances each frame and
 * Draw applies as a SpriteBatch transform. When the animation ends, the component can hide itself
 * or unload and remove itself from the game.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedClasses;

namespace XnaUI
{
	public class UILine : DrawableGameComponent
	{
		private SpriteBatch SBatch;
		private RenderTarget2D RT2dControl;
		private RenderTarget2D RT2dItems;
		private Texture2D Text2dPoint;
		public bool IsDisposing { get; private set; }
		private Vector2 Rectf_Location;
		private Vector2 ItemsRectf_Location;
		private Vector2 ItemSizeOrigin;
		private Sizef ItemSize;
		private bool _IsDontTouch;
		public bool IsDontTouch
		{
			get { return _IsDontTouch; }
			set { _IsDontTouch = value; }
		}
		public Margin Padding;
		public float BorderThickness;
		public float CornerRadius;
		/// <summary>
		/// Stored already multiplied by PlatformSpec.Scale, so it is in device pixels; GetRectf
		/// gives back the unscaled values.
		/// </summary>
		public Rectanglef Rectf { get; private set; }
		/// <summary>
		/// Rectf shrunk by Padding on each side, e.g. Rectf 0,0,100,40 with padding 5 all round
		/// gives 5,5,90,30.
		/// </summary>
		public Rectanglef ItemsRectf { get; private set; }

		public Matrix MatrixComponentAnimation;
		public bool IsComponentAnimation;
		public Color BgColor;
		public Color BorderColor;
		public Color LineColor;

		private XNAAnimation.Vector2Animation TransformAnimation;
		private XNAAnimation.FloatAnimation ScaleAnimation;
		private bool IsHide;
		private bool IsDispose;
		private int TCollectionIndex = -1;

		public UILine(Game game, Rectanglef rect) : base(game)
		{
			Rectf = rect.Scale(SharedClasses.PlatformSpec.Scale);
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		protected override void LoadContent()
		{
			SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

			// Padding is read here, so it must be assigned before the component is added and
			// loaded, or the inner area equals Rectf.
			ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

			RT2dControl = SharedClasses.XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
			RT2dItems = SharedClasses.XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

			ItemSize = new Sizef(RT2dItems.Width, ItemsRectf.Height);
			
			Text2dPoint = SharedClasses.XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
			Text2dPoint.SetData(new int[] { -1 });

			Rectf_Location = Rectf.Location;
			ItemsRectf_Location = ItemsRectf.Location;
			ItemSizeOrigin = new Vector2(ItemSize.Width / 2f, ItemSize.Height / 2f);

			// Both background passes draw while RT2dControl is bound; the target is reset to null
			// afterwards so later drawing goes to the back buffer.
			GraphicsDevice.SetRenderTarget(RT2dControl);
			DrawBg();
			DrawItemBg();
			GraphicsDevice.SetRenderTarget(null);

			base.LoadContent();
			
		}

		public void ReSize(Rectanglef rectf)
		{
			Rectf = rectf.Scale(SharedClasses.PlatformSpec.Scale);

			ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

			// The old targets are disposed before new ones are created at the new size, so
			// anything drawn into the old RT2dItems by RenderInsade does not carry over and must
			// be rendered again.
			RT2dControl.Dispose();
			RT2dControl = null;
			RT2dControl = SharedClasses.XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
			
			RT2dItems.Dispose();
			RT2dItems = null;
			RT2dItems = SharedClasses.XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);
			ItemSize = new Sizef(RT2dItems.Width, ItemsRectf.Height);

			Rectf_Location = Rectf.Location;
			ItemsRectf_Location = ItemsRectf.Location;
			ItemSizeOrigin = new Vector2(ItemSize.Width / 2f, ItemSize.Height / 2f);

			GraphicsDevice.SetRenderTarget(RT2dControl);
			DrawBg();
			DrawItemBg();
			GraphicsDevice.SetRenderTarget(null);
		}

		public Rectanglef GetRectf()
		{
			// Reverses the constructor's scaling: with Scale 2, a rect passed as 10,20 is stored
			// as 20,40 and returned here as 10,20.
			return new Rectanglef(Rectf.X / SharedClasses.PlatformSpec.Scale, Rectf.Y / SharedClasses.PlatformSpec.Scale, Rectf.Width / SharedClasses.PlatformSpec.Scale, Rectf.Height / SharedClasses.PlatformSpec.Scale);
		}

		public void SetMatrixAnimation(XNAAnimation.AnimationFunction sAnimFunc, XNAAnimation.AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
		{
			// Once a dispose animation has started, later calls are ignored, so the component
			// cannot be revived before Unload.
			if(IsDisposing) return;
			if(isDispose) IsDisposing = true;
			// The component is made enabled and visible so Update and Draw run for the length of
			// the animation, even if it was hidden before.
			Enabled = true;
			Visible = true;
			TransformAnimation = new XNAAnimation.Vector2Animation();
			ScaleAnimation = new XNAAnimation.FloatAnimation();
			IsHide = isHide;
			IsDispose = isDispose;
			IsComponentAnimation = true;
			ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
			TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
		}

		private void ComponentAnimation(GameTime gameTime)
		{
			// The scale animation is only read while the translation animation runs, so the end of
			// the translation animation ends the whole effect.
			if(TransformAnimation.IsAnimation)
			{
				float Scale = 0;
				if(ScaleAnimation.IsAnimation)
					Scale = ScaleAnimation.Update(gameTime);
				// A scale of 0, including when the scale animation has finished, falls back to
				// translation only.
				if(Scale != 0)
				{
					Vector2 Translate = TransformAnimation.Update(gameTime);
					// Scales about the top-centre of Rectf and then offsets. With X=100,
					// Width=200, Y=50 the pivot is (200,50), and scale 0.5 maps the point (100,50)
					// to (150,50).
					MatrixComponentAnimation = 
						Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2f), -(Rectf.Y), 0f)) *
							Matrix.CreateScale(new Vector3(Scale, Scale, 1f)) * 
								Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2f, Rectf.Y, 0f)) *
								Matrix.CreateTranslation(new Vector3(Translate.X, Translate.Y, 0f));
				}
				else
					MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1f));
			}
			else
			{
				// The end of the animation runs only once, because Update stops calling this
				// method after IsComponentAnimation is cleared.
				IsComponentAnimation = false;
				if(IsHide)
				{
					Enabled = false;
					Visible = false;
				
				}
				if(IsDispose)
					Unload();
			}
		}

		public override void Update(GameTime gameTime)
		{
			
			// The animation is advanced before the IsDisposing check, so a dispose animation still
			// plays and reaches Unload.
			if(IsComponentAnimation)
				ComponentAnimation(gameTime);
			
			if(IsDisposing) return;
			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			// Drawing is skipped on Enabled rather than Visible; both flags are cleared together
			// by the hide and unload paths.
			if(!Enabled) return;
			if(IsComponentAnimation)
				SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, transformMatrix:MatrixComponentAnimation);
			else
				SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);
			SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
			SBatch.Draw(RT2dItems, ItemsRectf_Location, Color.White);
			SBatch.End();
			base.Draw(gameTime);
		}

		private void DrawBg()
		{
			// Clears the currently bound target, which is RT2dControl in both callers, to BgColor.
			GraphicsDevice.Clear(BgColor);

			SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);
			SBatch.End();
		}

		private void DrawItemBg()
		{
			SharedClasses.XnaHelper.DrawItemsBg(ref RT2dItems, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, LineColor, BorderColor);
		}

		public void RenderInsade(ref Texture2D text2d)
		{
			// Clears to transparent and stretches the given texture over the whole inner target,
			// whatever its size.
			GraphicsDevice.SetRenderTarget(RT2dItems);
			GraphicsDevice.Clear(Color.Transparent);

			SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);
			SBatch.Draw(text2d, new Rectangle(0, 0, RT2dItems.Width, RT2dItems.Height), Color.White);
			SBatch.End();
			GraphicsDevice.SetRenderTarget(null);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		protected override void UnloadContent()
		{
			base.UnloadContent();
		}

		public void Unload()
		{
			Enabled = false;
			Visible = false;
			// The component is removed from Game.Components before its textures are disposed, so
			// the game no longer updates or draws it once they are gone.
			Game.Components.Remove(this);

			if(TransformAnimation != null) TransformAnimation.Unload();
			if(ScaleAnimation != null) ScaleAnimation.Unload();
			RT2dControl.Dispose();
			RT2dControl = null;
			RT2dItems.Dispose();
			RT2dItems = null;
			Text2dPoint.Dispose();
			Text2dPoint = null;
			

			Dispose();
		}

		protected override void OnVisibleChanged(object sender, System.EventArgs args)
		{
			base.OnVisibleChanged(sender, args);
		}

		protected override void OnEnabledChanged(object sender, System.EventArgs args)
		{
			base.OnEnabledChanged(sender, args);
		}

		
	}
}
