using System;

/// <summary>
/// A message sent to a target (AnimationEvents.EventMessage)
/// </summary>
[Serializable]
public class Message : AnimationEvents.EventMessage
{
}
