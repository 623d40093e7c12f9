/*
 * Vehicle subclass adding a maximum altitude, with a default of 30000.
 */
using UnityEngine;

namespace FactorySample
{
	public class Plane: Vehicle
	{
		public float maxAltitude = 30000; 
	}
}
