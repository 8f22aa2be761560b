using System;
using Microsoft.Xna.Framework;

namespace SharedClasses
{
	/// <summary>
	/// 시작점 에서 끝점까지의 기울기 /  각도를 반환
	/// </summary>
	public class PointToPoint
	{
		public float Rad;
		float degree;

		/// <summary>
		/// 팔 시작점
		/// </summary>
		Vector2 StartPoint;

		/// <summary>
		/// 팔 끝점
		/// </summary>
		Vector2 EndPoint;

		/// <summary>
		/// 거리(빗변)
		/// </summary>
		/// <value>빗변값</value>
		public float Distance
		{
			get
			{
				double dx = StartPoint.X - EndPoint.X;
				double dy = StartPoint.Y - EndPoint.Y;

				return (float)Math.Abs(Math.Sqrt((dx * dx) + (dy * dy)));
			}
		}

		public float Degree
		{
			get
			{
				// Zero means the degree is not yet computed. A real 0° angle is recomputed each
				// time. Once the value is nonzero, later changes to Rad are not picked up.
				if (degree == 0)
				{
					// 0.017453292 is π/180 (radians per degree). For example, Rad π/2 gives 90.
					degree = Rad / 0.017453292F;
				}
				return degree;
			}
		}

		/// <summary>
		/// 시작점과 끝점을 입력하면 기울기(각도)를 반환한다
		/// </summary>
		/// <param name="startPoint">팔 시작점</param>
		/// <param name="endPoint">팔 끝점</param>
		public PointToPoint(Vector2 startPoint, Vector2 endPoint)
		{
			StartPoint = startPoint;
			EndPoint = endPoint;

			var vector2 = new Vector2(EndPoint.X - StartPoint.X, EndPoint.Y - StartPoint.Y);

			// Atan2 returns an angle in -π..π, measured from +X towards +Y, from start to end.
			// Identical points give 0.
			Rad = (float)Math.Atan2(vector2.Y, vector2.X);
		}

		/// <summary>
		/// 각도에 따른 거리
		/// </summary>
		public static Vector2 GetPoint(Vector2 pos, float rad, float distance)
		{
			float x = (float)(pos.X + distance * Math.Cos(rad));
			float y = (float)(pos.Y + distance * Math.Sin(rad));

			return new Vector2(x, y);
		}

		public static Sizef GetRotatedSize(float width, float height, float rad)
		{
			// Bounding box of a width×height rectangle rotated by rad, rounded up to whole units.
			// For example, 10×20 at π/2 gives 20×10.
			float x = (int)Math.Ceiling(Math.Abs(Math.Sin(rad) * height) + Math.Abs(Math.Cos(rad) * width));
			float y = (int)Math.Ceiling(Math.Abs(Math.Sin(rad) * width) + Math.Abs(Math.Cos(rad) * height));
			return new Sizef(x, y);
		}

		/// <summary>
		/// 시작점에서부터 거리만큼 떨어진 좌표를 구한다
		/// </summary>
		/// <param name="distance">거리</param>
		public Vector2 GetPointReverse(float distance)
		{
			// Subtracting about π points the other way: from the start point, away from the end
			// point.
			float x = (float)(StartPoint.X + distance * Math.Cos(Rad - 3.14F));
			float y = (float)(StartPoint.Y + distance * Math.Sin(Rad - 3.14F));

			return new Vector2(x, y);
		}

		/// <summary>
		/// The Rad parameter hides the field, so the given angle is used and not the stored one.
		/// </summary>
		public Vector2 GetPointAngle(float distance, float Rad)
		{
			float x = (float)(StartPoint.X + distance * Math.Cos(Rad));
			float y = (float)(StartPoint.Y + distance * Math.Sin(Rad));

			return new Vector2(x, y);
		}
	}
}
