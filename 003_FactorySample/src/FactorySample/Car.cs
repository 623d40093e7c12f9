/*
 * Vehicle subclass adding a steering angle limit and horse power.
 */
using UnityEngine;

namespace FactorySample
{
	public class Car: Vehicle
	{
		public float maxSteeringWheelsAngle = 30f;
		public int   horsePower = 90;
	}
}
