/*
 * Vehicle subclass whose only added data is an engines count.
 */
using UnityEngine;

namespace FactorySample
{
	public class Boat: Vehicle
	{
		public int   enginesCount = 1;
	}
}
