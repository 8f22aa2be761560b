using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System;

namespace SharedClasses
{
    /// <summary>
    /// 이미지 Touch 충돌 및 Pen 타입 충돌 처리
    /// </summary>
    public static class PerPixelCollision
    {
        /// <summary>
        /// Determines if the mouse position lies on a non-transparent pixel of the sprite.
        /// </summary>
        /// <returns>True if the mouse hits the sprite; false otherwise</returns>
        public static bool IntersectWithMouse(Text2d text2d_mouse, Text2d text2d_2, bool IsCheckTransparentPixels = true)
        {
            // UpdateLayout runs before any Matrix read here. Moved below, the bounds and the
            // inverse would use whatever Matrix held before the call.
            text2d_2.UpdateLayout();

            var bounds2d_2 = CalculateBoundingRectangle(new Rectanglef(0, 0, text2d_2.Texture2D.Width, text2d_2.Texture2D.Height), text2d_2.Matrix);
            text2d_mouse.UpdateMouse();
            // Is mouse and text2d_2 intersected?
            if (bounds2d_2.Contains(text2d_mouse.Rect))
            {
                // Reached only when the mouse rectangle lies wholly inside the sprite's world
                // bounds. Partial overlap of an edge returns false.
                var matrixA = text2d_mouse.Matrix;
                var matrixB = text2d_2.Matrix;

                // Width and height come from Rect, which CreateText2d fills with the unscaled
                // texture size, so they bound texture pixel coordinates.
                float widthB = text2d_2.Rect.Width;
                float heightB = text2d_2.Rect.Height;

                // Calculate a matrix which transforms from A's local space into
                // world space and then into B's local space
                var transformAToB = matrixA * Matrix.Invert(matrixB);

                // Calculate the top left corner of A in B's local space
                var posInB = Vector2.Transform(Vector2.Zero, transformAToB);

                // Floor rather than a cast, so a point at -0.5 maps to -1 and fails the bounds
                // test below. A cast would truncate it to 0 and count it as inside.
                int xb = (int)Math.Floor(posInB.X);
                int yb = (int)Math.Floor(posInB.Y);

                // If the pixel lies within the bounds of B
                if ((0 <= xb && xb < widthB) && (0 <= yb && yb < heightB))
                {
                    // With the check off, any point inside the texture rectangle is a hit,
                    // transparent or not.
                    if (IsCheckTransparentPixels)
                    {
                        // Get the color of the pixel at this point
                        Rectangle rect = new Rectangle(xb, yb, 1, 1);
                        // One-pixel read. Alpha must exceed 20 out of 255, otherwise control falls
                        // through to the final return false.
                        Color[] color = new Color[1];
                        text2d_2.Texture2D.GetData<Color>(0, rect, color, 0, 1);

                        // If the pixel is not completely transparent,
                        if (color[0].A > 20)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            // No intersection found
            return false;
        }

        /// <summary>
        /// 중심 좌표 차원으로 겹치는 영역 체크 함수
        /// </summary>
        public static bool IntersectWithMouse(Text2d text2d_mouse, Text2d text2d_2, Matrix matrix)
        {
            // The caller's matrix replaces text2d_2.Matrix for both the bounds and the inverse. No
            // alpha test is made: any point inside the texture rectangle is a hit.
            text2d_2.UpdateLayout();

            var bounds2d_2 = CalculateBoundingRectangle(new Rectanglef(0, 0, text2d_2.Texture2D.Width, text2d_2.Texture2D.Height), matrix);
            text2d_mouse.UpdateMouse();
            // Is mouse and text2d_2 intersected?
            if (bounds2d_2.Contains(text2d_mouse.Rect))
            {
                var matrixA = text2d_mouse.Matrix;
                var matrixB = matrix;

                float widthB = text2d_2.Rect.Width;
                float heightB = text2d_2.Rect.Height;

                // Calculate a matrix which transforms from A's local space into
                // world space and then into B's local space
                var transformAToB = matrixA * Matrix.Invert(matrixB);

                // Calculate the top left corner of A in B's local space
                var yPosInB = Vector2.Transform(Vector2.Zero, transformAToB);
                var posInB = yPosInB;
                int xb = (int)Math.Floor(posInB.X);
                int yb = (int)Math.Floor(posInB.Y);

                // If the pixel lies within the bounds of B
                if ((0 <= xb && xb < widthB) && (0 <= yb && yb < heightB))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 터치 & 마우스 좌표 수집
        /// </summary>
        public static Vector2 GetTouchPos(Text2d text2d_mouse, Text2d text2d_2)
        {
            // Returns the mouse origin in text2d_2's texture pixel space, floored. There is no
            // bounds check, so the result can be negative or beyond the texture size.
            text2d_2.UpdateLayout();

            var bounds2d_2 = CalculateBoundingRectangle(new Rectanglef(0, 0, text2d_2.Texture2D.Width, text2d_2.Texture2D.Height), text2d_2.Matrix);
            text2d_mouse.UpdateMouse();
            var matrixA = text2d_mouse.Matrix;
            var matrixB = text2d_2.Matrix;
            var transformAToB = matrixA * Matrix.Invert(matrixB);
            var yPosInB = Vector2.Transform(Vector2.Zero, transformAToB);
            var posInB = yPosInB;
            float x = (float)Math.Floor(posInB.X);
            float y = (float)Math.Floor(posInB.Y);
            return new Vector2(x, y);
        }

        public static Vector2 GetTouchPos(Text2d text2d_mouse, Text2d text2d_2, Matrix matrix)
        {
            // Same as above, with the caller's matrix standing in for text2d_2.Matrix.
            text2d_2.UpdateLayout();

            var bounds2d_2 = CalculateBoundingRectangle(new Rectanglef(0, 0, text2d_2.Texture2D.Width, text2d_2.Texture2D.Height), matrix);
            text2d_mouse.UpdateMouse();
            var matrixA = text2d_mouse.Matrix;
            var matrixB = matrix;
            var transformAToB = matrixA * Matrix.Invert(matrixB);
            var yPosInB = Vector2.Transform(Vector2.Zero, transformAToB);
            var posInB = yPosInB;
            float x = (float)Math.Floor(posInB.X);
            float y = (float)Math.Floor(posInB.Y);
            return new Vector2(x, y);
        }

        /// <summary>
        /// only android
        /// </summary>
        public static bool IntersectPixels(Text2d text2d_1, Text2d text2d_2)
        {
            // Cheap world-space box test first; the per-pixel loop runs only when the boxes
            // overlap.
            var bounds2d_1 = CalculateBoundingRectangle(new Rectanglef(0, 0, text2d_1.Texture2D.Width, text2d_1.Texture2D.Height), text2d_1.Matrix);
            var bounds2d_2 = CalculateBoundingRectangle(new Rectanglef(0, 0, text2d_2.Texture2D.Width, text2d_2.Texture2D.Height), text2d_2.Matrix);

            if (bounds2d_1.Intersects(bounds2d_2))
            {
                var matrixA = text2d_1.Matrix;

                float widthA = text2d_1.Rect.Width;
                float heightA = text2d_1.Rect.Height;

                var matrixB = text2d_2.Matrix;

                float widthB = text2d_2.Rect.Width;
                float heightB = text2d_2.Rect.Height;

                // Calculate a matrix which transforms from A's local space into
                // world space and then into B's local space
                var transformAToB = matrixA * Matrix.Invert(matrixB);

                // When a point moves in A's local space, it moves in B's local space with a
                // fixed direction and distance proportional to the movement in A.
                // This algorithm steps through A one pixel at a time along A's X and Y axes
                // Calculate the analogous steps in B:
                var stepX = Vector2.TransformNormal(Vector2.UnitX, transformAToB);
                // Stepping by transformed unit vectors walks A's pixels in B's space with
                // additions only, instead of transforming every pixel.
                var stepY = Vector2.TransformNormal(Vector2.UnitY, transformAToB);

                // Calculate the top left corner of A in B's local space
                // This variable will be reused to keep track of the start of each row
                var yPosInB = Vector2.Transform(Vector2.Zero, transformAToB);
                // Each A pixel that lands inside B costs two single-pixel GetData reads, up to
                // 20,000 for a 100×100 sprite. The loop returns at the first shared opaque pixel.
                for (int ya = 0; ya < heightA; ya++)
                {
                    // Start at the beginning of the row
                    var posInB = yPosInB;

                    for (int xa = 0; xa < widthA; xa++)
                    {
                        // Round to the nearest pixel
                        int xb = (int)Math.Round(posInB.X);
                        // Rounds to nearest here, unlike the Floor used for mouse tests. Both
                        // alphas must exceed 40 for a hit.
                        int yb = (int)Math.Round(posInB.Y);

                        // If the pixel lies within the bounds of B
                        if ((0 <= xb && xb < widthB) && (0 <= yb && yb < heightB))
                        {
                            // Get the color of both pixels at this point
                            Rectangle rectangleA = new Rectangle(xa, ya, 1, 1);
                            Color[] colorA = new Color[1];
                            text2d_1.Texture2D.GetData<Color>(0, rectangleA, colorA, 0, 1);

                            Rectangle rectangleB = new Rectangle(xb, yb, 1, 1);
                            Color[] colorB = new Color[1];
                            text2d_2.Texture2D.GetData<Color>(0, rectangleB, colorB, 0, 1);

                            // If both pixels are not completely transparent,
                            if (colorA[0].A > 40 && colorB[0].A > 40)
                            {
                                // then an intersection has been found
                                return true;
                            }
                        }
                        // Move to the next pixel in the row
                        posInB += stepX;
                    }

                    // Move to the next row
                    yPosInB += stepY;
                }
            }
            // No intersection found
            return false;
        }

        /// <summary>
        /// All four corners are transformed because a rotated sprite's extent is not given by two
        /// of them. The int casts truncate toward zero, so corners spanning -3.7 to 10.2 give X =
        /// -3 and width 13.
        /// </summary>
        static Rectanglef CalculateBoundingRectangle(Rectanglef rectangle, Matrix transform)
        {
            // Get all four corners in local space
            var leftTop = new Vector2(rectangle.Left, rectangle.Top);
            var rightTop = new Vector2(rectangle.Right, rectangle.Top);
            var leftBottom = new Vector2(rectangle.Left, rectangle.Bottom);
            var rightBottom = new Vector2(rectangle.Right, rectangle.Bottom);

            // Transform all four corners into work space
            Vector2.Transform(ref leftTop, ref transform, out leftTop);
            Vector2.Transform(ref rightTop, ref transform, out rightTop);
            Vector2.Transform(ref leftBottom, ref transform, out leftBottom);
            Vector2.Transform(ref rightBottom, ref transform, out rightBottom);

            // Find the minimum and maximum extents of the rectangle in world space
            var min = Vector2.Min(Vector2.Min(leftTop, rightTop), Vector2.Min(leftBottom, rightBottom));
            var max = Vector2.Max(Vector2.Max(leftTop, rightTop), Vector2.Max(leftBottom, rightBottom));

            // Return that as a rectangle
            return new Rectanglef((int)min.X, (int)min.Y, (int)(max.X - min.X), (int)(max.Y - min.Y));
        }
    }

    /// <summary>
    /// 2021.11.15 핀치줌/회전 계산식
    /// </summary>
    internal static class PinchZoom
    {
        /// <summary>
        /// Ratio of current to previous finger distance: fingers 100 apart moving to 150 apart give
        /// 1.5. A zero distance returns 1, so the scale is kept and no division by zero occurs.
        /// </summary>
        public static float GetScaleFactor(this Vector2 position1, Vector2 position2, Vector2 delta1, Vector2 delta2)
        {
            var prevPos1 = position1 - delta1;
            var prevPos2 = position2 - delta2;

            float latestDistance = Vector2.Distance(position1, position2);
            float previousDistance = Vector2.Distance(prevPos1, prevPos2);

            if (previousDistance == 0 || latestDistance == 0)
                return 1.0f;

            return latestDistance / previousDistance;
        }

        /// <summary>
        /// Angle change in radians between the previous and current finger-to-finger vectors. It is
        /// not wrapped: going from 3.1 to -3.1 yields -6.2 rather than about 0.08.
        /// </summary>
        public static float GetRotation(Vector2 position1, Vector2 position2, Vector2 delta1, Vector2 delta2)
        {
            var prevPos1 = position1 - delta1;
            var prevPos2 = position2 - delta2;

            Vector2 latestVector = new Vector2(position2.X - position1.X, position2.Y - position1.Y);
            Vector2 previousVector = new Vector2(prevPos2.X - prevPos1.X, prevPos2.Y - prevPos1.Y);

            return (float)(Math.Atan2(
                latestVector.Y, latestVector.X) -
                Math.Atan2(previousVector.Y, previousVector.X));
        }

        /// <summary>
        /// Each finger keeps its previous offset to the object, scaled by scaleFactor. The midpoint
        /// of the two results is the new position, and the return value is that midpoint minus
        /// objectPos.
        /// </summary>
        public static Vector2 GetTranslationDelta(this Vector2 position1, Vector2 position2, Vector2 delta1, Vector2 delta2, Vector2 objectPos, float scaleFactor)
        {
            var prevPos1 = position1 - delta1;
            var prevPos2 = position2 - delta2;

            var point1 = position1 + (objectPos - prevPos1) * scaleFactor;
            var point2 = position2 + (objectPos - prevPos2) * scaleFactor;

            return ((point1 + point2) / 2) - objectPos;
        }

        /// <summary>
        /// The scale factor is computed first because the translation needs it. Rotation is not
        /// applied here, and objectScale is multiplied, so it accumulates across calls.
        /// </summary>
        public static void ApplyPinchZoom(GestureSample gesture, ref Vector2 objectPos, ref float objectScale)
        {
            var scaleFactor = GetScaleFactor(gesture.Position, gesture.Position2, gesture.Delta, gesture.Delta2);
            var translationDelta = GetTranslationDelta(
              gesture.Position, gesture.Position2,
              gesture.Delta, gesture.Delta2,
              objectPos, scaleFactor);

            objectScale *= scaleFactor;
            objectPos += translationDelta;
        }
    }
}
