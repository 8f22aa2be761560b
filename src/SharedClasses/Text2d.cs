using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedClasses
{
    /// <summary>
    /// 평면 오브젝트 클래스. Batch 빠른 드로잉 작업용 클래스이므로, 간단한 코드만 샤용
    /// </summary>
    public class Text2d : Unloadable
    {
        #region ######################## ▼▼▼ Auto Databind
        public object Value;

        /// <summary>
        /// 슬라이더로 움직이는 도중에 표시되던 필터는 마우스로 터치한 애들만 따로 처리해야함.
        /// </summary>
        public bool IsLocked;

        /// <summary>
        /// Mouse And Object Intersact Check Variable
        /// </summary>
        public bool IsCollisionWithMouse;

        /// <summary>
        /// Texture2d
        /// </summary>
        public Texture2D Texture2D;

        /// <summary>
        /// Object Update Matrix
        /// </summary>
        public Matrix Matrix;

        /// <summary>
        /// Object Scale - Vector2(1.0f, 1.0f)
        /// </summary>
        public Vector2 Scale;

        /// <summary>
        /// Object Position
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// Temp Object Position
        /// </summary>
        public Vector2 AddPosition;

        /// <summary>
        /// Object Rotation
        /// </summary>
        public float Rotation;

        /// <summary>
        /// Object Center 
        /// </summary>
        public Vector2 Origin;

        /// <summary>
        /// Object Backup Result Rect
        /// </summary>
        public Rectanglef Rect;

        /// <summary>
        /// Aspect Ratio W
        /// </summary>
        public float WAspectRatio;

        /// <summary>
        /// Aspect Ratio H
        /// </summary>
        public float HAspectRatio;

        /// <summary>
        /// Flip On/Off
        /// </summary>
        public bool IsFlip;

        /// <summary>
        /// Intent Result Supporte On/Off
        /// </summary>
        public bool IsFlipSupported;

        /// <summary>
        /// Object Texture List Index
        /// </summary>
        public int Index;

        
        /// <summary>
        /// Touch Scale Min Size
        /// </summary>
        public float MinSize;

        /// <summary>
        /// Touch Scale Max Size
        /// </summary>
        public float MaxSize;

        /// <summary>
        /// TakenProc > TagLayer
        /// </summary>
        public int Tag { get; set; }
        #endregion ######################## ▲▲▲ Auto Databind
        /// <summary>
        /// These are not copied by Clone, so a clone starts fully opaque and white.
        /// </summary>
        public int Opacity = 255;
        public byte[] Rgb = new byte[] { 255, 255, 255 };

        public Text2d()
        {
        }

        /// <summary>
        /// Rect takes the position truncated to whole units. The matrix moves Origin to zero,
        /// scales, rotates, then moves to Position. XNA multiplies row vectors, so the leftmost
        /// factor applies first, and reordering changes the result.
        /// </summary>
        public void UpdateLayout()
        {
            this.Rect.X = (int)this.Position.X;
            this.Rect.Y = (int)this.Position.Y;

            // Negating X mirrors the object around its Origin before rotation.
            var scale = IsFlip ? new Vector2(-Scale.X, Scale.Y) : new Vector2(Scale.X, Scale.Y);
            this.Matrix = Matrix.CreateTranslation(new Vector3(-Origin, 0.0f)) *
                          Matrix.CreateScale(new Vector3(scale, 1.0f)) *
                          Matrix.CreateRotationZ(Rotation) *
                          Matrix.CreateTranslation(new Vector3(Position, 0.0f));
        }

        /// <summary>
        /// Same as UpdateLayout but without scale, flip or rotation. Only Origin and Position are
        /// applied.
        /// </summary>
        public void UpdateMouse()
        {
            this.Rect.X = (int)this.Position.X;
            this.Rect.Y = (int)this.Position.Y;
            this.Matrix = Matrix.CreateTranslation(new Vector3(-Origin, 0.0f)) * Matrix.CreateTranslation(new Vector3(Position, 0.0f));
        }

        public Text2d Clone()
        {
            // Assumes 4 bytes per pixel. GetData throws if the texture's format has a different
            // size.
            var data = new byte[Texture2D.Width * Texture2D.Height * 4];
            Texture2D.GetData(data, 0, data.Length);

            // The clone owns a separate texture, so unloading either object leaves the other's
            // texture intact.
            Texture2D texture2d = XnaHelper.CreateTexture2d(Texture2D.GraphicsDevice, Texture2D.Width, Texture2D.Height);
            texture2d.SetData(data);

            // Value, MinSize, MaxSize, Tag, Opacity and Rgb are not copied and keep their
            // defaults.
            return new Text2d
            {
                IsLocked = this.IsLocked,
                IsCollisionWithMouse = this.IsCollisionWithMouse,
                Texture2D = texture2d,
                Matrix = this.Matrix,
                Scale = this.Scale,
                Position = this.Position,
                AddPosition = this.AddPosition,
                Rotation = this.Rotation,
                Origin = this.Origin,
                Rect = this.Rect,
                WAspectRatio = this.WAspectRatio,
                HAspectRatio = this.HAspectRatio,
                IsFlip = this.IsFlip,
                IsFlipSupported = this.IsFlipSupported,
                Index = this.Index
            };
        }

        /// <summary>
        /// After this, Texture2D is null, so a second Unload or a Clone throws
        /// NullReferenceException.
        /// </summary>
        public void Unload()
        {
            Texture2D.Dispose();
            Texture2D = null;
        }
    }
}
