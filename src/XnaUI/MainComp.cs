/*
 * Builds a bottom control bar over an optional image view and manages how it opens and closes.
 * LoadContent lays out the main-menu, function-menu and save buttons in one row and the back and
 * next buttons above it. When an image is open, it also adds an image view and a looping "start
 * from here" hint, then slides everything in. Every close path stores a CloseMode and runs
 * ComponentCloseAnimation; when that timer ends, Unload raises the event matching the mode, if
 * any, and drops all subscribers. Back and next step LoaddedEffects.LastSesionIndex and redraw
 * that stored session image into the result render target.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAAnimation;
using SharedClasses;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace XnaUI
{
    /// <summary>
    /// Geometry passed in is in unscaled units. LoadContent builds the child views from those units
    /// and multiplies its own rectangles by PlatformSpec.Scale only afterwards.
    /// </summary>
    public class MainComp:DrawableGameComponent
    {
        SpriteBatch SBatch;
        Texture2D Text2dPoint;
        Texture2D Text2dOrj;
        Texture2D Text2dResult;
        /// <summary>
        /// Each button is a separate game component added to Game.Components, so each one updates
        /// and draws on its own, outside this class.
        /// </summary>
        UIButtonView BtnMainMenu,BtnFuncsMenu,BtnSaveMenu,BtnBack,BtnNext;
        UITextModBigIcon TextView;
        UIImageView ImageView;

        public bool IsDisposing { get; private set; }

        /// <summary>
        /// Duralation and Delay drive the open and hint animations. Delay is never assigned, so it
        /// stays 0.
        /// </summary>
        float Duralation = 1;
        float Delay;
        FloatAnimation CloseAnimation,StartFromHereAnimation;
        /// <summary>
        /// Set just before a close starts and read by Unload to pick which event to raise. Null
        /// closes without raising any event.
        /// </summary>
        enum CloseModes:byte{MainMenu,FuncMenu,ShareMenu,UseAs,Null}
        CloseModes CloseMode;
        public float CornerRadius = PlatformSpec.ItemsCornerRadius;
        Vector2 Center;
        bool _IsDontTouch;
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
        /// <summary>
        /// IsImageOpenned and IsImageModified must be set before LoadContent runs, because they
        /// decide whether ImageView and TextView are created at all.
        /// </summary>
        public bool IsComponentAnimation;
        public bool IsImageOpenned;
        public bool IsImageModified;
        /// <summary>
        /// Holds the constructor rectangle until LoadContent, then the scaled one; GetRectf divides
        /// the scale back out.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        /// <summary>
        /// Must be set before LoadContent or ReSize; it shrinks Rectf to ItemsRectf on every side.
        /// </summary>
        public Margin Padding;
        /// <summary>
        /// Counts finished hint timers. With a maximum of 3, the hint bounces three times and fades
        /// out on the fourth finish.
        /// </summary>
        int StartFromHereDialogShowIndex;
        int StartFromHereDialogShowMax=3;
        /// <summary>
        /// The texture parameters are taken by ref, but only the references they hold at
        /// construction time are stored.
        /// </summary>
        public MainComp(Game game,Rectanglef rect,ref Texture2D text2dResult,ref Texture2D text2dOrj):
            base(game)
        {
            Rectf=rect;
            Text2dOrj=text2dOrj;
            Text2dResult=text2dResult;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Undoes the scale applied in LoadContent. For example, with Scale 2 and Rectf.X 100, it
        /// returns X 50.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X/PlatformSpec.Scale,Rectf.Y/PlatformSpec.Scale,Rectf.Width/PlatformSpec.Scale,Rectf.Height/PlatformSpec.Scale);
        }

        int TCollectionIndex = -1;
        protected override void LoadContent()
        {
            // A SpriteBatch must already be registered as a game service. Otherwise the cast
            // yields null and LoadLastSesion fails when it draws.
            SBatch=(SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            // A 1x1 texture filled with a single pixel value; Unload disposes it.
            Text2dPoint=XnaHelper.CreateTexture2d(GraphicsDevice,1,1);
            Text2dPoint.SetData<int>(new int[]{unchecked((int)4294967295)});

            // Example: Rectf (0,0,480,800) with padding 10 on each side gives ItemsRectf
            // (10,10,460,780).
            ItemsRectf=new Rectanglef(Padding.Left+Rectf.X,Padding.Top+Rectf.Y,Rectf.Width-(Padding.Left+Padding.Right),Rectf.Height-(Padding.Top+Padding.Bottom));
            CloseAnimation=new FloatAnimation();

            float btnSize=PlatformSpec.BeforeAfterButtonSize;
            float btnMainSize=btnSize*1.3f;
            float panelHeight=PlatformSpec.PanelHeight;
            float margin=PlatformSpec.ItemsMargin;
            // The top of the larger centre button, one margin above the bottom. Example: Y 10,
            // height 780, btnSize 50 (main 65), margin 10 gives 10+780-75 = 715.
            float btnY=ItemsRectf.Y+ItemsRectf.Height-(btnMainSize+PlatformSpec.ItemsMargin);
            // Offset that centres the smaller side buttons vertically on the main one, e.g.
            // (65-50)/2 = 7.5.
            float betweenMainMargin2=(btnMainSize-btnSize)/2.0f;
            if(IsImageOpenned)
            {
                // The image fills the area above the button row, leaving one margin gap.
                Rectanglef rect=new Rectanglef(ItemsRectf.X,ItemsRectf.Y,ItemsRectf.Width,btnY-ItemsRectf.Y-PlatformSpec.ItemsMargin);
                ImageView=new UIImageView(Game,rect,ref Text2dOrj,ref Text2dResult)
                {
                    IsAlwaysUseOrjScale=true,
                    IsImageModified=IsImageModified,
                    IsInitWithFadeAnimation=true,
                    BgColor=XnaColor.Transparent,
                    MinScaleMultiply=1,
                    MaxScale=PlatformSpec.MaxScale,
                    FadeAnimDuralation=0.5f
                };
                Game.Components.Add(ImageView);
                ImageView.Initialize();
            }

            StartFromHereAnimation=new FloatAnimation();
            if(IsImageOpenned)
            {
                float ftextViewHeight=200*PlatformSpec.AddFitScale;
                float fFormat=ftextViewHeight/6.5494f;
                // The hint is centred horizontally and sits with its bottom edge on btnY. Its
                // height is its width divided by the constant.
                Rectanglef rectTextView2=new Rectanglef(ItemsRectf.X+ItemsRectf.Width/2.0f-(ftextViewHeight/2.0f),btnY-(fFormat),ftextViewHeight,fFormat);
                TextView=new UITextModBigIcon(Game,rectTextView2,SwitchModes.TextAndIcon,"Content/ComponentIcons/StartHereDialog2.png",ButtonContentModes.Vertical,Strings.GetString("StartFromHere"))
                {
                    IsInitWithFadeAnimation=IsImageModified,
                    FadeAnimDuralation=0.5f,
                    FadeAnimDelay=4,
                    CornerRadius=0.5f,
                    BorderThickness=1*PlatformSpec.Scale,
                    TextScaleHeightRatio=0.65f,
                    MaxIconHeightRatio=1f,
                    MaxIconWidthRatio=1,
                    BgColor=XnaColor.Transparent,
                    TextColor=PlatformSpec.UITextColor,
                    ItemsBgColor=XnaColor.Transparent,
                    BorderColor=XnaColor.Transparent,
                };
                // DrawOrder 100 draws the hint above the back and next buttons, which use 99.
                TextView.DrawOrder=100;
                TextView.Initialize();
                Game.Components.Add(TextView);

                // The first hint timer runs 2 seconds; StartFromHereAnimation_Finished re-arms it
                // at 4 seconds.
                StartFromHereAnimation.Init(0,1,Linear.EaseNone,2,false,false,0);
                StartFromHereAnimation.Finished+=StartFromHereAnimation_Finished;
            }

            // The main-menu button sits at the left edge, the save button at the right edge, and
            // the function button in the middle.
            Rectanglef btnMainMenuRectf=new Rectanglef(ItemsRectf.X+margin,btnY+betweenMainMargin2,btnSize,btnSize);
            BtnMainMenu=new UIButtonView(Game,btnMainMenuRectf,SwitchModes.Button,"Content/ComponentIcons/Menu.png",null,ButtonContentModes.IconOnly,"")
            {
                BlockMultiTouchDuralation=0.5f,
                CornerRadius=1f,
                BorderThickness=1*PlatformSpec.Scale,
                TextScaleHeightRatio=0.25f,
                MaxIconWidthRatio=0.4f,
                MaxIconHeightRatio=0.4f,
                IconCenterIsCornerRadius=false,
                BgColor=XnaColor.Transparent,
                TextColor=XnaColor.White,
                ItemsBgColor=PlatformSpec.UIItemsBgColor,
                BorderColor=PlatformSpec.UIBorderColor,
                ThumbColor=PlatformSpec.UIThumbColor
            };
            BtnMainMenu.Initialize();
            Game.Components.Add(BtnMainMenu);
            BtnMainMenu.Clicked+=BtnMainMenu_Clicked;
            // All buttons share the touch-capture handlers, which stop the image view from
            // reacting while a button is held.
            BtnMainMenu.TouchCaptureStarted+=Btn_TouchCaptureStarted;
            BtnMainMenu.TouchCaptureFinished+=Btn_TouchCaptureFinished;

            Rectanglef rectfuncs=new Rectanglef(ItemsRectf.X+ItemsRectf.Width/2.0f-(btnMainSize/2.0f),btnY,btnMainSize,btnMainSize);
            BtnFuncsMenu=new UIButtonView(Game,rectfuncs,SwitchModes.Button,"Content/ComponentIcons/CompMenu.png",null,ButtonContentModes.IconOnly,"")
            {
                BlockMultiTouchDuralation=0.5f,
                CornerRadius=1f,
                BorderThickness=1*PlatformSpec.Scale,
                TextScaleHeightRatio=0.55f,
                MaxIconWidthRatio=1f,
                MaxIconHeightRatio=1f,
                IconCenterIsCornerRadius=false,
                BgColor=XnaColor.Transparent,
                TextColor=XnaColor.White,
                ItemsBgColor=XnaColor.FromNonPremultiplied(255,255,255,128),
                BorderColor=PlatformSpec.UIBorderColor,
                ThumbColor=PlatformSpec.UIThumbColor
            };
            BtnFuncsMenu.Initialize();
            Game.Components.Add(BtnFuncsMenu);
            BtnFuncsMenu.Clicked+=BtnFuncsMenu_Clicked;
            BtnFuncsMenu.TouchCaptureStarted+=Btn_TouchCaptureStarted;
            BtnFuncsMenu.TouchCaptureFinished+=Btn_TouchCaptureFinished;

            Rectanglef btnSaveMenuRectf=new Rectanglef(ItemsRectf.X+ItemsRectf.Width-margin-btnSize,btnY+betweenMainMargin2,btnSize,btnSize);
            BtnSaveMenu=new UIButtonView(Game,btnSaveMenuRectf,SwitchModes.Button,"Content/ComponentIcons/Save.png",null,ButtonContentModes.IconOnly,"")
            {
                BlockMultiTouchDuralation=0.5f,
                CornerRadius=1f,
                BorderThickness=1*PlatformSpec.Scale,
                TextScaleHeightRatio=0.25f,
                IconCenterIsCornerRadius=false,
                BgColor=XnaColor.Transparent,
                TextColor=XnaColor.White,
                ItemsBgColor=PlatformSpec.UIItemsBgColor,
                BorderColor=PlatformSpec.UIBorderColor,
                ThumbColor=PlatformSpec.UIThumbColor
            };
            BtnSaveMenu.Initialize();
            Game.Components.Add(BtnSaveMenu);
            BtnSaveMenu.Clicked+=BtnSaveMenu_Clicked;
            BtnSaveMenu.TouchCaptureStarted+=Btn_TouchCaptureStarted;
            BtnSaveMenu.TouchCaptureFinished+=Btn_TouchCaptureFinished;

            // Back sits above the main-menu button and next sits to its right, both one button
            // height plus a margin above btnY.
            Rectanglef rectfBack=new Rectanglef(ItemsRectf.X+margin,btnY-(btnSize+margin),btnSize,btnSize);
            BtnBack=new UIButtonView(Game,rectfBack,SwitchModes.Button,"Content/ComponentIcons/Left.png",null,ButtonContentModes.IconOnly,"")
            {
                BlockMultiTouchDuralation=0.16f,
                CornerRadius=1f,
                BorderThickness=1*PlatformSpec.Scale,
                TextScaleHeightRatio=0.25f,
                MaxIconWidthRatio=0.4f,
                MaxIconHeightRatio=0.4f,
                IconCenterIsCornerRadius=false,
                BgColor=XnaColor.Transparent,
                TextColor=XnaColor.White,
                ItemsBgColor=PlatformSpec.UIItemsBgColor,
                BorderColor=PlatformSpec.UIBorderColor,
                ThumbColor=PlatformSpec.UIThumbColor
            };
            BtnBack.Initialize();
            BtnBack.DrawOrder=99;
            Game.Components.Add(BtnBack);
            BtnBack.Clicked+=BtnBack_Clicked;
            BtnBack.TouchCaptureStarted+=Btn_TouchCaptureStarted;
            BtnBack.TouchCaptureFinished+=Btn_TouchCaptureFinished;

            Rectanglef rectfNext=new Rectanglef(ItemsRectf.X+btnSize+margin*2,btnY-(btnSize+margin),btnSize,btnSize);
            BtnNext=new UIButtonView(Game,rectfNext,SwitchModes.Button,"Content/ComponentIcons/Right.png",null,ButtonContentModes.IconOnly,"")
            {
                BlockMultiTouchDuralation=0.16f,
                CornerRadius=1f,
                BorderThickness=1*PlatformSpec.Scale,
                TextScaleHeightRatio=0.25f,
                MaxIconWidthRatio=0.4f,
                MaxIconHeightRatio=0.4f,
                IconCenterIsCornerRadius=false,
                BgColor=XnaColor.Transparent,
                TextColor=XnaColor.White,
                ItemsBgColor=PlatformSpec.UIItemsBgColor,
                BorderColor=PlatformSpec.UIBorderColor,
                ThumbColor=PlatformSpec.UIThumbColor
            };
            BtnNext.Initialize();
            BtnNext.DrawOrder=99;
            Game.Components.Add(BtnNext);
            BtnNext.Clicked+=BtnNext_Clicked;
            BtnNext.TouchCaptureStarted+=Btn_TouchCaptureStarted;
            BtnNext.TouchCaptureFinished+=Btn_TouchCaptureFinished;

            // Scaling happens only after the children are built, because they were given unscaled
            // rectangles.
            Rectf=Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf=ItemsRectf.Scale(PlatformSpec.Scale);
            Center=new Vector2(ItemsRectf.X+(ItemsRectf.Width/2.0f),ItemsRectf.Y+(ItemsRectf.Height/2.0f));

            // Removed again in Unload so a closed instance no longer reacts to saves.
            PlatformSpec.ImageSaved+=Platform_ImageSaved;

            PlatformSpec.IsActiveCompIsMainComp=true;
            ComponentOpenAnimation();
            base.LoadContent();
        }

        /// <summary>
        /// Runs after each hint timer. Below the limit it re-arms the timer and bounces the hint in
        /// from one hint-height below, scaling 0.95 to 1; past the limit it fades the hint out.
        /// </summary>
        private void StartFromHereAnimation_Finished(object sender,EventArgs e)
        {
            StartFromHereDialogShowIndex++;
            if(StartFromHereDialogShowIndex>StartFromHereDialogShowMax)
            {
                TextView.FadeCloseAnimation();
            }
            else
            {
                StartFromHereAnimation.Init(0,1,Linear.EaseNone,4,false,false,0);
                TextView.SetMatrixAnimation(Elastic.EaseOut,Elastic.EaseOut,0.95f,1,new Vector2(0,TextView.Rectf.Height),Vector2.Zero,Duralation,Delay);
            }
        }

        /// <summary>
        /// Recomputes only this component's rectangles and Center, with padding applied before
        /// scaling as in LoadContent. The child views keep their positions.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            ItemsRectf=new Rectanglef(Padding.Left+rectf.X,Padding.Top+rectf.Y,rectf.Width-(Padding.Left+Padding.Right),rectf.Height-(Padding.Top+Padding.Bottom));
            float panelHeight=PlatformSpec.PanelHeight;
            Rectf=rectf.Scale(PlatformSpec.Scale);
            ItemsRectf=ItemsRectf.Scale(PlatformSpec.Scale);
            Center=new Vector2(ItemsRectf.X+(ItemsRectf.Width/2.0f),ItemsRectf.Y+(ItemsRectf.Height/2.0f));
        }

        /// <summary>
        /// Each view slides up from the bottom of the real screen, an offset of screen height minus
        /// its Y, while scaling from 0 to 1. CheckBackNextButton runs first so hidden back/next
        /// buttons are not animated.
        /// </summary>
        private void ComponentOpenAnimation()
        {
            BtnMainMenu.SetMatrixAnimation(Elastic.EaseInOut,Elastic.EaseOut,0,1,new Vector2(0,PlatformSpec.RealResolution.Height-BtnMainMenu.Rectf.Y),Vector2.Zero,Duralation,Delay);
            BtnFuncsMenu.SetMatrixAnimation(Elastic.EaseInOut,Elastic.EaseOut,0,1,new Vector2(0,PlatformSpec.RealResolution.Height-BtnFuncsMenu.Rectf.Y),Vector2.Zero,Duralation,Delay);
            BtnSaveMenu.SetMatrixAnimation(Elastic.EaseInOut,Elastic.EaseOut,0,1,new Vector2(0,PlatformSpec.RealResolution.Height-BtnFuncsMenu.Rectf.Y),Vector2.Zero,Duralation,Delay);

            CheckBackNextButton();
            if(BtnBack.Enabled)
            {
                BtnBack.SetMatrixAnimation(Elastic.EaseInOut,Elastic.EaseOut,0,1,new Vector2(0,PlatformSpec.RealResolution.Height-BtnBack.Rectf.Y),Vector2.Zero,Duralation,Delay);
            }

            if(BtnNext.Enabled)
            {
                BtnNext.SetMatrixAnimation(Elastic.EaseInOut,Elastic.EaseOut,0,1,new Vector2(0,PlatformSpec.RealResolution.Height-BtnNext.Rectf.Y),Vector2.Zero,Duralation,Delay);
            }

            if(IsImageOpenned)
            {
                TextView.SetMatrixAnimation(Elastic.EaseInOut,Elastic.EaseOut,0,1,new Vector2(0,PlatformSpec.RealResolution.Height-BtnFuncsMenu.Rectf.Y),Vector2.Zero,Duralation,Delay);
            }
        }

        /// <summary>
        /// Over 0.4 s, each view shrinks from 1 to 0.8 and slides down off screen. Disabled
        /// back/next buttons and a disabled hint are unloaded at once instead. A timer of the same
        /// length then calls Unload through CloseAnimation_Finished.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float duralation=0.4f;
            // Cleared first so other components stop treating this as the active one as soon as
            // the close begins.
            PlatformSpec.IsActiveCompIsMainComp=false;
            BtnMainMenu.SetMatrixAnimation(Elastic.EaseOut,Elastic.EaseIn,1,0.8f,Vector2.Zero,new Vector2(0,PlatformSpec.RealResolution.Height-BtnMainMenu.Rectf.Y),duralation,Delay,true,true);
            BtnFuncsMenu.SetMatrixAnimation(Elastic.EaseOut,Elastic.EaseIn,1,0.8f,Vector2.Zero,new Vector2(0,PlatformSpec.RealResolution.Height-BtnFuncsMenu.Rectf.Y),duralation,Delay,true,true);
            BtnSaveMenu.SetMatrixAnimation(Elastic.EaseOut,Elastic.EaseIn,1,0.8f,Vector2.Zero,new Vector2(0,PlatformSpec.RealResolution.Height-BtnSaveMenu.Rectf.Y),duralation,Delay,true,true);

            if(BtnBack.Enabled)
            {
                BtnBack.SetMatrixAnimation(Elastic.EaseOut,Elastic.EaseIn,1,0.8f,Vector2.Zero,new Vector2(0,PlatformSpec.RealResolution.Height-BtnBack.Rectf.Y),duralation,Delay,true,true);
            }
            else
            {
                BtnBack.Unload();
            }

            if(BtnNext.Enabled)
            {
                BtnNext.SetMatrixAnimation(Elastic.EaseOut,Elastic.EaseIn,1,0.8f,Vector2.Zero,new Vector2(0,PlatformSpec.RealResolution.Height-BtnNext.Rectf.Y),duralation,Delay,true,true);
            }
            else
            {
                BtnNext.Unload();
            }

            if(IsImageOpenned)
            {
                ImageView.FadeCloseAnimation();
            }

            if(IsImageOpenned)
            {
                // Stops the hint loop so its Finished handler cannot restart a bounce during the
                // close.
                StartFromHereAnimation.Stop();
                if(TextView.Enabled)
                {
                    TextView.SetMatrixAnimation(Elastic.EaseOut,Elastic.EaseIn,1,0.8f,Vector2.Zero,new Vector2(0,PlatformSpec.RealResolution.Height-TextView.Rectf.Y),duralation,Delay,true,true);
                }
                else
                {
                    TextView.Unload();
                }
            }

            // From here on, Update only advances the timers and skips base.Update.
            IsDisposing=true;
            CloseAnimation.Init(0,1,Linear.EaseNone,duralation,false,false,Delay);
            CloseAnimation.Finished+=CloseAnimation_Finished;
        }

        private void CloseAnimation_Finished(object sender, EventArgs e)
        {
           Unload();
        }

        /// <summary>
        /// Both timers advance even while disposing, which lets CloseAnimation reach Finished and
        /// trigger Unload.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if(CloseAnimation.IsAnimation)
                CloseAnimation.Update(gameTime);
            if(StartFromHereAnimation.IsAnimation)
                StartFromHereAnimation.Update(gameTime);
            if(IsDisposing)
                return;
            base.Update(gameTime);
        }
        /// <summary>
        /// Raised by Unload with null event args, at most one per close, chosen by CloseMode.
        /// </summary>
        public event EventHandler MainMenuClicked,FuncsMenuClicked,SaveMenuClicked;

        /// <summary>
        /// Closes with mode Null, so Unload raises none of the menu events.
        /// </summary>
        public void ForceExit()
        {
            CloseMode=CloseModes.Null;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// A platform save closes toward the share menu only when sharing is supported.
        /// </summary>
        private void Platform_ImageSaved(object sender,PathEventArgs e)
        {
            if(PlatformSpec.IsShareSupported)
            {
                CloseMode=CloseModes.ShareMenu;
                ComponentCloseAnimation();
            }
        }

        private void Platform_BackPressed(object sender,EventArgs e)
        {
            PlatformSpec.ExitApp();
        }

        private void BtnBeforeAfter_TouchCaptureFinished(object sender,EventArgs e)
        {
            
        }

        private void BtnBeforeAfter_TouchCaptureStarted(object sender,EventArgs e)
        {
            
        }

        /// <summary>
        /// Unsubscribes first, so a second tap during the close animation cannot start another
        /// close.
        /// </summary>
        private void BtnMainMenu_Clicked(object sender,EventArgs e)
        {
            BtnMainMenu.Clicked-=BtnMainMenu_Clicked;
            CloseMode=CloseModes.MainMenu;
            ComponentCloseAnimation();
        }

        private void BtnFuncsMenu_Clicked(object sender,EventArgs e)
        {
            BtnFuncsMenu.Clicked-=BtnFuncsMenu_Clicked;
            CloseMode=CloseModes.FuncMenu;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// There are three outcomes. With built-in share, it calls SaveAndShare and stays open.
        /// With other share support, it closes toward the share menu only if Save returns true.
        /// Without share support, it just saves and stays open.
        /// </summary>
        private void BtnSaveMenu_Clicked(object sender,EventArgs e)
        {
            if(PlatformSpec.IsShareSupported)
            {
                if(PlatformSpec.IsBuiltInShare)
                {
                    PlatformSpec.SaveAndShare();
                    return;
                }
                else
                {
                    bool b=PlatformSpec.Save(true);
                    if(b)
                    {
                        BtnSaveMenu.Clicked-=BtnSaveMenu_Clicked;
                        CloseMode=CloseModes.ShareMenu;
                        ComponentCloseAnimation();
                        return;
                    }
                }
            }
            else
            {
                PlatformSpec.Save(true);
            }
        }

        /// <summary>
        /// The index bounds are kept by CheckBackNextButton, which hides next on the last file and
        /// back on the first.
        /// </summary>
        private void BtnNext_Clicked(object sender,EventArgs e)
        {
            LoaddedEffects.LastSesionIndex++;
            LoadLastSesion();
        }

        private void BtnBack_Clicked(object sender,EventArgs e)
        {
            LoaddedEffects.LastSesionIndex--;
            LoadLastSesion();
        }

        /// <summary>
        /// Example: index 2 loads "LastSesion_2.jpg". The image rectangle is captured before the
        /// old view fades, so the new view takes the same place.
        /// </summary>
        private void LoadLastSesion()
        {
            Rectanglef rectf=ImageView.GetRectf();
            ImageView.FadeCloseAnimation();
            string name="LastSesion_"+LoaddedEffects.LastSesionIndex.ToString()+".jpg";
            Texture2D text2dBackup=null;
            PlatformSpec.LoadBackup(ref text2dBackup,name);
            bool changed=false;
            RenderTarget2D text2dResult;
            // Reuses the current render target when the sizes match; otherwise it creates a new
            // one and marks the size change.
            if(Text2dResult.Width==text2dBackup.Width&&Text2dResult.Height==text2dBackup.Height)
            {
                text2dResult=(RenderTarget2D)Text2dResult;
            }
            else
            {
                changed=true;
                text2dResult=XnaHelper.CreateRenderTarget(GraphicsDevice,text2dBackup.Width,text2dBackup.Height);
            }
            // Clears the target, draws the backup at the origin, then resets to null to return to
            // the back buffer.
            GraphicsDevice.SetRenderTarget(text2dResult);
            GraphicsDevice.Clear(XnaColor.White);
            SBatch.Begin(SpriteSortMode.Immediate,PlatformSpec.BlendState);
            SBatch.Draw(text2dBackup,Vector2.Zero,XnaColor.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
            // The backup is disposed once its pixels have been copied into the render target.
            text2dBackup.Dispose();
            text2dBackup=null;

            // Listeners hear about a new texture only when the size changed; a same-size reload
            // writes into the texture they already hold.
            if(changed&&ImageChanged!=null)
            {
                ImageChanged(this,new ImageSizeChangedEventArgs()
                {
                    Text2dResult=text2dResult
                });
            }
            Text2dResult=text2dResult;

            // Built from the updated Text2dResult with the same settings as in LoadContent.
            ImageView=new UIImageView(Game,rectf,ref Text2dOrj,ref Text2dResult)
            {
                IsAlwaysUseOrjScale=true,
                IsImageModified=IsImageModified,
                IsInitWithFadeAnimation=true,
                BgColor=XnaColor.Transparent,
                MinScaleMultiply=1,
                MaxScale=PlatformSpec.MaxScale,
                FadeAnimDuralation=0.5f
            };
            Game.Components.Add(ImageView);
            ImageView.Initialize();

            CheckBackNextButton();
            // Forces a collection after the texture swap so the dropped textures are collected.
            GC.Collect();
        }

        /// <summary>
        /// Back shows when the index is above 0, next when it is below Count-1. Example: with 3
        /// files, index 0 hides back and index 2 hides next.
        /// </summary>
        private void CheckBackNextButton()
        {
            if(LoaddedEffects.LastSesionIndex>0)
            {
                BtnBack.Visible=true;
                BtnBack.Enabled=true;
            }
            else
            {
                BtnBack.Visible=false;
                BtnBack.Enabled=false;
            }
            if(LoaddedEffects.LastSesionIndex<LoaddedEffects.LastSesionBackupFiles.Count-1)
            {
                BtnNext.Visible=true;
                BtnNext.Enabled=true;
            }
            else
            {
                BtnNext.Visible=false;
                BtnNext.Enabled=false;
            }
        }

        /// <summary>
        /// Blocks pan and zoom on the image while a button is pressed.
        /// </summary>
        private void Btn_TouchCaptureStarted(object sender,EventArgs e)
        {
            if(ImageView!=null)
                ImageView.IsDontTouch=true;
        }

        private void Btn_TouchCaptureFinished(object sender,EventArgs e)
        {
            if(ImageView!=null)
                ImageView.IsDontTouch=false;
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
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
        /// Removes every subscriber from the three instance events, so this instance no longer
        /// holds references to its listeners after Unload.
        /// </summary>
        void ClearAllDelegatesOfTheEventHandler()
        {
            if(MainMenuClicked!=null)
            {
                Delegate[] delegates=MainMenuClicked.GetInvocationList();
                foreach(Delegate d in delegates)
                {
                    MainMenuClicked-=(EventHandler)d;
                }
            }
            if(FuncsMenuClicked!=null)
            {
                Delegate[] delegates=FuncsMenuClicked.GetInvocationList();
                foreach(Delegate d in delegates)
                {
                    FuncsMenuClicked-=(EventHandler)d;
                }
            }
            if(SaveMenuClicked!=null)
            {
                Delegate[] delegates=SaveMenuClicked.GetInvocationList();
                foreach(Delegate d in delegates)
                {
                    SaveMenuClicked-=(EventHandler)d;
                }
            }
        }
        /// <summary>
        /// Order matters here. The component is disabled and removed first, then the close event is
        /// raised, and only then are subscribers cleared; clearing earlier would mean no listener
        /// receives the event.
        /// </summary>
        public void Unload()
        {
            Enabled=false;
            Visible=false;
            Game.Components.Remove(this);
            switch(CloseMode)
            {
                case CloseModes.MainMenu:
                    if(MainMenuClicked!=null) MainMenuClicked(this,null);
                    break;
                case CloseModes.FuncMenu:
                    if(FuncsMenuClicked!=null) FuncsMenuClicked(this,null);
                    break;
                case CloseModes.ShareMenu:
                    if(SaveMenuClicked!=null) SaveMenuClicked(this,null);
                    break;
            }

            PlatformSpec.ImageSaved-=Platform_ImageSaved;
            ClearAllDelegatesOfTheEventHandler();

            CloseAnimation.Unload();
            StartFromHereAnimation.Unload();
            Text2dPoint.Dispose();
            Text2dPoint=null;
            base.Dispose();
        }

        protected override void OnVisibleChanged(object sender,EventArgs args)
        {
            base.OnVisibleChanged(sender,args);
        }

        protected override void OnEnabledChanged(object sender,EventArgs args)
        {
            base.OnEnabledChanged(sender,args);
        }

        /// <summary>
        /// Static, so it is shared by all instances. ClearAllDelegatesOfTheEventHandler does not
        /// touch it, so its subscribers stay attached after Unload.
        /// </summary>
        public static event EventHandler<ImageSizeChangedEventArgs> ImageChanged;
    }
}
