/*
 * Fires messages at set times as a playhead moves through a list of animation events. Each event
 * has a time, a fire type and messages, and each message broadcasts a method name with at most one
 * typed argument to a target and its children. Setting currentTime runs GoToTime. GoToTime walks
 * the currentEvent index forward or backward and fires OnReach events crossed on the way. It then
 * picks the event closest to the new time and fires it if it is OnNearest and differs from the
 * previous closest. Awake sorts events by time, which the walk relies on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AnimationEvents : MonoBehaviour
{		
	[Serializable]
	public class EventMessage {
        public enum EvtMsgType { None, Integer, Float, String, Object }

        public string method      = string.Empty;
        public GameObject target      = null;
        public EvtMsgType type        = EvtMsgType.None;
        public int paramInt           = 0;
        public float paramFloat       = 0.0f;
        public string paramString     = string.Empty;
        public System.Object paramObject = null;

        public void Send()
        {
            // Nothing is sent without a target or a method name; DontRequireReceiver lets the
            // broadcast pass when no component has the method.
            if(target == null || method == string.Empty)
                return;

            // The type field picks which single param field is sent; the others are ignored.
            switch(this.type)
            {
                case AnimationEvents.EventMessage.EvtMsgType.None:          target.BroadcastMessage(this.method, null,              SendMessageOptions.DontRequireReceiver);  break;
                case AnimationEvents.EventMessage.EvtMsgType.Integer:    target.BroadcastMessage(this.method, this.paramInt,     SendMessageOptions.DontRequireReceiver);  break;
                case AnimationEvents.EventMessage.EvtMsgType.Float:   target.BroadcastMessage(this.method, this.paramFloat,   SendMessageOptions.DontRequireReceiver);  break;
                case AnimationEvents.EventMessage.EvtMsgType.String:     target.BroadcastMessage(this.method, this.paramString, SendMessageOptions.DontRequireReceiver);  break;
                case AnimationEvents.EventMessage.EvtMsgType.Object:     target.BroadcastMessage(this.method, this.paramObject, SendMessageOptions.DontRequireReceiver);  break;
            }
        }
    }			
	
	[Serializable]
	public class AnimEvent : IComparable
	{
		public enum FireType {OnReach, OnNearest}
		
		public float time			= 0.0f;
		public FireType fireType	= FireType.OnReach;
		public EventMessage[] messages;
		
		// IComparable
		public int CompareTo(object obj)
		{
			// Orders by time only, so the sort in Awake puts events in ascending time.
			return time.CompareTo( ((AnimEvent)obj).time );
		}

        public void SendMessages()
        {
            foreach (EventMessage evtMsg in messages)
                evtMsg.Send();
        }
	}
	
	[SerializeField]
	protected List<AnimEvent> events;
	
	protected int currentEvent;
	protected bool eventsResetted;
	protected float _currentTime;
	
	/// <summary>
	/// -1 means no closest event is known yet, so the first processed move with events present
	/// always records one.
	/// </summary>
	protected int nearestEvent = -1;

	public float currentTime
	{
		get
		{
			return _currentTime;
		}
		set
		{
			GoToTime(value, true);
		}
	}

	// run-time
	public void Awake()
	{
		this.events.Sort();
	}
	
	/// <summary>
	/// Rewinds to time zero without firing anything. ResetEvents instead keeps the time but makes
	/// the next GoToTime run even when the time is unchanged.
	/// </summary>
	public void Reset()
	{
		currentEvent=0;
		nearestEvent=-1;
		_currentTime = 0.0f;
	}
	
	public void ResetEvents()
	{
		currentEvent=0;
		nearestEvent=-1;
		eventsResetted=true;
	}
	
	protected void GoToTime(float toTime, bool processEvents)
	{
		// With no events it always returns; otherwise an unchanged time returns unless ResetEvents
		// was called.
		if (!eventsResetted || events.Count==0)
		{
			if (events.Count==0 || _currentTime == toTime) 
				return;
		}
		
		eventsResetted = false;
				
		if (_currentTime<toTime) // move forward
		{
			// The current event is tested on its own, strictly between the old and new time,
			// because the loop only visits later indices. Example: events at 1 and 3, currentEvent
			// 0, moving from 0 to 2 fires the event at 1 here, and the loop stops before 3.
			if (processEvents && events[currentEvent].fireType == AnimEvent.FireType.OnReach && _currentTime<events[currentEvent].time && events[currentEvent].time < toTime)
				events[currentEvent].SendMessages();
			
			// Leaves currentEvent on the last event at or before toTime.
			while (currentEvent+1 <= events.Count-1 && events[currentEvent+1].time <= toTime) 
			{
				currentEvent++;
				
				if (processEvents && events[currentEvent].fireType == AnimEvent.FireType.OnReach)
					events[currentEvent].SendMessages();			
			}
		}
		else // move backward
		{
			if (processEvents && events[currentEvent].fireType == AnimEvent.FireType.OnReach && toTime<events[currentEvent].time && events[currentEvent].time < _currentTime)
				events[currentEvent].SendMessages();			
			
			// Mirror of the forward walk: leaves currentEvent on the earliest event still at or
			// after toTime.
			while (currentEvent-1 >= 0 && events[currentEvent-1].time >= toTime) 
			{
				currentEvent--;
				
				if (processEvents && events[currentEvent].fireType == AnimEvent.FireType.OnReach)
					events[currentEvent].SendMessages();
			}	
		}
		
		_currentTime = toTime;
		
		if (processEvents)
		{
			// find nearest event
			float testTime = float.MaxValue;
			int testEvent = nearestEvent;
			for(int i=0;i<events.Count;i++)
			{
				// Strict comparison keeps the lower index on ties.
				if (Mathf.Abs(events[i].time - _currentTime) < testTime)
				{
					testTime = Mathf.Abs(events[i].time - _currentTime);
					testEvent = i;
				}
			}
			
			// if different
			if (testEvent != nearestEvent)
			{
				nearestEvent = testEvent;
				if (processEvents && events[nearestEvent].fireType == AnimEvent.FireType.OnNearest)
					events[nearestEvent].SendMessages();
			}
		}
		
	}
}
