/*
 * Keeps a short ring buffer of timestamped samples received from a server and predicts the current
 * value from them. Store appends each sample with its server and local times. Extrapolate,
 * implemented per value type, reads the newest two samples through the val_1/val_2 accessors and
 * writes its result into the prediction fields.
 */
using UnityEngine;
using Landenor.Helpers;

namespace Landenor.Helpers
{
	public abstract class DeadReckoning < TValue >
	{
		//---------------------------------------------------------------------------------------------------------
		protected TValue[] values;
		protected float[] serverTimes;
		protected float[] times;
		/// <summary>
		/// Next slot to write: the newest sample sits at idx-1 and the oldest at idx. Adding
		/// values.Length before the modulo keeps the index from going negative.
		/// </summary>
		protected int idx;

		public TValue prediction;
		public float predictionServerTime;
		public float predictionTime;

		public abstract TValue Extrapolate (float time);
		public abstract TValue ExtrapolateWithVelocity (float time);

		//---------------------------------------------------------------------------------------------------------
		public TValue val_1{get{return values[(idx + values.Length-1)%values.Length];}}
		public TValue val_2{get{return values[(idx + values.Length-2)%values.Length];}}
		/// <summary>
		/// lastIdx counts back from the newest sample, so 1 is the newest; values above
		/// values.Length plus idx give a negative index.
		/// </summary>
		public TValue GetLastValue(int lastIdx){return values[(idx + values.Length-lastIdx)%values.Length];}
		
		public float serverTime_1{get{return serverTimes[(idx + values.Length-1)%values.Length];}}
		public float serverTime_2{get{return serverTimes[(idx + values.Length-2)%values.Length];}}
		public float GetLastServerTime(int lastIdx){return serverTimes[(idx + values.Length-lastIdx)%values.Length];}
		
		public float time_1{get{return times[(idx + values.Length-1)%values.Length];}}
		public float time_2{get{return times[(idx + values.Length-2)%values.Length];}}
		public float GetLastTime(int lastIdx){return times[(idx + values.Length-lastIdx)%values.Length];}

    	//---------------------------------------------------------------------------------------------------------
		public DeadReckoning (int count)
		{
			values = new TValue[count];
			serverTimes = new float[count];
			times = new float[count];
			for(int i=0; i<count; ++i)
			{
				// -1 marks a slot that has never been written, which Store uses to detect a buffer
				// that is not yet full.
				serverTimes[i] = -1.0f;
				times[i] = -1.0f;
			}
		}
		
		//---------------------------------------------------------------------------------------------------------
		public bool Store(TValue val, float serverTime, float time, float resetDuration)
		{
			// A repeated server time replaces only the newest value and keeps its times and idx
			// unchanged.
			if(serverTime_1 == serverTime)
			{
				values[(idx + values.Length-1)%values.Length] = val;
				return false;
			}
			
			values[idx] = val;
			serverTimes[idx] = serverTime;
			times[idx] = time;
			idx = (idx + 1)%values.Length;
			// After advancing, serverTime_2 is the previous sample and serverTimes[idx] is the
			// slot to be overwritten next. A gap of at least resetDuration, or an unused slot,
			// copies the sample into that slot too, so the prediction restarts at this sample.
			// Example with count 2: the first Store writes slot 0 and idx becomes 1. Slot 1 is
			// still -1, so it gets the same sample and Store returns true.
			if((resetDuration > 0.0f && serverTime - serverTime_2 >= resetDuration) || serverTimes[idx] == -1.0f)
			{
				values[idx] = val;
				serverTimes[idx] = serverTime;
				times[idx] = time;
				prediction = val;
				predictionServerTime = serverTime;
				predictionTime = time;
				return true;
			}
			return false;
		}
		
		//---------------------------------------------------------------------------------------------------------
		public bool Store(TValue val, float serverTime, float time)
		{
			return Store(val, serverTime, time, 1.0f);
		}
	}
	
	//---------------------------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------------------------
	public class DeadReckoningFloat : DeadReckoning< float >
	{
		/// <summary>
		/// Two slots, because Extrapolate reads only the newest two samples.
		/// </summary>
		public DeadReckoningFloat () : base(2) {}
		
		public override float Extrapolate(float time)
		{
			// The server clock is advanced by the local time elapsed since the newest sample
			// arrived.
			predictionServerTime = serverTime_1+(time-time_1);
			predictionTime = time;
			// The factor is 1 at the local time the newest sample arrived. It grows by the elapsed
			// local time divided by the server interval between the two samples. For example,
			// samples 0.5 apart read 0.25 after arrival give 1.5. Equal server times, as after a
			// reset, return val_1, which avoids a division by zero.
			prediction = serverTime_1 == serverTime_2 ? val_1 : Math.Extrapolate(val_2, val_1, 1.0f+(time-time_1)/(serverTime_1 - serverTime_2));
			return prediction;
		}
		
		public override float ExtrapolateWithVelocity(float time)
		{
			return Extrapolate(time);
		}
	}
}
