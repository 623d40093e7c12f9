using UnityEngine;


namespace mset
{
	/// <summary>
	/// Possible rounded box corners.
	/// </summary>
	public enum Corner
	{
		/// <summary>
		/// Implicit values run from 0 to 3 in declaration order.
		/// </summary>
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}
}
