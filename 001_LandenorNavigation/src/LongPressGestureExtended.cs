using TouchScript.Gestures;

namespace Landenor.Navigation
{
	/// <summary>
	/// Long press gesture of the navigation controllers.
	/// </summary>
	public class LongPressGestureExtended : LongPressGesture
	{
	}
}
