/*
 * Draws a button-like panel as a stack of three pre-rendered layers: a solid background, an inner
 * padded area with corner radius and border settings, and text with an optional icon. LoadContent
 * and ReSize work out the padded inner rectangle, create a render target for each layer and paint
 * them once. After that, Draw only composites the three textures each frame. Update advances two
 * optional animations: a scale-plus-translation matrix started by SetMatrixAnimation, and a fade
 * whose value becomes the fade effect's Progress parameter. The public layout, colour and fade
 * fields are read only while painting, so they must be set before LoadContent runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedClasses;
using XNAAnimation;

namespace XnaUI
{
	public class UITextModBigIcon : DrawableGameComponent
	{
		SpriteBatch SBatch;
		public bool IsDisposing { get; private set; }
		public bool IsDontTouch
		{
			get
			{
				return _IsDontTouch;
			}
			set
			{
				_IsDontTouch = value;
			}
		}

		float ThumbScale = 1;

		public Rectanglef Rectf
		{
			get;
			private set;
		}

		public Rectanglef ItemsRectf
		{
			get;
			private set;
		}

		RenderTarget2D RT2dControl;
		RenderTarget2D RT2dItems;
		RenderTarget2D RT2dItemsBg;

		Texture2D Text2dIcon;
		Texture2D Text2dPoint;
		Texture2D Text2DFade;

		SpriteFont Font;

		Effect EffFade;

		Vector2 Rectf_Location;

		Vector2 ItemsRectf_Location;

		/// <summary>
		/// Stays 1 until the fade animation runs; Draw passes it to the effect as Progress.
		/// </summary>
		float Fade = 1;

		Vector2 ItemSizeOrigin;

		Vector2 ThumbScaleV;

		Sizef ItemSize;

		/// <summary>
		/// Fraction of the inner item width that bounds the icon; MaxIconHeightRatio bounds it by
		/// height in the same way.
		/// </summary>
		public float MaxIconWidthRatio = 0.5f;

		public float MaxIconHeightRatio = 0.5f;

		int TCollectionIndex = -1;

		string IconPath;
		public Margin Padding;
		public float BorderThickness;
		public float CornerRadius;
		string Text;
		/// <summary>
		/// Target text height as a fraction of the inner height. LoadContent may shrink it once so
		/// the text fits within 75% of the item width.
		/// </summary>
		public float TextScaleHeightRatio;
		/// <summary>
		/// While IsComponentAnimation is set, Draw hands this transform to SpriteBatch.Begin.
		/// </summary>
		public Matrix MatrixComponentAnimation;
		bool IsComponentAnimation;

		SwitchModes SwitchMode;
		ButtonContentModes ButtonContentMode;

		#region FadeAnimation
		FloatAnimation FAnimationForFade;

		public bool IsInitWithFadeAnimation;

		public float FadeAnimDuralation;

		public float FadeAnimDelay;
		#endregion

		bool _IsDontTouch;

		public Color BgColor;
		public Color ItemsBgColor;
		public Color BorderColor;
		public Color TextColor;

		public UITextModBigIcon(Game game, Rectanglef rect, SwitchModes switchMode, string iconPath, 
			ButtonContentModes buttonContentMode, string text) : base(game)
		{
			// Rectf is kept in scaled device pixels; GetRectf divides by the same factor to give
			// back the unscaled rectangle.
			Rectf = rect.Scale(PlatformSpec.Scale);
			SwitchMode = switchMode;
			IconPath = iconPath;
			ButtonContentMode = buttonContentMode;
			Text = text;
		}

		public override void Initialize()
		{
			base.Initialize();
		}
		protected override void LoadContent()
		{
			SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

			// The outer rectangle shrinks by Padding on each side, and Padding itself is not
			// scaled. Example: outer (0,0,200,100) with padding 10 on every side gives
			// (10,10,180,80).
			ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
				Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

			RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
			RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);
			RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

			// The width comes from the render target, so it is the truncated integer width; the
			// height keeps its fraction.
			ItemSize = new Sizef(RT2dItems.Width, ItemsRectf.Height);

			//自动调整文字的大小
			SpriteFont fonttmp = LoaddedEffects.GetFont(ItemSize.Height * TextScaleHeightRatio);
			// Measures the text with the font chosen for the target height. Example: ratio 0.3 and
			// item width 180 give a limit of 135; a measured width of 150 gives a factor of 0.9,
			// so the ratio becomes 0.27.
			float fontScaletmp = 1f;
			Vector2 fontSizetmp = fonttmp.MeasureString(Text);
			if (fontSizetmp.X > ItemSize.Width * 0.75f)
			{
				float tmp = ItemSize.Width * 0.75f / fontSizetmp.X;
				if (fontScaletmp > tmp)
				{
					fontScaletmp = tmp;
				}
			}

			TextScaleHeightRatio *= fontScaletmp;

			// Both 1x1 textures hold a single zero pixel; Draw passes Text2DFade to the effect as
			// TextureTransform.
			Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
			Text2dPoint.SetData(new int[1] { 0 });

			EffFade = LoaddedEffects.TransitionFadeCircle;

			EffFade.Parameters["FuzzyAmount"].SetValue(1f);

			Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
			Text2DFade.SetData(new int[1] { 0 });

			// Created even when no fade is requested, so Update and Draw can read IsAnimation
			// without a null check.
			FAnimationForFade = new FloatAnimation();

			if (IsInitWithFadeAnimation)
			{
				// On first show, Progress runs from 1 to 0 after FadeAnimDelay; FadeCloseAnimation
				// later runs it from 0 to 1.
				FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation, false, false, FadeAnimDelay);
			}

			if (SwitchMode == SwitchModes.TextAndIcon)
			{
				// The icon is loaded only in TextAndIcon mode, and RenderItems reads Text2dIcon
				// only in that mode.
				XnaHelper.LoadTexture(out Text2dIcon, IconPath, true, false, false, false, true, false);
			}

			Sizef ThumbSize = new Sizef(ItemSize.Width * ThumbScale, ItemSize.Height * ThumbScale);

			Rectf_Location = Rectf.Location;
			ItemsRectf_Location = ItemsRectf.Location;
			ItemSizeOrigin = new Vector2(ItemSize.Width/2, ItemSize.Height/2);

			ThumbScaleV = new Vector2(ThumbScale, ThumbScale);

			// Painting order is control background, then inner background, then items. DrawItemsBg
			// receives its target by ref and sets it itself. Setting the target back to null
			// returns drawing to the back buffer.
			GraphicsDevice.SetRenderTarget(RT2dControl);
			DrawBg();
			GraphicsDevice.SetRenderTarget(null);

			DrawItemsBg();

			GraphicsDevice.SetRenderTarget(RT2dItems);
			RenderItems();
			GraphicsDevice.SetRenderTarget(null);

			base.LoadContent();
		}

		/// <summary>
		/// Enables the component so Update steps the fade. When it finishes, the handler hides and
		/// disables the component unless a dispose animation is in progress.
		/// </summary>
		public void FadeCloseAnimation()
		{
			Enabled = true;
			FAnimationForFade.Finished += FAnimationForFade_Finished;
			FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation, false, false);
		}

		private void FAnimationForFade_Finished(object sender, System.EventArgs e)
		{
			if (!IsDisposing)
			{
				Visible = false;
				Enabled = false;
			}
		}

		/// <summary>
		/// Repeats the layout and painting steps of LoadContent after disposing the old targets.
		/// The text-fit shrink is not run again and the icon is not reloaded.
		/// </summary>
		public void ReSize(Rectanglef rectf)
		{
			Rectf = rectf.Scale(PlatformSpec.Scale);

			ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
				Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

			RT2dControl.Dispose();
			RT2dControl = null;

			RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);

			RT2dItems.Dispose();
			RT2dItems = null;

			RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

			RT2dItemsBg.Dispose();
			RT2dItemsBg = null;

			RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

			ItemSize = new Sizef(RT2dItems.Width, ItemsRectf.Height);

			Sizef ThumbSize = new Sizef(ItemSize.Width * ThumbScale, ItemSize.Height * ThumbScale);

			Rectf_Location = Rectf.Location;
			ItemsRectf_Location = ItemsRectf.Location;
			ItemSizeOrigin = new Vector2(ItemSize.Width / 2, ItemSize.Height / 2);

			ThumbScaleV = new Vector2(ThumbScale, ThumbScale);

			GraphicsDevice.SetRenderTarget(RT2dControl);
			DrawBg();
			GraphicsDevice.SetRenderTarget(null);

			DrawItemsBg();

			GraphicsDevice.SetRenderTarget(RT2dItems);
			RenderItems();
			GraphicsDevice.SetRenderTarget(null);
		}

		/// <summary>
		/// Example: with a scale of 2, a stored width of 400 is returned as 200.
		/// </summary>
		public Rectanglef GetRectf()
		{
			return new Rectanglef(Rectf.X / PlatformSpec.Scale,
				Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
		}

		#region animations
		Vector2Animation TransformAnimation;
		FloatAnimation ScaleAnimation;

		bool IsHide;
		bool IsDispose;

		/// <summary>
		/// Once a dispose animation has started, further calls are ignored. With isDispose set,
		/// IsDisposing becomes true at once, so Update also stops calling base.Update. Scale and
		/// translation share the same duration and delay.
		/// </summary>
		public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc,
			float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay,
			bool isHide = false, bool isDispose = false)
		{
			if (IsDisposing)
			{
				return;
			}

			if (isDispose)
			{
				IsDisposing = true;
			}

			Enabled = true;
			Visible = true;

			TransformAnimation = new Vector2Animation();
			ScaleAnimation = new FloatAnimation();

			IsHide = isHide;
			IsDispose = isDispose;

			IsComponentAnimation = true;
			ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);

			TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
		}

		/// <summary>
		/// Steps the matrix animation; when the translation animation finishes, it clears the flag
		/// and then hides or unloads the component as requested.
		/// </summary>
		void ComponentAnimation(GameTime gameTime)
		{
			if (TransformAnimation.IsAnimation)
			{
				float SValue = 0;
				if (ScaleAnimation.IsAnimation)
				{
					SValue = ScaleAnimation.Update(gameTime);
				}

				// SValue stays 0 once the scale animation has ended, and then only the translation
				// is applied.
				if (SValue != 0)
				{
					Vector2 TValue = TransformAnimation.Update(gameTime);
					// Scales about the top-centre of Rectf, then offsets. Example: Rectf at X 100,
					// Y 50 and width 200 has its pivot at (200,50); that point stays fixed while
					// everything else scales around it, and then the whole control moves by
					// TValue.
					MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
						Matrix.CreateScale(new Vector3(SValue, SValue, 1)) *
						Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) *
						Matrix.CreateTranslation(new Vector3(TValue.X, TValue.Y, 0));
				}
				else
				{
					MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
				}
			}
			else
			{
				// Completion is judged only by the translation animation; the scale animation's
				// state is not checked here.
				IsComponentAnimation = false;

				if (IsHide)
				{
					Enabled = false;
					Visible = false;
				}

				if (IsDispose)
				{
					Unload();
				}
			}
		}

		#endregion

		/// <summary>
		/// Both animations are stepped before the IsDisposing return, so a dispose animation still
		/// runs to its end.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			if (IsComponentAnimation)
			{
				ComponentAnimation(gameTime);
			}

			if (FAnimationForFade.IsAnimation)
			{
				Fade = FAnimationForFade.Update(gameTime);
			}

			if (IsDisposing)
			{
				return;
			}

			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			// Visibility alone is not enough: a visible but disabled control draws nothing.
			if (!Enabled)
			{
				return;
			}

			if (IsComponentAnimation)
			{
				SBatch.Begin(SpriteSortMode.FrontToBack, PlatformSpec.BlendState, null, null, null,
					FAnimationForFade.IsAnimation ? EffFade : null, MatrixComponentAnimation);
			}
			else
			{
				SBatch.Begin(SpriteSortMode.FrontToBack, PlatformSpec.BlendState, null, null, null,
					FAnimationForFade.IsAnimation ? EffFade : null);
			}
			//FadeAnimation

			if (FAnimationForFade.IsAnimation)
			{
				// Parameters set after Begin still take effect, because a sorted batch applies the
				// effect when End flushes it.
				EffFade.Parameters["Progress"].SetValue(Fade);

				EffFade.Parameters["TextureTransform"].SetValue((Texture)Text2DFade);
				EffFade.CurrentTechnique.Passes[0].Apply();
			}

			// The three layers are drawn unscaled at their cached screen positions.
			SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
			SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);

			SBatch.Draw(RT2dItems, 
				ItemsRectf_Location,Color.White);

			SBatch.End();

			base.Draw(gameTime);
		}

		/// <summary>
		/// Clears the current target, RT2dControl, to BgColor; the empty Begin/End pair draws
		/// nothing.
		/// </summary>
		void DrawBg()
		{
			GraphicsDevice.Clear(BgColor);
			SBatch.Begin(SpriteSortMode.FrontToBack, PlatformSpec.BlendState);
			SBatch.End();
		}

		void DrawItemsBg()
		{
			XnaHelper.DrawItemsBg(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness,
				ItemsBgColor, BorderColor);
		}

		/// <summary>
		/// Paints the icon and the text into RT2dItems, which is cleared first.
		/// </summary>
		void RenderItems()
		{
			GraphicsDevice.Clear(Color.Transparent);

			float IconScale = 0;

			float IconMaxHeight = 0;

			Vector2 IconPosition = Vector2.Zero;

			if (SwitchMode == SwitchModes.TextAndIcon)
			{
				SBatch.Begin(SpriteSortMode.FrontToBack, PlatformSpec.BlendState);
				float tmpMaxW = ItemSize.Width * MaxIconWidthRatio;
				float tmpMaxH = ItemSize.Height * MaxIconHeightRatio;
				float whRatio = (float)(Text2dIcon.Height) / (float)(Text2dIcon.Width);
				// Picks a drawn icon width that keeps its aspect ratio within both limits.
				// Example: an item of 180x80 with ratios of 0.5 gives limits of 90 and 40. A 64x32
				// icon has whRatio 0.5, so the else branch gives 40/0.5 = 80, which is not above
				// 90. The scale is then 1.25, drawing the icon at 80x40.
				if (tmpMaxH > tmpMaxW)
				{
					IconMaxHeight = tmpMaxW;
					if (IconMaxHeight * whRatio > tmpMaxH)
					{
						IconMaxHeight = tmpMaxH / whRatio;
					}
				}
				else
				{
					IconMaxHeight = tmpMaxH / whRatio;
					if (IconMaxHeight > tmpMaxW)
					{
						IconMaxHeight = tmpMaxW;
					}
				}

				// IconMaxHeight holds the drawn width, since it is divided by the texture width.
				IconScale = IconMaxHeight / Text2dIcon.Width;

				float VRatio = 1;
				VRatio = 1;
				Vector2 IconSpriteOrginOffset = new Vector2(Text2dIcon.Width / 2f, Text2dIcon.Height / 2f);
				// Centres the icon in the item; Horizontal mode then pins it 10 scaled pixels from
				// the left.
				IconPosition = new Vector2(ItemSize.Width / 2 - IconSpriteOrginOffset.X * IconScale,
					ItemSize.Height * VRatio / 2 - IconSpriteOrginOffset.Y * IconScale);
				if (ButtonContentMode == ButtonContentModes.Horizontal)
				{
					IconPosition.X = 10 * PlatformSpec.Scale;
				}
				SBatch.Draw(Text2dIcon,IconPosition,null, Color.White,0f,Vector2.Zero, IconScale,SpriteEffects.None,1f);
				SBatch.End();
			}

			// Each branch fits the text to a width limit: 80% of the width minus margins for
			// Vertical, the full width minus margins otherwise.
			Vector2 TextSize = LoaddedEffects.GetFont(ItemSize.Height * TextScaleHeightRatio).MeasureString(Text);
			float AdditionVScale = 0;
			float TextScale = 0;
			Vector2 TextPosition = Vector2.Zero;
			Vector2 AdditionVOrginOffset = Vector2.Zero;
			if (SwitchMode == SwitchModes.TextAndIcon && ButtonContentMode == ButtonContentModes.Vertical)
			{
				AdditionVScale = ItemSize.Height * TextScaleHeightRatio;
				TextScale = AdditionVScale / TextSize.Y;

				if (TextSize.X * TextScale >= ItemsRectf.Width * 0.8f - PlatformSpec.ItemsMargin * 2 * PlatformSpec.Scale)
				{
					TextScale = (ItemsRectf.Width * 0.8f - PlatformSpec.ItemsMargin * 2 * PlatformSpec.Scale)
						/ TextSize.X;
				}

				AdditionVOrginOffset = TextSize * TextScale / 2;

				TextPosition = new Vector2(ItemSize.Width / 2 - AdditionVOrginOffset.X,
					(ItemSize.Height - ItemSize.Height / 2) - AdditionVOrginOffset.Y);
			}
			else if (SwitchMode == SwitchModes.TextAndIcon && ButtonContentMode == ButtonContentModes.Horizontal)
			{
				AdditionVScale = ItemSize.Height * TextScaleHeightRatio;
				TextScale = AdditionVScale / TextSize.Y;

				if (TextSize.X * TextScale >= ItemsRectf.Width - PlatformSpec.ItemsMargin * 2 * PlatformSpec.Scale)
				{
					TextScale = (ItemsRectf.Width - PlatformSpec.ItemsMargin * 2 * PlatformSpec.Scale)
						/ TextSize.X;
				}

				AdditionVOrginOffset = TextSize * TextScale / 2;

				// Places the text 10 scaled pixels to the right of the drawn icon.
				TextPosition = new Vector2(IconPosition.X + IconMaxHeight + 10 * PlatformSpec.Scale, (ItemSize.Height - ItemSize.Height / 2) - AdditionVOrginOffset.Y);
			}
			else
			{
				AdditionVScale = ItemSize.Height * TextScaleHeightRatio;
				TextScale = AdditionVScale / TextSize.Y;

				if (TextSize.X * TextScale >= ItemsRectf.Width - PlatformSpec.ItemsMargin * 2 * PlatformSpec.Scale)
				{
					TextScale = (ItemsRectf.Width - PlatformSpec.ItemsMargin * 2 * PlatformSpec.Scale)
						/ TextSize.X;
				}

				AdditionVOrginOffset = TextSize * TextScale / 2;

				TextPosition = new Vector2(ItemSize.Width / 2 - AdditionVOrginOffset.X,
					(ItemSize.Height - ItemSize.Height / 2) - AdditionVOrginOffset.Y);
			}

			// Recomputes the fit for every mode using the font for the target pixel height and the
			// 80% limit. This overrides the branch's scale and Y position; the branch's X is kept
			// only for Horizontal TextAndIcon.
			Font = LoaddedEffects.GetFont(AdditionVScale);
			TextSize = Font.MeasureString(Text);
			TextScale = AdditionVScale / TextSize.Y;
			if (TextSize.X * TextScale >= ItemsRectf.Width * 0.8f - PlatformSpec.ItemsMargin * 2 * PlatformSpec.Scale)
			{
				TextScale = (ItemsRectf.Width * 0.8f - PlatformSpec.ItemsMargin * 2 * PlatformSpec.Scale)
					/ TextSize.X;
			}

			AdditionVOrginOffset = TextSize * TextScale / 2;

			// Half the item height minus half the scaled text height centres the text vertically.
			TextPosition = new Vector2((SwitchMode == SwitchModes.TextAndIcon && ButtonContentMode == ButtonContentModes.Horizontal)
				? TextPosition.X : ItemSize.Width / 2 - AdditionVOrginOffset.X,
				(ItemSize.Height - ItemSize.Height / 2) - AdditionVOrginOffset.Y);

			SBatch.Begin(SpriteSortMode.FrontToBack, PlatformSpec.BlendState);
			SBatch.DrawString(Font, Text, TextPosition, TextColor, 0, Vector2.Zero, TextScale,
							SpriteEffects.None, 1);

			SBatch.End();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		protected override void UnloadContent()
		{
			base.UnloadContent();
		}

		/// <summary>
		/// Removes the component first so it receives no more Update or Draw calls, then frees what
		/// it owns. Null checks guard the resources that are created conditionally. It relies on
		/// LoadContent having created the targets and textures.
		/// </summary>
		public void Unload()
		{
			Enabled = false;
			Visible = false;
			Game.Components.Remove(this);

			if (TransformAnimation != null)
			{
				TransformAnimation.Unload();
			}

			if (ScaleAnimation != null)
			{
				ScaleAnimation.Unload();
			}

			FAnimationForFade.Unload();

			RT2dControl.Dispose();
			RT2dControl = null;

			RT2dItems.Dispose();
			RT2dItems = null;

			RT2dItemsBg.Dispose();
			RT2dItemsBg = null;

			if (Text2dIcon != null)
			{
				Text2dIcon.Dispose();
				Text2dIcon = null;
			}

			Text2dPoint.Dispose();
			Text2dPoint = null;

			Text2DFade.Dispose();
			Text2DFade = null;

			base.Dispose();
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
