using System;
using UnityEngine;



namespace HelpersComponent {
	// static extension class
	public static class HelpersComponent {

		/// <summary>
		/// Gets the component in parents.
		/// </summary>
		/// <returns>
		/// The component in parents.
		/// </returns>
		/// <param name='component'>
		/// Component to find.
		/// </param>
		/// <param name='type'>
		/// Type of component to find.
		/// </param>
		public static Component GetComponentInParents(
			this Component component,
			Type type
		){	if(component.transform.parent == null){
				// Only ancestors are searched, never the component's own GameObject. Reaching the
				// root without a match gives null.
				return null;
			}
			// Only the first matching component on each parent is checked.
			Component found = component.transform.parent.GetComponent(type);
			if(found != null){
				return found;
			}
			// The parent Transform becomes the next starting component. Recursion depth equals the
			// hierarchy depth above the start.
			return GetComponentInParents(
				component.transform.parent,
				type
			);
		}






		/// <summary>
		/// Gets the component in parents.
		/// </summary>
		/// <returns>
		/// The component in parents.
		/// </returns>
		/// <param name='component'>
		/// Component to find.
		/// </param>
		/// <typeparam name='T'>
		/// The 1st type parameter.
		/// </typeparam>
		public static T GetComponentInParents<T>(
			this Component component
		)	where T : Component
		{	if(component.transform.parent == null){
				// Same ancestor-only walk as the Type overload, typed through T.
				return null;
			}
			T found = component.transform.parent.GetComponent<T>();
			if(found != null){
				return found;
			}
			return GetComponentInParents<T>(
				component.transform.parent
			);
		}






		/// <summary>
		/// Gets the component in parents.
		/// </summary>
		/// <returns>
		/// The component in parents.
		/// </returns>
		/// <param name='component'>
		/// Component to find.
		/// </param>
		/// <param name='type'>
		/// Type of component to find as a string.
		/// </param>
		public static Component GetComponentInParents(
			this Component component,
			string type
		){	if(component.transform.parent == null){
				return null;
			}
			// The string overload matches the component by type name.
			Component found = component.transform.parent.GetComponent(type);
			if(found != null){
				return found;
			}
			return GetComponentInParents(
				component.transform.parent,
				type
			);
		}
	}

}
