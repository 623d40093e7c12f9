using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Landenor.Helpers;

/// <summary>
/// Generic Input binderending
///
/// It's just a simple layer above KeyMouse, Gamepad and Joystick unity inputs to :
/// 	allow changing input on execution time
/// 	be saved/load in a file (will use xml serialization)
/// 	simplify iteration in game code by using inputBindingName
/// </summary>
namespace Landenor.Helpers
{
	/// <summary>
	/// Bindings sharing a name form one input. Every lookup by name throws KeyNotFoundException
	/// when no binding has that name.
	/// </summary>
	public static class InputsBinder
	{
		static Config _config = null;
		/// <summary>
		/// Set/Get the Config file see Config class description
		/// </summary>
		/// <value>The config.</value>
		public static Config config
        {
            get { return _config; }
            set
            {
            	//clear the dictionary
            	inputsByName.Clear();

            	_config = value;
            	if(_config == null || _config.inputs == null)
	            	return;

				//rebuild the dictionary
            	foreach(Config.InputBinding bi in config.inputs)
            	{
					if (!inputsByName.ContainsKey (bi.name))
					{
						inputsByName.Add (bi.name, new List<Config.InputBinding >());
					}
					inputsByName[bi.name].Add(bi);
            	}
            }
        }
		
		/// <summary>
		/// Gets a list of available inputs by their names
		/// 
		/// The list is populated only after a valid Config file has been set (see Config)
		/// </summary>
		/// <value>The list of availableInput names.</value>
		public static List<string> availableInputs
		{
			get
			{
				// Returns a copy; changing it does not affect the bindings.
				return new List<string>(inputsByName.Keys);
			}
		}
		
		static Dictionary<string, List< Config.InputBinding> > inputsByName = new Dictionary<string, List< Config.InputBinding> >();
	
		public static List<Config.InputBinding> GetBinding (string name){	return inputsByName[name];	}

		/// <summary>
		/// Call this in your engine update loop
		/// </summary>
		public static void Update ()
		{
			// InputBindingUnity advances its axis only in this call, so run it once per frame
			// before reading axes.
			foreach (var item in inputsByName)
			{
				foreach(Config.InputBinding i in item.Value)
					i.Update();
			}
		}

		/// <summary>
		/// Returns the value of the Input axis.
		/// inputName can is the name of your binded input
		/// 
		/// The return value typically goes from -1 to 1
		/// </summary>
		/// <param name="axisName">Axis name.</param>
		public static float GetAxis(string axisName)
		{
			float retVal = 0.0f;
           	List<Config.InputBinding> bis = inputsByName[axisName];
			foreach(Config.InputBinding binding in bis)
        		retVal += binding.GetAxis();
			// Bindings are summed, then clamped. A joystick at 0.8 plus a key axis at 0.5 gives
			// 1.0, and opposite values cancel.
			return Math.Clamp(retVal, -1.0f, 1.0f);
		}

		/// <summary>
		/// Returns true while the virtual button identified by buttonName is held down.
		/// </summary>
		public static bool GetButton(string buttonName)
		{
			List<Config.InputBinding> bis = inputsByName[buttonName];
			// True if any binding reports the button; the loop stops at the first.
			foreach(Config.InputBinding binding in bis)
       		 	if(binding.GetButton())	
       		 		return true;

			return false;
		}

		/// <summary>
		/// Returns true during the frame the user pressed down the virtual button identified by buttonName.
		/// </summary>
		public static bool GetButtonDown(string buttonName)
		{
			List<Config.InputBinding> bis = inputsByName[buttonName];
			foreach(Config.InputBinding binding in bis)
       		 	if(binding.GetButtonDown())	
       		 		return true;

			return false;
		}

		/// <summary>
		/// Returns true the first frame the user releases the virtual button identified by buttonName.
		/// </summary>
		public static bool GetButtonUp(string buttonName)
		{
			List<Config.InputBinding> bis = inputsByName[buttonName];
			foreach(Config.InputBinding binding in bis)
				if(binding.GetButtonUp())	
					return true;
			return false;
		}

        [Serializable]
        [XmlRoot("InputsConfig")]
		/// <summary>
		/// Represents and contains the Input definition
		/// 
		/// An Input is composed of multiple InputBindings
		/// 
		/// Each InputBindings is looked up during runtime to compose the Input result. 
		/// This allows you to bind an axis to a joystick (InputBindingUnityInput), and another to your keyboard (InputBindingUnity)
		/// You could also add (other) custom behaviours by deriving the InputBinding class
		/// 
		/// The Config can also hold a definition of the UnityInput that can be bind to in an InputBinding
		/// If you want to create extremely flexible bind of axis or button (eg. you have 8 buttons to allow a lot of rebind variation),
		/// You can create named UnityInput and let the user rebind them
		/// </summary>
		public class Config
		{
			public override string ToString()
			{
				return string.Format ("Input.Config(definedUnityInputs:({0}), inputs:({1}))",
				                      definedUnityInputs == null ? "null" : string.Join(",", definedUnityInputs.Select(h => h.ToString()).ToArray() ),
				                      inputs == null ? "null" : string.Join(",", inputs.Select(h => h.ToString()).ToArray() )
				);
			}
			
			
            public List< UnityInput > definedUnityInputs;

            public List< InputBinding > inputs;

			[Serializable]
			/// <summary>
			/// A named unity input to be used in InputBindingUnityInput
			/// </summary>
			public class UnityInput
			{
				public override string ToString()
				{
					return string.Format ("UnityInput(name:{0}, type:{1})",
					                      name == null ? "null" : name,
					                      type
					);
				}
				
				
				[XmlAttribute]
				public string name;
				/// <summary>
				/// Serialized as a byte.
				/// </summary>
				public enum Type : byte {KeyOrMouse, MouseMovement, JoystickAxis};
				public Type type;
			}
			
			/// <summary>
			/// XmlInclude lets the inputs list hold and read back these derived types. A new
			/// subclass needs its own entry here.
			/// </summary>
			[Serializable]
			[XmlInclude(typeof(InputBindingUnity))]
			[XmlInclude(typeof(InputBindingDirect))]
			[XmlInclude(typeof(InputBindingUnityInput))]
			/// <summary>
			/// An InputBinding is typically identified by a unique name. See Input
			/// 
			/// In order to test for bind, 
			/// You need to use one of its derived class
			/// </summary>
			public class InputBinding
			{
				public override string ToString()
				{
					return string.Format ("InputBinding(name:{0}, descriptiveName:{1}, invert:{2})",
					                      name == null ? "null" : name,
					                      descriptiveName == null ? "null" : descriptiveName,
					                      invert
					);
				}
				
				[XmlAttribute]
				public string name;
				[XmlAttribute]
				public string descriptiveName;
				[XmlAttribute]
				public bool invert;

				/// <summary>
				/// Unused in InputBindingUnityInput
				/// Override in derived class to perform regular pool
				/// </summary>
				public virtual void Update (){}
				
				/// <summary>
				/// Returns the axis value with invert property taken into account
				/// </summary>
				public virtual float GetAxis () { return 0.0f; }
				
				/// <summary>
				/// Override in derived class to perform regular pool
				/// </summary>
				public virtual bool GetButton (){ return false; }
				
				/// <summary>
				/// Override in derived class to perform regular pool
				/// </summary>
				public virtual bool GetButtonDown (){ return false; }
				
				/// <summary>
				/// Override in derived class to perform regular pool
				/// </summary>
				public virtual bool GetButtonUp (){ return false; }
			}

			[Serializable]
			/// <summary>
			/// An InputBindingUnityInput simply links an InputBinding to a Unity UnityEngin.Input
			/// This mean you can bind an input to any axis or button defined in the Unity Input project settings
			/// </summary>
			public class InputBindingUnityInput : InputBinding
			{
				public override string ToString()
				{
					return string.Format ("InputBindingUnityInput({0}, unityInputName:{1})",
					                      base.ToString(),
					                      unityInputName == null ? "null" : unityInputName
					);
				}
				
				
				[XmlAttribute]
				public string unityInputName;
				/// <summary>
				/// invert flips the axis only, not the button states.
				/// </summary>
				public override float GetAxis(){return UnityEngine.Input.GetAxis(unityInputName) * (invert ? -1.0f : 1.0f);}
				public override bool GetButton () { return UnityEngine.Input.GetButton(unityInputName) ;}
				public override bool GetButtonDown () { return UnityEngine.Input.GetButtonDown(unityInputName) ;}
				public override bool GetButtonUp () { return UnityEngine.Input.GetButtonUp(unityInputName) ;}
			}
			
			[Serializable]
			/// <summary>
			/// An InputBindingDirect holds the gravity, sensitivity and snap settings of a binding
			/// </summary>
			public class InputBindingDirect : InputBinding
			{
				public override string ToString()
				{
					return string.Format ("InputBindingDirect({0}, gravity:{1:f2}, sensitivity:{2:f2}, snap:{3})",
					                      base.ToString(),
						                  gravity, sensitivity, snap
					);
				}
				
				[XmlAttribute]
				public float gravity = 1f;
				[XmlAttribute]
				public float sensitivity = 1f;
				[XmlAttribute]
				public bool snap;
				
			}
			
			[Serializable]
			/// <summary>
			/// An InputBindingUnity is mainly designed to be used on keyboard
			///
			/// If you press/release positiveButton the value of the axis will build up to 1.0f with thes speed of sensitivity :
			/// input += deltaTime * sensitivity
			/// When no button is pressed anymore, the value will go down with speed gravity : 
			/// input -= deltaTime * gravity
			/// 
			/// Simultaneously pressing positiveButton and negativeButton will result in a 0.0f value
			/// </summary>
			public class InputBindingUnity : InputBindingDirect
			{
				public override string ToString()
				{
					return string.Format ("InputBindingUnity({0}, positiveButton:{1}, negativeButton:{2}, altPositiveButton:{3}, altNegativeButton:{4})",
					                      base.ToString(),
						                  positiveButton, negativeButton, altPositiveButton, altNegativeButton
					);
				}
				
				[XmlAttribute]
				public KeyCode positiveButton;
				[XmlAttribute]
				public KeyCode negativeButton;
				[XmlAttribute]
				public KeyCode altPositiveButton;
				[XmlAttribute]
				public KeyCode altNegativeButton;

				/// <summary>
				/// Current axis value in -1..1, carried between frames and changed only by Update.
				/// </summary>
				protected float axis;

				/// <summary>
				/// Returns the change for one direction, where current is the axis measured in that
				/// direction. While held it rises by deltaTime*sensitivity. When released with
				/// current above 0 it falls by deltaTime*gravity but never past 0, or drops
				/// straight to 0 with snap.
				/// </summary>
				private static float ComputeKeyValue(float current, KeyCode keyCode, KeyCode altKeyCode, float sensitivity, float gravity, bool snap)
				{
					float keyValue = (UnityEngine.Input.GetKey(keyCode) || 	UnityEngine.Input.GetKey(altKeyCode)) ? 1.0f : 0.0f;
					
					if(keyValue != 0.0f)
					{
						keyValue *= Time.deltaTime*sensitivity;
					}
					else if(keyValue == 0.0f && current > 0.0f)
					{
						keyValue= snap ? -current : -Mathf.Clamp((Time.deltaTime)*gravity, 0.0f, current);
					}
					return keyValue;
				}
				
				public override void Update()
				{
					float keyPosValue = ComputeKeyValue(axis, 
					                                    positiveButton, altPositiveButton, 
					                                    sensitivity, 
					                                    gravity, 
					                                    snap);
					// The negative direction is computed on the mirrored axis and its change is
					// subtracted. Reversing while the axis is on the other side adds both terms:
					// axis -0.5, positive held, deltaTime 0.1, sensitivity 3, gravity 3 gives -0.5
					// + 0.3 + 0.3 = 0.1. Holding both directions makes the two changes equal, so
					// the axis keeps its value.
					float keyNegValue = ComputeKeyValue(-axis, 
					                                    negativeButton, altNegativeButton, 
					                                    sensitivity, 
					                                    gravity, 
					                                    snap);
					
					axis = Mathf.Clamp(axis + keyPosValue - keyNegValue, -1.0f, 1.0f);
				}
				
				public override float GetAxis(){ return axis*(invert?-1.0f:1.0f); }
				/// <summary>
				/// Any of the four keys counts as held, but GetButtonDown and GetButtonUp look at
				/// the positive keys only.
				/// </summary>
				public override bool GetButton () { return UnityEngine.Input.GetKey(positiveButton) || UnityEngine.Input.GetKey(altPositiveButton) || UnityEngine.Input.GetKey(negativeButton) || UnityEngine.Input.GetKey(altNegativeButton); }
				public override bool GetButtonDown () { return UnityEngine.Input.GetKeyDown(positiveButton) || UnityEngine.Input.GetKeyDown(altPositiveButton); }
				public override bool GetButtonUp () { return UnityEngine.Input.GetKeyUp(positiveButton) || UnityEngine.Input.GetKeyUp(altPositiveButton); }
			}
			
		}
	}
}
