using Microsoft.Xna.Framework;

namespace Power
{
	/// <summary>
	/// Any polygon collided with will provide a collision object that contains the polygon and
	/// the normal of where it was hit.
	/// </summary>
	public struct Collision
	{
		/// <summary>
		/// The polygon that registered the collision.
		/// </summary>
		public Polygon polygon;
		
		/// <summary>
		/// The normal of where the object was that triggered the collision.
		/// </summary>
		public Vector2 normal;

		/// <summary>
		/// Creates a collision object out of the specified Polygon and collision normal.
		/// </summary>
		public Collision( Polygon polygon, Vector2 normal )
		{
			// Collision is a struct, so assigning a copy's normal leaves the normal of the
			// original unchanged.
			this.polygon = polygon;
			this.normal = normal;
		}
	}
}
